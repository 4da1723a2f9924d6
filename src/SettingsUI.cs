/*
 * Settings panel for sound volumes, sharing and purchase restore. Showing it loads both sliders
 * from Controller; hiding it writes them back and applies the volume. SFX changes therefore take
 * effect when the panel closes, while music is pushed to the sound manager on every change.
 * Sharing joins Controller.shareMsg with a store link for the current platform.
 */
using UnityEngine.UI;

public class SettingsUI : BaseUIPanel
{
    public MenuUI menuUI;
    public Slider sfxSlider;
    public Slider musicSlider;

    public Text sfxSliderText;
    public Text musicSliderText;

    public QualityButton qualityButton;

    public Button restorePurchasesButton;

    private void OnEnable()
    {
        UpdateUI();
    }

    private void OnDisable()
    {
        SetValues();
    }

    /// <summary>
    /// Returns an empty string on any platform other than Android and iPhone.
    /// </summary>
    private string GetShareURL()
    {
        string shareUrl = string.Empty;
        if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
        {
            shareUrl = "https://play.google.com/store/apps/details?id=" + Controller.googlePackageName;
        }
        else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
        {
            shareUrl = "https://itunes.apple.com/app/id" + Controller.appleId;
        }

        return shareUrl;
    }

    private void SetMusicText()
    {
        // E.g. a slider value of 0.756 becomes 75.6, and the int cast truncates it to "75 %".
        float value = (musicSlider.value) * 100;
        musicSliderText.text = ((int)value).ToString() + " %";
    }

    private void SetSFXText()
    {
        float value = (sfxSlider.value) * 100;
        sfxSliderText.text = ((int)value).ToString() + " %";
    }

    public void OnMusicValueChanged()
    {
        SetMusicText();
        GameController.SharedController().soundManager.AdjustBackgroundVolume(musicSlider.value);
    }

    public void OnSFXValueChanged()
    {
        // SFX volume is not applied here; SetValues does that when the panel is disabled.
        SetSFXText();
    }

    public void SetValues()
    {
        Controller.SetSFXValue(sfxSlider.value);
        Controller.SetMusicValue(musicSlider.value);
        GameController.SharedController().soundManager.ApplyVolume();
    }

    public void UpdateUI()
    {
        qualityButton.SetQualityLevel();
        musicSlider.value = Controller.GetMusicValue();
        sfxSlider.value = Controller.GetSFXValue();
        // The restore button is hidden again each time the panel is shown.
        restorePurchasesButton.gameObject.SetActive(false);
    }

    public void OnLikeUsPressed()
    {
        PlayButtonClickSound();
        UnityEngine.Application.OpenURL("https://www.facebook.com/studiopage/");
    }

    public void OnSharePressed()
    {
        string shareMsg = Controller.shareMsg;
        string shareUrl = GetShareURL();
        // On other platforms nothing is shared; only the click sound plays.
        if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
        {
            ShareBunch.GetInstance().ShareText(shareMsg + shareUrl);
        }
        else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
        {
            ShareController.SharedController().ShowView(shareMsg + shareUrl, null, 0, 0);
        }

        PlayButtonClickSound();
    }

    public void OnRestorePurchasesPressed()
    {
        // Only iPhone does anything; the wait popup appears before the restore starts, and the
        // result arrives later through IAPController.
        if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
        {
            menuUI.ShowPopup("Please Wait...",null,false);
            IAPController.SharedController().RestorePurchases();
            PlayButtonClickSound();
        }
    }
}
