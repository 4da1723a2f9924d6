using UnityEngine;

public class Chest : MonoBehaviour {

    public ChestType type;

    void Start()
    {
        // A chest collected in an earlier game stays collected.
        if (Controller.IsChestUnlocked(type))
        {
            gameObject.SetActive(false);
        }
    }

    public void PickUp()
    {
        Controller.UnlockChest(type);
        GameController.SharedController().ShowTipText("You found a Chest!", 3f);
        gameObject.SetActive(false);
    }
}
