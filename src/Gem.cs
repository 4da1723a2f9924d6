/*
 * A gem hides itself at start if its type is already unlocked. Picking it up unlocks the type,
 * shows a tip and hides the gem.
 */
using UnityEngine;

public class Gem : MonoBehaviour {

    public GemType type;

    void Start()
    {
        if (Controller.IsGemUnlocked(type))
        {
            gameObject.SetActive(false);
        }
    }

    public void PickUp()
    {
        Controller.UnlockGem(type);
        GameController.SharedController().ShowTipText("You found a Gem!", 3f);
        gameObject.SetActive(false);
    }
}
