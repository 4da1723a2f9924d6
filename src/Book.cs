/*
 * On start the book hides itself if its type is already unlocked; PickUp unlocks it, shows a tip,
 * adds a second tip once all magic items are collected, and hides the book.
 */
using UnityEngine;

public class Book : MonoBehaviour {

    public BookType type;

    void Start()
    {
        if (Controller.IsBookUnlocked(type))
        {
            gameObject.SetActive(false);
        }
    }

    public void PickUp()
    {
        Controller.UnlockBook(type);
        GameController.SharedController().ShowTipText("You found a Magic Book!", 3f);
        if (Controller.AreAllMagicItemsCollected())
        {
            GameController.SharedController().ShowTipText("All Magic Items Collected!", 3f);
        }
        gameObject.SetActive(false);
    }
}
