/*
 * Top canvas panel that holds references to the game's UI screens. Its minimap handler switches
 * from the in-game view to the menu with a close button. In offline mode it may show an
 * interstitial ad first.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Canvas))]
public class UIHandler : BaseUIPanel
{

    public UIMessagesPanel messagesPanel;
    public GameUI gameUI;
    public MenuUI menuUI;
    public GameOverUI gameOverUI;
    public FadeInFadeOut fadeUI;
    public CharacterEditor characterEditor;
    public GameObject closeButtonObj;
    public GameObject togglesMenuObj;
    public Toggle mainPageToggle;

    public void OnMiniMapPressed()
    {
        if(Controller.gameModeType == GameModeType.kOffline)
        { 
        int count = KTPlayerPrefs.GetInt("MapPressCount");
        count++; 
        KTPlayerPrefs.SetInt("MapPressCount", count);
        // The stored count rises by one per offline press, so presses 3, 6, 9 and so on show an
        // ad; online presses are not counted.
        if (count > 0 && count % 3 == 0)
            AdManager.ShowInterstial(false);
        }

        GameController.SharedController().MapPressed();

        PlayButtonClickSound();
        menuUI.menuAObj.SetActive(true);
        gameUI.gameObject.SetActive(false);
        menuUI.gameObject.SetActive(true);
        menuUI.characterEditor.gameObject.SetActive(false);
        menuUI.UpdateUI();
        gameUI.inGameMiniMapCanvasObj.SetActive(false);
        closeButtonObj.SetActive(true);
        togglesMenuObj.SetActive(false);
        mainPageToggle.isOn = false;
    }

    /// <summary>
    /// Passes straight through to the character editor.
    /// </summary>
    public void SetCharacter(Animator characterPrefab, string texturePropertyName, float lightIntensity)
    {
        characterEditor.SetCharacter(characterPrefab, texturePropertyName, lightIntensity);
    }
}
