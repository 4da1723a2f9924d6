/*
 * A nymph hides at start if its potion is already unlocked. Picking it up unlocks the potion,
 * shows a tip and hides the nymph.
 */
using UnityEngine;

public class Nymph : MonoBehaviour {

    // The potion this nymph gives.
    public PotionType type;

    void Start()
    {
        if (Controller.IsPotionUnlocked(type))
        {
            gameObject.SetActive(false);
        }
    }

    public void PickUp()
    {
        Controller.UnlockPotion(type);
        GameController.SharedController().ShowTipText("The Nymph gave you a Potion!", 3f);
        if (Controller.AreAllMagicItemsCollected())
        {
            // Uses the same tip slot, replacing the potion tip and restarting its timer.
            GameController.SharedController().ShowTipText("All Magic Items Collected!", 3f);
        }
        gameObject.SetActive(false);
    }
}
