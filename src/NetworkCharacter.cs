/*
 * Keeps one player character in step across a Photon room. The owning client listens to its
 * KTPlayer's action, magic, drink, burn and fly events and turns each into an RPC, and every
 * client runs the matching PunRPC handler, which mostly forwards to PlayerActions and skips dead
 * characters for combat and magic. Pose, animator speeds, health and model height travel through
 * OnPhotonSerializeView, and remote copies smooth toward the received pose in Update once
 * EnableTransformUpdate has arrived. Hits flow from ApplyDamageToColliders through AttackPlayer to
 * DoDamage, and a kill reaches IncrementMyKills, which updates the scoreboard and either ends the
 * match or schedules a respawn. Most RPC handlers call CheckAndAssignVariables first, so they do
 * not rely on Start having cached references.
 */
using System.Collections;
using UnityEngine;
using KTUtility;
using Mad2D;
using System.Linq;
using UnityEngine.UI;
using System.Collections.Generic;

public class NetworkCharacter : Photon.MonoBehaviour {

	/// <summary>
	/// Floating name label; hidden on the owner's own client in Start and on every client when
	/// destroyed.
	/// </summary>
	public Text nameText;

	private KTPlayer player;
	private PlayerActions playerActions;

	private Transform myTransform;
	/// <summary>
	/// Latest pose streamed from the owner; Update eases remote copies toward it rather than
	/// snapping.
	/// </summary>
	private Vector3 realPosition;
	private Quaternion realRotation;
	private Animator modelAnimator;
	private NetworkHealth networkHealth;
	/// <summary>
	/// Stays false until the EnableTransformUpdate RPC, so remote copies are not moved by Update
	/// before then.
	/// </summary>
	private bool canUpdateTransform;
	/// <summary>
	/// Only grows on the owner's client (see UpdateScore) and is submitted when the game ends.
	/// </summary>
	private int myScore;
	/// <summary>
	/// Taken from the instantiation data; a death is worth myHealth * 1.5 points to the killer.
	/// </summary>
	private int myHealth;
	private int feetBurningDamageValue;

	/// <summary>
	/// Captured once in Start and reused by RespawnPlayer as the respawn point.
	/// </summary>
	private Vector3 initialPosition;

	private string myName;
	private string myUniqueId;

	/// <summary>
	/// Kept per copy; every client increments it through the IncrementMyKills RPC so the
	/// scoreboards agree.
	/// </summary>
	private int myKills = 0;

	void Start () {
		// Must run before the subscriptions below, which dereference player.
		CheckAndAssignVariables ();

		player.onOnlineRespawn += OnRespawn;
		player.onDeath += PlayerDeath;
		player.onJump += Jump;
		player.onAttack += Attack;

		player.onMagicInvincible += MagicInvincible;
		player.onMagicLightening += MagicLightening;
		player.onMagicFireball += MagicFireBall;
		player.onMagicFrostBall += MagicFrostBall;
		player.onMagicHealth += MagicHealth;
		player.onMagicPoison += MagicPoision;
		player.onMagicPlasma += MagicPlasma;
		player.onMagicSuper += MagicSuper;

		player.onStartDrink += StartDrink;
		player.onEndDrink += EndDrink;

		player.onStartFeetBurn += OnStartFeetBurn;
		player.onEndFeetBurn += OnEndFeetBurn;

		player.onStartHighFly += OnStartHighFly;
		player.onEndHighFly += OnEndHighFly;

		Camera.main.GetComponent<KTCamera> ().onCameraRotationComplete += CameraRotationComplete;

		initialPosition = transform.position;
		SetInitialData ();

		// Removed on every copy, since this component now drives the character.
		if (GetComponent<OfflinePlayerController> ()) {
			Destroy (GetComponent<OfflinePlayerController> ());
		}
			
		// Remote copy: its camera and listener are turned off so only the local player's view
		// renders and is heard, its Home minimap item is removed, and isControllable is cleared so
		// local input does not move it.
		if (!photonView.isMine) {

			if (GetComponentInChildren<Camera> ()) {
				GetComponentInChildren<Camera> ().enabled = false;
			}
			if (GetComponent<AudioListener> ()) {
				GetComponent<AudioListener> ().enabled = false;
			}

			if (GetComponent<MiniMapItemPlacer>()) {
				GetComponent<MiniMapItemPlacer> ().CreateMiniMapItem ();
			}

			if (transform.Find("Home")) {
				Transform playerHome = transform.Find ("Home");
				if (playerHome.GetComponent<bl_MiniMapItem>()) {
					playerHome.GetComponent<bl_MiniMapItem>().DestroyItem(true);
					Destroy(playerHome.GetComponent<bl_MiniMapItem>());
				}
			}

			player.isControllable = false;
		} else {
			
			// On the owner, the floating health bar is destroyed because SetInitialData already
			// sent the health to the UI controller instead.
			if (GetComponent<NetworkHealth> ()) {
				Destroy (GetComponent<NetworkHealth> ().energyBar.transform.gameObject);
				Destroy (GetComponent<NetworkHealth> ());
			}
			nameText.gameObject.SetActive (false);
			if (PhotonNetwork.player.IsLocal && photonView.isMine) {
				PhotonMatchMaker.SharedInstance ().onGameEnd += OnGameEnd;
			}

			if (photonView.isMine) {
				// PhotonTargets.Others excludes the sender, so the joining player does not see its
				// own join message.
				photonView.RPC ("ShowJoinedRoomMessage", PhotonTargets.Others, myName);
			}
		}

		// Every copy registers itself on this client's scoreboard, starting at zero kills.
		GameController.SharedController ().uiController.AddPlayerScore (myName, myKills, myUniqueId);
		// Subscribed on every copy, but Move only acts on the owner's.
		GameController.SharedController ().onMove += Move;
	}

	[PunRPC]
	void ShowJoinedRoomMessage(string playerName) {
		GameController.SharedController ().ShowMessage (playerName + " joined game", 3f);
	}
		
	/// <summary>
	/// Caches each reference only when it is still null, so repeated calls from RPC handlers are
	/// cheap. The order matters: modelAnimator is read from player.model, so player has to be
	/// fetched first.
	/// </summary>
	void CheckAndAssignVariables () {
		if (playerActions == null) {
			playerActions = GetComponent<PlayerActions> ();
			playerActions.CheckAndAssignReferences ();
		}
		if (myTransform == null) {
			myTransform = transform;
		}
		if (player == null) {
			player = GetComponent<KTPlayer> ();
		}
		if (modelAnimator == null) {
			modelAnimator = player.model.GetComponent<Animator> ();
		}
	}

	void SetInitialData () {
		// Expected layout: [0] colour index, [1] tattoo index, [2] health, [3] name, [4] unique
		// id. A shorter array or other types make the casts below throw.
		object[] initializationData = photonView.instantiationData;
		int colorIndex = (int)initializationData [0];
		int tattooIndex = (int)initializationData [1];
		int health = (int)initializationData [2];
		string playerName = (string)initializationData [3];
		myUniqueId = (string)initializationData [4];

		myHealth = health;
		player.UpdateMaterial (colorIndex);
		player.UpdateTatoo (tattooIndex);
		nameText.text = playerName;

		// Remote copies show health on their floating NetworkHealth bar; the owner shows it in the
		// UI controller.
		if (!photonView.isMine) {
			if (GetComponent<NetworkHealth> ()) {
				networkHealth = GetComponent<NetworkHealth> ();
				networkHealth.Init (health);
			}
		} else {
			GameController.SharedController ().uiController.InitializeHealth (health);
		}
		myName = playerName;
	}

	/// <summary>
	/// Each reference is checked first because, during scene teardown, the player, label or main
	/// camera may already be gone.
	/// </summary>
	void OnDestroy () {
		if (player) {
			player.onOnlineRespawn -= OnRespawn;
			player.onDeath -= PlayerDeath;
			player.onJump -= Jump;
			player.onAttack -= Attack;

			player.onMagicInvincible -= MagicInvincible;
			player.onMagicLightening -= MagicLightening;
			player.onMagicFireball -= MagicFireBall;
			player.onMagicFrostBall -= MagicFrostBall;

			player.onStartDrink -= StartDrink;
			player.onEndDrink -= EndDrink;

			player.onStartFeetBurn -= OnStartFeetBurn;
			player.onEndFeetBurn -= OnEndFeetBurn;

			player.onStartHighFly -= OnStartHighFly;
			player.onEndHighFly -= OnEndHighFly;

			player.onMagicHealth -= MagicHealth;
			player.onMagicPoison -= MagicPoision;
			player.onMagicPlasma -= MagicPlasma;
			player.onMagicSuper -= MagicSuper;
		}
		if (nameText) {
			nameText.gameObject.SetActive (false);
		}
		if (Camera.main) {
			Camera.main.GetComponent<KTCamera> ().onCameraRotationComplete -= CameraRotationComplete;
		}
		GameController.SharedController ().onMove -= Move;
		if (GetComponent<MiniMapItemPlacer> ()) {
			GetComponent<MiniMapItemPlacer> ().DestroyMiniMapItem ();
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		// Only remote, activated, living copies are smoothed. With a factor of Time.deltaTime * 5
		// at 60 fps, t is about 0.083, so each frame closes roughly 8% of the remaining gap.
		if (!photonView.isMine && canUpdateTransform && player.State != Constants.PlayerState.kPlayerDead) {
			myTransform.position = Vector3.Lerp (myTransform.position, realPosition, Time.deltaTime * 5);
			myTransform.rotation = Quaternion.Lerp (myTransform.rotation, realRotation, Time.deltaTime * 5);
			if (nameText) {
				nameText.transform.LookAt (Camera.main.transform);
			}
		}
	}

	void OnGameEnd () {
		// Unsubscribes first so the score is submitted once per subscription.
		PhotonMatchMaker.SharedInstance ().onGameEnd -= OnGameEnd;
		GameController.SharedController ().scoringController.SubmitScore (myScore);
	}

	void Move (Vector2 moveVector) {
		if (photonView.isMine) {
			playerActions.Move (moveVector);
		}
	}

	void LeaveRoom () {
		PhotonMatchMaker.SharedInstance ().LeaveRoom ();
	}

	// Called when the camera rotation finishes; enables transform updates of this player on all screens
	void CameraRotationComplete () {
		// Unsubscribes so only the first completed rotation sends the RPC.
		Camera.main.GetComponent<KTCamera> ().onCameraRotationComplete -= CameraRotationComplete;
        if (photonView.isMine) {
			// The buffered RPC also reaches players who join later, so their copies of this
			// character start smoothing too.
			photonView.RPC ("EnableTransformUpdate", PhotonTargets.AllBufferedViaServer);
		}
	}
	[PunRPC] void EnableTransformUpdate() {
		canUpdateTransform = true;
		// Needed because a buffered RPC can arrive on a late joiner before this component's Start
		// has run.
		CheckAndAssignVariables ();
		playerActions.CameraRotationComplete ();
	}

	// Respawn on all players
	void OnRespawn () {
		if (photonView.isMine) {
			photonView.RPC ("RespawnPlayer", PhotonTargets.AllViaServer);
		}
	}

	/// <summary>
	/// Resets items and reapplies the instantiation data, which restores spawn health. It then
	/// re-subscribes onDeath, which PlayerDeath removed, and remote copies show the energy bar that
	/// MakePlayerDie hid.
	/// </summary>
	[PunRPC] void RespawnPlayer () {
		player.SetupInitialItems ();
		SetInitialData ();
		transform.position = initialPosition;
		playerActions.Respawn ();
		player.onDeath += PlayerDeath;

		if (!photonView.isMine) {
			networkHealth.energyBar.gameObject.SetActive (true);
			networkHealth.SetDefaultColor ();
		}
	}

	void PlayerDeath (int killingId) {
		// Unsubscribing stops a second death event before respawn from sending another RPC.
		player.onDeath -= PlayerDeath;

		if (photonView.isMine) {
			// Score is truncated: with myHealth 100 the killer receives 150.
			photonView.RPC ("MakePlayerDie", PhotonTargets.All, (int)(myHealth * 1.5f), killingId);
		}
	}
		
	[PunRPC] void MakePlayerDie (int scoreToAdd, int killingId) {
		CheckAndAssignVariables ();
		// The state check keeps a character from dying twice on a client.
		if (player.State != Constants.PlayerState.kPlayerDead) {
			playerActions.PlayerDeath ();
			if (networkHealth) {
				networkHealth.energyBar.gameObject.SetActive (false);
			} 
			// Only the client whose own local character has the killing view id adds the score, to
			// its own NetworkCharacter.
			if (PhotonNetwork.player.IsLocal && killingId == GameController.SharedController ().player.GetComponent<NetworkCharacter> ().photonView.viewID) {
				GameController.SharedController ().player.GetComponent<NetworkCharacter> ().UpdateScore (scoreToAdd);
			}
		}
	}

	void Jump () {
		if (photonView.isMine) {
			photonView.RPC ("StartJump", PhotonTargets.All);
		}
	}

	[PunRPC] void StartJump () {
		CheckAndAssignVariables ();
		if (player.State != Constants.PlayerState.kPlayerDead) {
			playerActions.Jump ();
		}
	}

	void Attack () {
		if (photonView.isMine) {
			photonView.RPC ("StartAttack", PhotonTargets.All);
		}
	}

	[PunRPC] void StartAttack () {
		CheckAndAssignVariables ();
		if (player.State != Constants.PlayerState.kPlayerDead) {
			Collider[] hitColliders = playerActions.Attack ();
			// Every client computes hits locally. Integer division: a damageValue of 10 deals 2,
			// and 3 deals 0.
			ApplyDamageToColliders (hitColliders, player.damageValue / 4);
		}
	}


	public void AttackPlayer (PhotonView toBeAttackedPhotonView, int damageValue, int attackerViewId) {

		// The target's KTPlayer is checked on the attacker's copy, so no RPC is sent while it
		// cannot take damage.
		if (toBeAttackedPhotonView.GetComponent<KTPlayer> () != null && !toBeAttackedPhotonView.GetComponent<KTPlayer> ().CanTakeDamage ()) {
			return;
		}

		toBeAttackedPhotonView.RPC ("DoDamage", PhotonTargets.AllViaServer, damageValue, photonView.viewID, attackerViewId);
	}
		
	/// <summary>
	/// Copies with NetworkHealth (remote views) only play the damage reaction; the bar follows the
	/// streamed health. The owner applies the real damage and records the attacker. On a kill, it
	/// credits the attacker if a NetworkCharacter has that view id; otherwise it asks for its own
	/// respawn through CallRespawn.
	/// </summary>
	[PunRPC] void DoDamage(int damageValue, int attackedFromId, int attackerViewId) {
		CheckAndAssignVariables ();
		if (player.State != Constants.PlayerState.kPlayerDead && player.CanTakeDamage()) {
			if (GetComponent<NetworkHealth> ()) {
				player.TakeDamage ();
			} else {
				if (photonView.isMine) {
					PhotonMatchMaker.localPlayerAttackerId = attackerViewId;
					bool wasPlayerKilled = player.ApplyDamage (damageValue, true, true);
					if (wasPlayerKilled) {
						NetworkCharacter attackerPlayer = FindObjectsOfType<NetworkCharacter> ().ToList ()
							.Where (n => n.photonView.viewID == attackerViewId).FirstOrDefault ();
						if (attackerPlayer != null) {
							attackerPlayer.IncrementPlayerKills (photonView.viewID);
						}
						else {
							photonView.RPC ("CallRespawn", PhotonTargets.All);
						}
					}
				} 
			}
		}
	}

	[PunRPC] void CallRespawn () {
		if (photonView.isMine) {
			// Only the owner schedules AskForRespawn, 2.5 s later, invoked by name.
			GameController.SharedController ().Invoke ("AskForRespawn", 2.5f);
		}
	}

	void MagicInvincible () {
		if (photonView.isMine) {
			// Truncated to an int: 3 stamina points give 4 + 1.5 = 5.5, which becomes 5.
			int invincibleTime = (int)(4f + Controller.GetStaminaPoints() * 0.5f);
			photonView.RPC ("ApplyInvincibility", PhotonTargets.All, invincibleTime);
		}
	}
	[PunRPC] void ApplyInvincibility (int invincibleTime) {
		CheckAndAssignVariables ();
		if (player.State != Constants.PlayerState.kPlayerDead) {
			playerActions.MagicInvincible (invincibleTime);
		}
	}

	void MagicLightening () {
		if (photonView.isMine) {
			// For example, damageValue 20 with 3 stamina points gives 20 * 3 * 0.25 = 15.
			int damageValue = (int)(player.damageValue * Controller.GetStaminaPoints () * 0.25f);
			photonView.RPC ("ApplyLightening", PhotonTargets.All, damageValue);
		}
	}
	[PunRPC] void ApplyLightening (int damageValue) {
		CheckAndAssignVariables ();
		if (player.State != Constants.PlayerState.kPlayerDead) {
			playerActions.MagicLightening (damageValue);
			// The callback is assigned with =, so it replaces any earlier handler; hits passed to
			// it go through ApplyDamageToColliders.
			playerActions.onApplyThunderEffect = (Collider[] hitColliders, int damage) => {
				ApplyDamageToColliders (hitColliders, damage);
			};
		}
	}


	void MagicFireBall () {
		if (photonView.isMine) {
			photonView.RPC ("ApplyFireBall", PhotonTargets.All, player.damageValue);
		}
	}

	[PunRPC] void ApplyFireBall (int damageValue) {
		CheckAndAssignVariables ();
		if (player.State != Constants.PlayerState.kPlayerDead) {
			playerActions.MagicFireBall (damageValue);
			playerActions.onApplyFireBallEffect = (Collider[] hitColliders, int damage) => {
				ApplyDamageToColliders (hitColliders, damage);
			};
		}
	}


	void MagicFrostBall () {
		if (photonView.isMine) {
			photonView.RPC ("ApplyFrostBall", PhotonTargets.All, player.damageValue);
		}
	}

	[PunRPC] void ApplyFrostBall (int damageValue) {
		CheckAndAssignVariables ();
		if (player.State != Constants.PlayerState.kPlayerDead) {
			playerActions.MagicFrostBall (damageValue);
			playerActions.onApplyFrostBallEffect = (Collider[] hitColliders, int damage) => {
				ApplyDamageToColliders (hitColliders, damage);
			};
		}
	}

	void MagicHealth () {
		if (photonView.isMine) {
			photonView.RPC ("ApplyHealth", PhotonTargets.All);
		}
	}

	[PunRPC] void ApplyHealth () {
		CheckAndAssignVariables ();
		if (player.State != Constants.PlayerState.kPlayerDead) {
			playerActions.MagicHealth ();
		}
	}

	void MagicPoision () {
		if (photonView.isMine) {
			photonView.RPC ("ApplyMagicPoison", PhotonTargets.All, player.damageValue);
		}
	}

	[PunRPC] void ApplyMagicPoison (int damageValue) {
		CheckAndAssignVariables ();
		if (player.State != Constants.PlayerState.kPlayerDead) {
			playerActions.MagicPoison (damageValue);
			// This effect reports a single collider, which is wrapped in an array for the shared
			// damage path.
			playerActions.onApplyPoisonMagicEffect = (Collider hitCollider, int damage) => {
				ApplyDamageToColliders (new Collider[] {hitCollider}, damage);
			};
		}
	}

	void MagicPlasma () {
		if (photonView.isMine) {
			photonView.RPC ("ApplyMagicPlasma", PhotonTargets.All, player.damageValue);
		}
	}

	[PunRPC] void ApplyMagicPlasma (int damageValue) {
		CheckAndAssignVariables ();
		if (player.State != Constants.PlayerState.kPlayerDead) {
			playerActions.MagicPlasma (damageValue);
			playerActions.onApplyPlasmaMagicEffect = (Collider hitCollider, int damage) => {
				ApplyDamageToColliders (new Collider[] {hitCollider}, damage);
			};
		}
	}

	void MagicSuper () {
		if (photonView.isMine) {
			photonView.RPC ("ApplyMagicSuper", PhotonTargets.All, player.damageValue);
		}
	}

	[PunRPC] void ApplyMagicSuper (int damageValue) {
		CheckAndAssignVariables ();
		if (player.State != Constants.PlayerState.kPlayerDead) {
			playerActions.MagicSuper (damageValue);
			playerActions.onApplySuperMagicEffect = (Collider hitCollider, int damage) => {
				ApplyDamageToColliders (new Collider[] {hitCollider}, damage);
			};
		}
	}

	void StartDrink (bool canPlayEatSound) {
		if (photonView.isMine) {
			photonView.RPC ("StartPlayerDrink", PhotonTargets.All, canPlayEatSound);
		}
	}
	/// <summary>
	/// Unlike the combat and magic handlers, drinking has no dead-state check.
	/// </summary>
	[PunRPC] void StartPlayerDrink (bool canPlayEatSound) {
		CheckAndAssignVariables ();
		playerActions.StartDrink (canPlayEatSound);
	}

	void EndDrink () {
		if (photonView.isMine) {
			photonView.RPC ("EndPlayerDrink", PhotonTargets.All);
		}
	}
	[PunRPC] void EndPlayerDrink () {
		CheckAndAssignVariables ();
		playerActions.EndDrink ();
	}

	void OnStartFeetBurn () {
		if (photonView.isMine) {
			// Only the owner takes burn damage: a quarter of damageValue (20 gives 5), first after
			// 2 s and then every 2 s until OnEndFeetBurn cancels it. Other clients only get the
			// smoke visuals.
			feetBurningDamageValue = (int)(player.damageValue * 0.25f);
			InvokeRepeating ("ApplyDamageToSelf", 2, 2);
			photonView.RPC ("StartBurning", PhotonTargets.AllViaServer);
		}
	}
	[PunRPC] void StartBurning () {
		CheckAndAssignVariables ();
		playerActions.StartFeetSmoke ();
	}

	void OnEndFeetBurn () {
		if (photonView.isMine) {
			CancelInvoke ("ApplyDamageToSelf");
			photonView.RPC ("EndBurning", PhotonTargets.AllViaServer);
		}
	}
	[PunRPC] void EndBurning () {
		CheckAndAssignVariables ();
		playerActions.EndFeetSmoke ();
	}


	void OnStartHighFly () {
		if (photonView.isMine) {
			photonView.RPC ("StartHighFlying", PhotonTargets.All);
		}
	}

	[PunRPC] void StartHighFlying () {
		CheckAndAssignVariables ();
		playerActions.StartHighFly (true);
	}

	void OnEndHighFly () {
		if (photonView.isMine) {
			photonView.RPC ("EndHighFlying", PhotonTargets.All);
		}
	}

	[PunRPC] void EndHighFlying () {
		CheckAndAssignVariables ();
		playerActions.EndHighFly ();
	}

	void ApplyDamageToSelf () {
		// After each tick, localPlayerAttackerId is set to -1, which overwrites any attacker
		// recorded by DoDamage.
		player.ApplyDamage (feetBurningDamageValue, true, false);
		PhotonMatchMaker.localPlayerAttackerId = -1;
	}

	/// <summary>
	/// Runs on every client. Living enemies take damage on each client that runs it, with this view
	/// id as the source. Other players are hit only from the owner's copy and never the owner
	/// itself, so each player hit sends a single AttackPlayer RPC. An empty array does nothing.
	/// </summary>
	void ApplyDamageToColliders (Collider[] hitColliders, int damage) {
		if (hitColliders.Length > 0) {
			for (int j = 0; j < hitColliders.Length; j++) {
				if (hitColliders [j].gameObject.GetComponent<Enemy> ()) {
					Enemy enemy = hitColliders [j].gameObject.GetComponent<Enemy> ();
					if (enemy.State != Constants.EnemyState.kEnemyDead) {
						enemy.ApplyDamage (damage, photonView.viewID);
					}
				} else if (photonView.isMine && hitColliders [j].gameObject.GetComponent<NetworkCharacter> () != null && photonView.viewID != hitColliders [j].gameObject.GetComponent<NetworkCharacter>().photonView.viewID) {
						AttackPlayer (hitColliders [j].gameObject.GetComponent<NetworkCharacter> ().photonView, damage, photonView.viewID);
				}
			}
		}
	}

	public void IncrementPlayerKills (int killedId) {
		// Called on the attacker's component from the victim's client; the RPC goes to every
		// client.
		photonView.RPC ("IncrementMyKills", PhotonTargets.All, killedId);
	}

	/// <summary>
	/// Every client counts the kill and refreshes its scoreboard. At maxPlayerKills the owner gets
	/// 20000 currency and every client shows the win screen. Otherwise, the client whose local
	/// player was the victim schedules its respawn.
	/// </summary>
	[PunRPC] void IncrementMyKills (int killedId) {
		myKills++;
		GameController.SharedController ().uiController.AddPlayerScore (myName, myKills, myUniqueId);
		if (myKills >= PhotonMatchMaker.maxPlayerKills) {
			if (photonView.isMine) {
				Controller.UpdateCurrency(20000);
				GameController.SharedController ().UpdateData (20000, Constants.EnemyType.kEnemyNone, Constants.ExtraType.kExtraNone);
			}
			GameController.SharedController ().ShowOnlineGameWon ();
		} else {
			if (killedId == GameController.SharedController().player.GetComponent<NetworkCharacter>().photonView.viewID) {
				GameController.SharedController().Invoke("AskForRespawn", 2.5f);
			}
		}
	}

	/// <summary>
	/// Writes and reads must keep the same order and types: position, rotation, SpeedX, SpeedY,
	/// health from the owner's UI slider, and model local height.
	/// </summary>
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		if (stream.isWriting) {
			if (myTransform == null) {
				myTransform = transform;
			}
			stream.SendNext (myTransform.position);
			stream.SendNext (myTransform.rotation);
			if (modelAnimator == null) {
				if (player == null) {
					player = GetComponent<KTPlayer> ();
				}
				modelAnimator = player.model.GetComponent<Animator> ();
			}
			stream.SendNext (modelAnimator.GetFloat ("SpeedX"));
			stream.SendNext (modelAnimator.GetFloat ("SpeedY"));
			stream.SendNext (GameController.SharedController ().uiController.healthSlider.CurrentValue);
			stream.SendNext (player.model.transform.localPosition.y);
		} else {
			realPosition = (Vector3)stream.ReceiveNext ();
			realRotation = (Quaternion)stream.ReceiveNext ();
			float speedX = (float)stream.ReceiveNext ();
			float speedY = (float)stream.ReceiveNext ();
			// Both speeds are read even when they are not applied, since the stream has to be
			// consumed in order.
			if (modelAnimator != null && player.State != Constants.PlayerState.kPlayerDead) {
				modelAnimator.SetFloat ("SpeedX", speedX);
				modelAnimator.SetFloat ("SpeedY", speedY);				
			}
			float health = (float)stream.ReceiveNext ();
			if (networkHealth != null) {
				networkHealth.SetCurrentValue ((int)health);				
			}
			float yPos = (float)stream.ReceiveNext ();
			if (player == null) {
				player = GetComponent<KTPlayer> ();
			}
			player.targetModelYPos = yPos;
		}
	}


	public void UpdateScore (int scoreToAdd) {
		// Only the local owner's copy accumulates score, so other clients' calls have no effect.
		if (PhotonNetwork.player.IsLocal && photonView.isMine) {
			myScore += scoreToAdd;
			GameController.SharedController ().uiController.UpdateScore (myScore);
		}
	}

	public void UpdateState (PhotonPlayer player) {
		// Sends this character's kills and position to one given player only.
		photonView.RPC ("UpdateMyState", player, myKills, myTransform.position);
	}

	[PunRPC] void UpdateMyState (int playerKills, Vector3 pos) {
		// The position is set now and again after 0.5 s, when the kill count and scoreboard are
		// also updated.
		transform.position = pos;
		StartCoroutine (UpdateMyStateRoutine (playerKills, pos));
	}

	IEnumerator UpdateMyStateRoutine (int playerKills, Vector3 pos) {
		yield return new WaitForSeconds (0.5f);
		transform.position = pos;
		myKills = playerKills;
		GameController.SharedController ().uiController.AddPlayerScore (myName, myKills, myUniqueId);
	}
}
