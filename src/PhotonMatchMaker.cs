/*
 * Runs online matchmaking with Photon PUN and starts the match. JoinLobby connects if needed,
 * joins the lobby and then a random room, and creates a new room for up to six players if none is
 * free. Every join, by this client or another, goes through CheckForGameStart, but only this
 * client's own join reaches StartGame. StartGame spawns the player, and on the master it also
 * generates enemies. The master replays enemy and character state to each newcomer, and LeaveRoom
 * closes chat and raises onGameEnd.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Linq;
using EnergyBarToolkit;

public class PhotonMatchMaker : Photon.PunBehaviour {

	const int maxPlayers = 6;
	public MatchMakerPopup matchMakerPopup;
	/// <summary>
	/// localPlayerAttackerId and maxPlayerKills are shared statics; SetReskinDetails replaces
	/// maxPlayerKills.
	/// </summary>
	public static int localPlayerAttackerId = -1;

	public static int maxPlayerKills = 8;
    public const float ownershipTransferCallDelay = 0.5f;
    public Text logText;

    public System.Action onGameEnd;

    static PhotonMatchMaker sharedInstance;

    bool shouldJoinLobby;
	bool isGameInProgress;
	List<NetworkEnemy> enemies = new List<NetworkEnemy> ();

	int myId;
    const string version = "2.0";
	/// <summary>
	/// Written into the server settings by ConnectToServer, so SetReskinDetails must run before the
	/// first connection.
	/// </summary>
	private static string appId;

    public static void SetReskinDetails(string photonAppId, int maxKills) {
        appId = photonAppId;
        maxPlayerKills = maxKills;
    }

    void Awake() {
		sharedInstance = this;
		// Keeps the device screen awake while this object exists.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    // Use this for initialization
    void Start () {
        ConnectToServer();

        matchMakerPopup.onTimerEnd += OnTimerEnd;
        matchMakerPopup.onCloseButtonPressed += OnPopupClosePressed;
	}

    private void OnDestroy()
    {
        StopCoroutine("ShowRefreshButton");
        matchMakerPopup.onTimerEnd -= OnTimerEnd;
        matchMakerPopup.onCloseButtonPressed -= OnPopupClosePressed;
        LeaveRoom();
        onGameEnd = null;
        Destroy(sharedInstance);
    }

    /// <summary>
    /// Pausing the app leaves the room and, only if a room was actually left, reloads the current
    /// scene.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            if (LeaveRoom())
            {
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            }
        }
    }

    void OnTimerEnd()
    {
    }

    void OnPopupClosePressed()
    {
        if (shouldJoinLobby) {
            shouldJoinLobby = false;
        }
        if (LeaveRoom())
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }

    /// <summary>
    /// Restarting the coroutine keeps only one timer running. After 4 real seconds it offers a
    /// refresh button, unless a connection callback has hidden it by then.
    /// </summary>
    public void ConnectToServer() {
        if (!PhotonNetwork.connectedAndReady) {
            HideRefreshButton();
            StopCoroutine("ShowRefreshButton");
            StartCoroutine("ShowRefreshButton");

            PhotonNetwork.PhotonServerSettings.AppID = appId;

            PhotonNetwork.ConnectUsingSettings (version);
        }
    }

    IEnumerator ShowRefreshButton() {
        yield return new WaitForSecondsRealtime(4.0f);
        matchMakerPopup.ShowRefreshButton(true);
    }

	/// <summary>
	/// For example, a room with a maximum of 6 and 2 players shows "Waiting for 4 more Players!",
	/// while 5 players gives "1 more Player". At six players the room is closed to further joins.
	/// </summary>
	void CheckForGameStart(bool isMe) {
		int playerCount = PhotonNetwork.room.PlayerCount;
		int roomMaxPlayers = PhotonNetwork.room.MaxPlayers;
		int neededPlayers = roomMaxPlayers - playerCount;
		string playerWord = "Player";
		if (neededPlayers > 1) {
			playerWord = "Players";		
		}
        if (!isGameInProgress) {
            matchMakerPopup.Show("Joined Game. Waiting for " + neededPlayers + " more " + playerWord + "!");
            matchMakerPopup.ShowLeaveButton(true);
            matchMakerPopup.ShowCloseButton(false);
        }
		if (playerCount == PhotonMatchMaker.maxPlayers) {
			PhotonNetwork.room.IsOpen = false;
		}
		StartGame (isMe);
	}

	void StartGame(bool isMe) {
		if (!isMe) {
			return;
		}
        matchMakerPopup.Hide();
        matchMakerPopup.ShowLeaveButton(false);
        matchMakerPopup.ShowCloseButton(false);
		PhotonPlayer[] players = PhotonNetwork.playerList;
		// Sorting by actor ID gives every client the same order, so each picks a different spawn
		// point by its index. There must be at least as many spawn points as players.
		players = players.ToList ().OrderBy(p => p.ID).ToArray ();
		int myIndex = 0;
		for (int i = 0; i < players.Length; i++) {
			if (players [i].IsLocal) {
				myIndex = i;
				break;
			}
		}
		Camera.main.GetComponent<AudioListener> ().enabled = false;
		PlayerSpawnPoint[] spawnPoints = GameController.SharedController ().spawnPoints;
		Vector3 position = spawnPoints [myIndex].transform.position + new Vector3 (0f, 2f, 0f);
		int playerId = players [myIndex].ID;

		int textureIndex = Controller.GetTextureIndex (0);
		int tatooIndex = Controller.GetTatooIndex (0);
		int strength = Controller.GetStrength ();
		string userName = Controller.GetUserName ();
        
		myId = playerId;

        // The instantiation data is ordered texture, tattoo, strength, user name, then user ID.
        // The receiving side reads it by position.
        GameObject playerObj = PhotonNetwork.Instantiate(GameController.SharedController().CurrentSkin + "/Player", position, Quaternion.identity, 0, new object[] {textureIndex, tatooIndex, strength, userName, PhotonNetwork.player.UserId});
        GameController.SharedController ().StartOnlineGame(true);
        GameController.SharedController ().InitializeItems (playerObj.GetComponent<KTPlayer>(), true);
		GameController.SharedController ().surpriseObjectController.SetupStartingMagicItem (playerObj.GetComponent<KTPlayer> ());
		GameController.SharedController ().uiController.chatPanel.RegisterForMessages ();

		if (PhotonNetwork.isMasterClient && GetComponent<NetworkEnemyGenerator>()) {
			GetComponent<NetworkEnemyGenerator> ().GenerateEnemies ();
		}
		if (GetComponent<NetworkFoodConfigurer>()) {
			GetComponent<NetworkFoodConfigurer> ().ConfigureFoodItems ();
		}
		isGameInProgress = true;
	    PhotonNetwork.player.NickName = userName;
	}

	void JoinRandomRoom () {
		PhotonNetwork.JoinRandomRoom ();
		matchMakerPopup.Show ("Finding Games...");
	}

	void HideRefreshButton() {
        StopCoroutine("ShowRefreshButton");
        matchMakerPopup.ShowRefreshButton(false);
	}

    public static PhotonMatchMaker SharedInstance() {
        return sharedInstance;
    }

    public override void OnConnectedToMaster() {
        print("Photon Connected!");

        HideRefreshButton();

        // JoinLobby sets shouldJoinLobby when it has to connect first. Clearing it here means the
        // lobby is joined once per request; closing the popup also clears it.
        if (shouldJoinLobby) {
            shouldJoinLobby = false;
            matchMakerPopup.Show("Joining Lobby...");
            PhotonNetwork.JoinLobby();
        }
    }

    public override void OnJoinedLobby() {
        HideRefreshButton();

        // Moves on to a room only while the popup is still showing.
        if (matchMakerPopup.IsVisible()) {
            JoinRandomRoom ();
        }
    }

    public override void OnJoinedRoom() {
        HideRefreshButton();
        ChatController.SharedController().JoinChatRoom(PhotonNetwork.room.Name);
        CheckForGameStart (true);
    }

    public override void OnLeftRoom() {
        ChatController.SharedController().LeaveChatRoom();
        GameController.SharedController ().uiController.chatPanel.UnRegisterForMessages ();
    }

    /// <summary>
    /// When a random join fails, an unnamed room is created. PublishUserId exposes the UserId that
    /// score rows are keyed by.
    /// </summary>
    public override void OnPhotonRandomJoinFailed(object[] codeAndMsg) {
        if (matchMakerPopup.IsVisible()) {
            RoomOptions roomOptions = new RoomOptions() { MaxPlayers = maxPlayers, PublishUserId = true };
            PhotonNetwork.CreateRoom(null, roomOptions, TypedLobby.Default);
            matchMakerPopup.Show("Creating new Room...");
        }
    }

	public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer) {
		CheckForGameStart (false);
        // Only the master acts here: it makes every registered enemy and every NetworkCharacter
        // send a snapshot to the newcomer.
        if (PhotonNetwork.isMasterClient) {
            for (int i = 0; i < enemies.Count; i++)
            {
                enemies[i].UpdateState(newPlayer);
            }

            NetworkCharacter[] characters = FindObjectsOfType<NetworkCharacter>();
            for (int i = 0; i < characters.Length; i++) {
                characters[i].UpdateState(newPlayer);
            }
        }
	}

	public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) {
		if (isGameInProgress) {
			PhotonPlayer[] players = PhotonNetwork.playerList;
			if (players.Length == 0) {
				PhotonNetwork.room.IsOpen = false;
			} else {
				PhotonNetwork.room.IsOpen = true;
			}
		}
		GameController.SharedController ().uiController.RemovePlayerScore (otherPlayer.UserId);
	}

	public void JoinLobby() {
        if (PhotonNetwork.connectedAndReady) {
            if (PhotonNetwork.insideLobby) {
                JoinRandomRoom();
            } else {
                matchMakerPopup.Show("Joining Lobby...");
                matchMakerPopup.ShowCloseButton(true);
                PhotonNetwork.JoinLobby ();
            }
        }
        else {
            if (!PhotonNetwork.connecting) {
                ConnectToServer ();
            }
            matchMakerPopup.Show("Connecting to Server...");
            matchMakerPopup.ShowCloseButton(true);
            shouldJoinLobby = true;
        }
	}

    /// <summary>
    /// Returns true only when a room was actually left; callers reload the scene only in that case.
    /// </summary>
    public bool LeaveRoom() {
        if (PhotonNetwork.room != null) {
            PhotonNetwork.LeaveRoom (true);
            if (FindObjectOfType<MadPanel>()) {
                FindObjectOfType<MadPanel> ().enabled = false;
            }
            GameController.SharedController ().uiController.chatPanel.UnRegisterForMessages ();
            ChatController.SharedController().LeaveChatRoom();
            if (onGameEnd != null) {
                onGameEnd();
            }
            isGameInProgress = false;
            return true;
        }
        isGameInProgress = false;
        return false;
    }

    public void ShowLogText(string log) {
        logText.text += log + "\n";
    }

    public void AddEnemy(NetworkEnemy enemy)
    {
        enemies.Add(enemy);
    }
}
