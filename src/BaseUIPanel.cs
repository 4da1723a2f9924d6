/*
 * Gives derived panels a click-sound helper that is skipped when SharedController() yields no
 * controller.
 */
using UnityEngine;

public class BaseUIPanel : MonoBehaviour {
    protected void PlayButtonClickSound() {
        if (GameController.SharedController()) {
            GameController.SharedController().soundManager.PlayButtonClickSound();
        }
    }
}
