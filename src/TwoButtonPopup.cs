/*
 * Yes/no popup: Init sets the message, shows the popup and stores the two callbacks. Either button
 * runs its callback if set, plays a click when a GameController exists, and then hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class TwoButtonPopup : MonoBehaviour
{

    public Action YesButtonCallback;
    public Action NoButtonCallback;

    public Text messageLabel;

    private void PlayButtonClickSound()
    {
        if (GameController.SharedController())
        {
            GameController.SharedController().soundManager.PlayButtonClickSound();
        }
    }

    public void Init(string text, Action yesCallback, Action noCallback)
    {
        messageLabel.text = text;

        gameObject.SetActive(true);
        YesButtonCallback = yesCallback;
        // The callbacks stay stored after hiding until the next Init replaces them.
        NoButtonCallback = noCallback;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public bool IsPopupActive()
    {
        return gameObject.activeSelf;
    }


    public void YesButtonClicked()
    {
        if (YesButtonCallback != null)
            YesButtonCallback();

        PlayButtonClickSound();
        // Hide runs after the callback, so a callback that reopens this popup with Init sees it
        // hidden again.
        Hide();
    }

    public void NoButtonClicked()
    {
        if (NoButtonCallback != null)
            NoButtonCallback();

        PlayButtonClickSound();

        Hide();
    }

}
