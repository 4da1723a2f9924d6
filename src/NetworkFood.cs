/*
 * Removes a networked food item: DestroySelf requests ownership of its view, then calls
 * PhotonNetwork.Destroy half a second later.
 */
using UnityEngine;

public class NetworkFood : Photon.MonoBehaviour {

    void DestroyAfterDelay()
    {
        PhotonNetwork.Destroy(gameObject);
    }

    public void RequestOwnership()
    {
        if(photonView.ownerId != PhotonNetwork.player.ID)
        {
            photonView.RequestOwnership();
        }
    }

    public void DestroySelf()
    {
        RequestOwnership();
        Invoke("DestroyAfterDelay", 0.5f);
    }
}
