/*
 * Collect shows a message and then deactivates this object.
 */
using UnityEngine;

public class SurpriseObject : MonoBehaviour {

    public void Collect()
    {
        GameController.SharedController().ShowMessage("Surprise!", 3f);
        gameObject.SetActive(false);
    }
}
