/*
 * Prepares the children of foodItemsParent for network play. ConfigureFoodItems gives each child
 * that has a PhotonView a NetworkFood component. RemovePhotonViewsFromFood strips those views
 * instead.
 */
using UnityEngine;

public class NetworkFoodConfigurer : Photon.MonoBehaviour {

    public Transform foodItemsParent;

	public void ConfigureFoodItems () {

		for (int i = 0; i < foodItemsParent.childCount; i++) {
			Transform child = foodItemsParent.GetChild (i);
			if (child.GetComponent<PhotonView> ()) {
				child.gameObject.AddComponent<NetworkFood> ();
			}
		}
	}

    public void RemovePhotonViewsFromFood()
    {
        for (int i = 0; i < foodItemsParent.childCount; i++)
        {
            Transform child = foodItemsParent.GetChild (i);
            if (child.GetComponent<PhotonView>()) {
                Destroy(child.GetComponent<PhotonView>());
            }
        }
    }
}
