/*
 * Hides itself on start if its type is already unlocked; picking it up unlocks the type, shows
 * tips, then hides it.
 */
using UnityEngine;

public class OtherMagicItem : MonoBehaviour {

    public OtherMagicItemType type;

    void Start()
    {
        if (Controller.IsOtherMagicItemUnlocked(type))
        {
            gameObject.SetActive(false);
        }
    }

    public void PickUp()
    {
        Controller.UnlockOtherMagicItem(type);
        GameController.SharedController().ShowTipText("You found a Magic Item!", 3f);
        // Checked after the unlock, so this item counts toward the total.
        if (Controller.AreAllMagicItemsCollected())
        {
            GameController.SharedController().ShowTipText("All Magic Items Collected!", 3f);
        }
        gameObject.SetActive(false);
    }
}
