/*
 * Each game-over button plays the click sound, sets the static restart type and calls
 * RestartPressed on the shared controller.
 */
using UnityEngine;

public class GameOverUI : BaseUIPanel {
    public void OnShowMoreGamesPressed() {
        PlayButtonClickSound();
        GameController.restartType = RestartType.kMoreGames;
        GameController.SharedController().RestartPressed();
    }

    public void OnRestartPressed(string eventName) {
        PlayButtonClickSound();

        Controller.UpdateRestartCount();
        
        // Offline is the default restart type; battles mode overrides it.
        GameController.restartType = RestartType.kOffline;

        if (Controller.isBattlesMode) {
            GameController.restartType = RestartType.kBattles;
        }

        GameController.SharedController().RestartPressed();
    }

    public void OnRemoveAdsPressed() {
    }

    public void OnExitPressed() {
        PlayButtonClickSound();
        GameController.restartType = RestartType.kNone;
        AdManager.ShowInterstial(false);
        GameController.SharedController().RestartPressed();
    }

    public void OnResetBossesPressed(GameObject button) {
        // Resets all bosses, hides the pressed button, then unlocks kBossSpider.
        Controller.ResetAllBosses();
        button.SetActive(false);
        PlayButtonClickSound();
        Controller.SetUnlockBoss(Constants.EnemyBossType.kBossSpider);
    }
}
