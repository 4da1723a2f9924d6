/*
 * SetQualityLevel reads the quality stored in Controller into the label; OnPressed computes the
 * next level, stores it through Controller, then calls SetQualityLevel to refresh the label.
 */
using UnityEngine.UI;

/// <summary>
/// Shows the stored quality and cycles it High, Medium, Low when pressed.
/// </summary>
public class QualityButton : BaseUIPanel
{
    public Text qualityText;

    public void SetQualityLevel()
    {
        // Any other value leaves the label text as it was.
        switch (Controller.GetQuality())
        {
            case Constants.Quality.kQualityHigh:
                qualityText.text = "High";
                break;
            case Constants.Quality.kQualityMedium:
                qualityText.text = "Medium";
                break;
            case Constants.Quality.kQualityLow:
                qualityText.text = "Low";
                break;
        }
    }

    public void OnPressed()
    {
        // The default is the wrap target: Low, or any value not in the switch, becomes High.
        Constants.Quality quality = Constants.Quality.kQualityHigh;
        switch (Controller.GetQuality())
        {
            case Constants.Quality.kQualityHigh:
                quality = Constants.Quality.kQualityMedium;
                break;
            case Constants.Quality.kQualityMedium:
                quality = Constants.Quality.kQualityLow;
                break;
        }
        Controller.SetQuality(quality);
        SetQualityLevel();
        PlayButtonClickSound();
    }
}
