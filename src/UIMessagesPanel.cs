/*
 * Drives the on-screen text lines with DOTween fades. Changing the message or the instructions
 * fades the old text out, swaps it and fades the new text back in; both skip the change when that
 * text is already shown. Fading out leaves the text's alpha at zero, so a Show call alone does not
 * make it visible again; a later Set call fades it back to full.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIMessagesPanel : MonoBehaviour
{

    public Text messageText;
    public Text helpText;
    public Text adShowText;
    public Text instructionsText;

    public TwoButtonPopup familyAskPopup;

    public void Init()
    {
        instructionsText.text = string.Empty;
        helpText.text = string.Empty;
        adShowText.text = string.Empty;
        messageText.text = string.Empty;
    }

    public void SetMessageText(string text)
    {
        // text must not be null, since Equals is called on it.
        if (!text.Equals(messageText.text))
        {
            // The fade out lasts 0.01 s, so the swap is nearly instant, and the new text then
            // fades in over 0.5 s.
            messageText.DOFade(0.0f, 0.01f).OnComplete(() =>
            {
                messageText.text = text;
                messageText.DOFade(1.0f, 0.5f);

            });
        }
    }

    public void ShowMessageText()
    {
        messageText.gameObject.SetActive(true);
    }

    public void HideMessageText()
    {
        // Clearing the text means any later non-empty SetMessageText counts as a change and fades
        // in.
        messageText.text = string.Empty;
        messageText.gameObject.SetActive(false);
    }

    public void FadeOutMessageText()
    {
        messageText.DOFade(0.0f, 0.5f).OnComplete(() =>
        {
            HideMessageText();
        });
    }

    public void SetHelpText(string text)
    {
        helpText.text = text;
    }

    public void ShowHelpText()
    {
        helpText.gameObject.SetActive(true);
    }

    public void HideHelpText()
    {
        helpText.gameObject.SetActive(false);
    }

    public void SetAdText(string text)
    {
        adShowText.text = text;
    }

    public void SetInstructionsText(string text)
    {
        if (!text.Equals(instructionsText.text))
        {
            instructionsText.DOFade(0.0f, 0.5f).OnComplete(() =>
            {
                instructionsText.text = text;
                // With the 0.5 s fade out and the 2 s delay, a new instruction reaches full
                // opacity about 3 s after the call.
                instructionsText.DOFade(1.0f, 0.5f).SetDelay(2f);
            });
        }
    }

    public void ResetInstructionsText()
    {
        instructionsText.text = string.Empty;
    }

    public void ShowAdText()
    {
        adShowText.gameObject.SetActive(true);
    }

    public void HideAdText()
    {
        adShowText.gameObject.SetActive(false);
    }

    public void ShowInstructionsText()
    {
        instructionsText.gameObject.SetActive(true);
    }

    public void HideInstructionsText()
    {
        instructionsText.DOFade(0.0f, 0.5f).OnComplete(() =>
        {
            instructionsText.gameObject.SetActive(false);
        });
    }

    public void ShowFamilyAskPopup(System.Action yesAction, System.Action noAction)
    {
        familyAskPopup.Init("Do you want to be Friends with this "+Controller.mainCharacter+"?", yesAction, noAction);
    }
}
