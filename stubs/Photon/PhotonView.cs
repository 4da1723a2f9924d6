// Stand-in for Photon PUN classic: a networked object's id, owner and RPCs, all within this one client.
using System.Reflection;
using UnityEngine;

public class PhotonView : MonoBehaviour
{
    public int viewID;
    public int ownerId;
    public object[] instantiationData;
    internal bool isRuntimeInstantiated;

    // Scene objects (owner 0) belong to the master client.
    public bool isMine { get { return ownerId == PhotonNetwork.player.ID || (ownerId == 0 && PhotonNetwork.isMasterClient); } }

    public static PhotonView Find(int viewID)
    {
        foreach (PhotonView view in FindObjectsOfType<PhotonView>())
        {
            if (view.viewID == viewID)
            {
                return view;
            }
        }
        return null;
    }

    public void RequestOwnership()
    {
        ownerId = PhotonNetwork.player.ID;
    }

    // All runs here at once; ViaServer comes back from the server on the next frame; Others reaches nobody, as there is no other client.
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (target == PhotonTargets.All)
        {
            Execute(methodName, parameters);
        }
        else if (target == PhotonTargets.AllViaServer || target == PhotonTargets.AllBufferedViaServer)
        {
            PhotonHandler.NextFrame(() =>
            {
                if (this != null)
                {
                    Execute(methodName, parameters);
                }
            });
        }
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (targetPlayer.IsLocal)
        {
            Execute(methodName, parameters);
        }
    }

    void Execute(string methodName, object[] parameters)
    {
        foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
        {
            foreach (MethodInfo method in behaviour.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (method.Name == methodName && method.IsDefined(typeof(PunRPC), true) && method.GetParameters().Length == parameters.Length)
                {
                    method.Invoke(behaviour, parameters);
                }
            }
        }
    }
}
