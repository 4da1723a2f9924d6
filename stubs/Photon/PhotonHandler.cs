// Stand-in for Photon PUN classic: the hidden object whose frames deliver the server's answers.
using System.Collections;
using UnityEngine;

public class PhotonHandler : MonoBehaviour
{
    static PhotonHandler instance;
    internal static int session;

    // Runs the action on the next frame, unless PhotonNetwork.Reset came in between.
    internal static void NextFrame(System.Action action)
    {
        if (instance == null)
        {
            GameObject go = new GameObject("PhotonMono");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<PhotonHandler>();
        }
        instance.StartCoroutine(Deliver(action, session));
    }

    static IEnumerator Deliver(System.Action action, int since)
    {
        yield return null;
        if (since == session)
        {
            action();
        }
    }
}
