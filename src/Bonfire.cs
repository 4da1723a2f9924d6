using UnityEngine;

public class Bonfire : MonoBehaviour {

    public PlayerSpawnPoint spawnPoint;

    public void TouchBoneFire()
    {
        // Lighting the bonfire unlocks its spawn point once; the fire stays lit.
        if (!spawnPoint.IsUnlocked())
        {
            Controller.UnlockSpawnPoint(spawnPoint.spawnPointNumber);
            spawnPoint.fireObj.SetActive(true);
            GameController.SharedController().ShowTipText("Spawn Point Unlocked!", 3f);
        }
    }
}
