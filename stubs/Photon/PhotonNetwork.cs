// Stand-in for Photon PUN classic: one client in this process, answering through PunBehaviour callbacks on the next frame.
using UnityEngine;

public static class PhotonNetwork
{
    public static ServerSettings PhotonServerSettings = new ServerSettings();

    public static PhotonPlayer player { get; private set; } = new PhotonPlayer(true);
    public static Room room { get; private set; }
    public static bool connecting { get; private set; }
    public static bool connectedAndReady { get; private set; }
    public static bool insideLobby { get; private set; }

    // The room only ever holds this client, so in a room it is the master client and the only player.
    public static bool isMasterClient { get { return room != null; } }
    public static PhotonPlayer[] playerList { get { return room != null ? new PhotonPlayer[] { player } : new PhotonPlayer[0]; } }

    static int lastPlayerViewId;
    static int lastSceneViewId;

    // For tests: forgets the connection, the room and the view ids, and drops callbacks not yet delivered.
    public static void Reset()
    {
        PhotonServerSettings = new ServerSettings();
        player = new PhotonPlayer(true);
        room = null;
        connecting = connectedAndReady = insideLobby = false;
        lastPlayerViewId = lastSceneViewId = 0;
        PhotonHandler.session++;
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (connecting || connectedAndReady)
        {
            return false;
        }
        connecting = true;
        PhotonHandler.NextFrame(() =>
        {
            connecting = false;
            connectedAndReady = true;
            // With no user id given, the server names the user with a new GUID.
            player.UserId = System.Guid.NewGuid().ToString();
            Send(b => b.OnConnectedToMaster());
        });
        return true;
    }

    public static bool JoinLobby()
    {
        if (!connectedAndReady || room != null)
        {
            return false;
        }
        PhotonHandler.NextFrame(() =>
        {
            insideLobby = true;
            Send(b => b.OnJoinedLobby());
        });
        return true;
    }

    // No other client exists, so no room is ever open to join.
    public static bool JoinRandomRoom()
    {
        if (!connectedAndReady || room != null)
        {
            return false;
        }
        PhotonHandler.NextFrame(() => Send(b => b.OnPhotonRandomJoinFailed(new object[] { (short)32760, "No match found" })));
        return true;
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!connectedAndReady || room != null)
        {
            return false;
        }
        PhotonHandler.NextFrame(() =>
        {
            insideLobby = false;
            player.ID = 1;
            room = new Room(roomName ?? System.Guid.NewGuid().ToString(), roomOptions.MaxPlayers);
            Send(b => b.OnJoinedRoom());
        });
        return true;
    }

    // Leaving destroys what this client instantiated over the network, then the client is back on the master server.
    public static bool LeaveRoom(bool becomeInactive)
    {
        if (room == null)
        {
            return false;
        }
        PhotonHandler.NextFrame(() =>
        {
            if (room == null)
            {
                return;
            }
            room = null;
            player.ID = -1;
            foreach (PhotonView view in Object.FindObjectsOfType<PhotonView>())
            {
                if (view.isRuntimeInstantiated)
                {
                    Object.Destroy(view.gameObject);
                }
            }
            Send(b => b.OnLeftRoom());
            Send(b => b.OnConnectedToMaster());
        });
        return true;
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        return Spawn(prefabName, position, rotation, player.ID, data);
    }

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        return Spawn(prefabName, position, rotation, 0, data);
    }

    public static void Destroy(GameObject targetGo)
    {
        Object.Destroy(targetGo);
    }

    // Player views are numbered ownerId * 1000 + n, scene views (owner 0) 1, 2, ...
    static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, int ownerId, object[] data)
    {
        GameObject go = Object.Instantiate(Resources.Load<GameObject>(prefabName), position, rotation);
        foreach (PhotonView view in go.GetComponentsInChildren<PhotonView>())
        {
            view.viewID = ownerId == 0 ? ++lastSceneViewId : ownerId * 1000 + ++lastPlayerViewId;
            view.ownerId = ownerId;
            view.instantiationData = data;
            view.isRuntimeInstantiated = true;
        }
        return go;
    }

    static void Send(System.Action<Photon.PunBehaviour> callback)
    {
        foreach (Photon.PunBehaviour behaviour in Object.FindObjectsOfType<Photon.PunBehaviour>())
        {
            callback(behaviour);
        }
    }
}
