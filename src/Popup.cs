using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One-button message popup; the OK button hides it and then runs the callback given to Init.
/// </summary>
public class Popup : MonoBehaviour
{
    public Text messageText;
    public Button okButton;

    private Action okCallback;

    public void Init(string text, Action callback, bool showButton)
    {
        messageText.text = text;
        okCallback = callback;
        okButton.gameObject.SetActive(showButton);
        gameObject.SetActive(true);
    }

    public void SetText(string text)
    {
        messageText.text = text;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnOkPressed()
    {
        Action callback = okCallback;
        Hide();
        if (callback != null)
        {
            callback();
        }
    }
}
