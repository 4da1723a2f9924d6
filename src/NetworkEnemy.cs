/*
 * Mirrors one enemy's behaviour across a Photon room. The local Enemy raises events for
 * provocation, attack, becoming safe, ending an attack, damage and removal. The handlers here
 * forward each event as an RPC to all clients, but only when this client owns the view. Every
 * client, the sender included, then runs the matching EnemyActions step. Position and rotation
 * stream from the owner through OnPhotonSerializeView, and non-owners ease toward them in Update.
 * For a newly joined player, UpdateState sends a one-off snapshot, which the receiver applies
 * after a half-second wait.
 */
using System.Collections;
using UnityEngine;

public class NetworkEnemy : Photon.MonoBehaviour {
	Enemy enemy;
	EnemyActions enemyActions;
	Transform myTransform;


	/// <summary>
	/// Latest pose received from the owner. Start seeds it with the current transform, so a
	/// non-owner does not slide toward the origin before the first stream update arrives.
	/// </summary>
	Vector3 realPosition;
	Quaternion realRotation;

	/// <summary>
	/// These four fields hold the last can-be-eaten, provocation and removal values so that
	/// UpdateState can replay them to a late joiner. The provocation and removal ones are recorded
	/// only on the owner.
	/// </summary>
	bool canBeEaten;
	bool isLastForcedProvoked;
	int provokedViewId;
	bool isEnemyEaten;

    void Start () {
		CheckToSetupReferences ();

        realPosition = myTransform.position;
        realRotation = myTransform.rotation;

		// Only the owner drives the enemy locally; other clients just follow the RPCs and the
		// streamed pose.
		enemy.isControllable = photonView.isMine;

		enemy.onProvoked += OnProvoked;
		enemy.onAttack += OnAttack;
		enemy.onBecomeSafe += OnBecomeSafe;
		enemy.onEndAttack += OnEndAttack;
		enemy.onApplyDamage += OnApplyDamage;
		enemy.onRemove += OnRemove;
        // The master client requests the view at start, so by default it is the one broadcasting
        // enemy events.
        if (PhotonNetwork.isMasterClient)
        {
            photonView.RequestOwnership();
        }
    }

    void OnDestroy() {
		// The Enemy reference exists only once CheckToSetupReferences has run, so events are
		// unsubscribed only when it is set.
		if (enemy) {
			enemy.onProvoked -= OnProvoked;
			enemy.onAttack -= OnAttack;
			enemy.onBecomeSafe -= OnBecomeSafe;
			enemy.onEndAttack -= OnEndAttack;
			enemy.onApplyDamage -= OnApplyDamage;
			enemy.onRemove -= OnRemove;
		}
	}

    void Update() {
        // Non-owners move a fraction deltaTime*5 of the remaining gap each frame; at 60 fps that
        // is about 8%. Dead or eaten enemies are left where they are.
        if (!photonView.isMine) {
            if(enemy.State != Constants.EnemyState.kEnemyDead && enemy.State != Constants.EnemyState.kEnemyEaten)
            {
                myTransform.position = Vector3.Lerp(myTransform.position, this.realPosition, Time.deltaTime * 5);
                myTransform.rotation = Quaternion.Lerp(myTransform.rotation, this.realRotation, Time.deltaTime * 5);
            }
            
        }
    }

    /// <summary>
    /// Fills the cached references lazily. The RPCs and the serialize callback call it as well as
    /// Start, so they work whichever runs first. EnemyActions is added as a new component rather
    /// than looked up, so it is created at most once while the field stays set.
    /// </summary>
    void CheckToSetupReferences()
    {
        if (myTransform == null){
            myTransform = transform;
        }

        if(enemyActions == null)
        {
            enemyActions = gameObject.AddComponent<EnemyActions>();
        }

        if (enemy == null)
        {
            enemy = GetComponent<Enemy>();
        }
    }

	/// <summary>
	/// A provocation first asks for ownership. The coroutine then waits before checking isMine, and
	/// it broadcasts only if ownership has arrived by then.
	/// </summary>
	void OnProvoked(KTPlayer player, bool isForced) {
        CheckAndRequestOwnership();
        StartCoroutine(CallProvoked (player, isForced));
	}


	IEnumerator CallProvoked(KTPlayer player, bool isForced) {
		yield return new WaitForSeconds (0.5f);

		// Ownership may have changed during the wait, so the control flag is refreshed here.
		enemy.isControllable = photonView.isMine;
		if (photonView.isMine) {
            isLastForcedProvoked = isForced;
            provokedViewId = player.GetComponent<PhotonView>().viewID;
            photonView.RPC("Provoked", PhotonTargets.All, isForced, player.GetComponent<PhotonView>().viewID);
        }
	}


	/// <summary>
	/// Runs on every client. If the provoking player's view no longer exists on this client, the
	/// provocation is dropped.
	/// </summary>
	[PunRPC]
	void Provoked(bool isForced, int viewId) {
		CheckToSetupReferences ();

        PhotonView pv = PhotonView.Find(viewId);
        if (pv == null) {
            return;
        }

		KTPlayer player = pv.GetComponent<KTPlayer>();
		enemyActions.Provoked (player, isForced);
	}

	void OnAttack() {
		// Sending only from the owner means one broadcast per event, and PhotonTargets.All
		// includes the sender.
		if (photonView.isMine) {
			photonView.RPC ("Attack", PhotonTargets.All);
		}
	}

	[PunRPC]
	void Attack() {
		CheckToSetupReferences ();
		enemyActions.Attack ();
	}

	void OnBecomeSafe() {
		if (photonView.isMine) {
			photonView.RPC ("BecomeSafe", PhotonTargets.All);
		}
	}

	[PunRPC]
	void BecomeSafe() {
		CheckToSetupReferences ();
        enemyActions.BecomeSafe();
	}

	void OnEndAttack() {
		if (photonView.isMine) {
			photonView.RPC ("EndAttack", PhotonTargets.All);
		}
	}

	[PunRPC]
	void EndAttack() {
		CheckToSetupReferences ();
		enemyActions.EndAttack ();
	}

	void OnApplyDamage(int damage, int playerId) {
		if (photonView.isMine) {
			photonView.RPC ("ApplyEnemyDamage", PhotonTargets.All, damage, playerId);
		}
	}

	/// <summary>
	/// isLocal is true only when the damage came from this client's own player view. The kill
	/// reward is therefore added only on the attacker's client. A playerId of -1, as sent by
	/// UpdateProperties, never matches a view id, so that path refreshes the enemy without any
	/// reward.
	/// </summary>
	[PunRPC]
	void ApplyEnemyDamage(int damage, int playerId) {
		CheckToSetupReferences ();

		bool isLocal = false;
		if (PhotonNetwork.player.IsLocal && playerId == GameController.SharedController ().player.GetComponent<PhotonView> ().viewID) {
			isLocal = true;
		}

        bool hasKilledOpponent = enemyActions.ApplyDamage(damage, isLocal);
        if (hasKilledOpponent) {
            if (isLocal)
            {
				GameController.SharedController ().player.GetComponent<NetworkCharacter> ().UpdateScore (enemy.rewardValue);
			}
        }
	}

	void OnRemove(bool isEaten) {
		if (photonView.isMine) {
			// Stored on the owner so that a late joiner learns whether the removal was by eating.
			isEnemyEaten = isEaten;
			photonView.RPC ("RemoveEnemy", PhotonTargets.All, isEaten);
		}
    }

	[PunRPC]
	void RemoveEnemy(bool isEaten) {
		CheckToSetupReferences ();

		enemyActions.Remove (isEaten);
	}

	/// <summary>
	/// Waits half a second, like the provocation path, before the owner broadcasts.
	/// </summary>
	IEnumerator CallCanBeEaten(bool canBeEaten) {
		yield return new WaitForSeconds (0.5f);

		if (photonView.isMine) {
			photonView.RPC ("SetEnemyCanBeEaten", PhotonTargets.All, canBeEaten);
		}
	}

	[PunRPC]
	void SetEnemyCanBeEaten(bool canBeEaten) {
		CheckToSetupReferences ();
		// EnemyEatTransform is optional; enemies without it only record the flag.
		if (GetComponent<EnemyEatTransform>()) {
			GetComponent<EnemyEatTransform> ().SetCanBeEaten (canBeEaten);
		}
		this.canBeEaten = canBeEaten;
	}

    /// <summary>
    /// The owner writes position, then rotation. Readers must receive the same types in the same
    /// order.
    /// </summary>
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
		CheckToSetupReferences ();

        if (stream.isWriting) {
            stream.SendNext (myTransform.position);
            stream.SendNext (myTransform.rotation);
        }
        else {
            realPosition = (Vector3)stream.ReceiveNext ();
            realRotation = (Quaternion)stream.ReceiveNext ();
        }
    }

    /// <summary>
    /// Ignored once the enemy is dead or eaten.
    /// </summary>
    public void SetCanBeEaten(bool canBeEaten) {
        if(enemy.State != Constants.EnemyState.kEnemyDead && enemy.State != Constants.EnemyState.kEnemyEaten)
        {
            StartCoroutine(CallCanBeEaten(canBeEaten));
        }
	}

	public void CheckAndRequestOwnership() {
		if (!photonView.isMine) {
			photonView.RequestOwnership ();
		}
	}

	/// <summary>
	/// Targets a single player, not the whole room. The argument order must match
	/// UpdateStateProperties.
	/// </summary>
	public void UpdateState(PhotonPlayer photonPlayer) {
        photonView.RPC("UpdateStateProperties", photonPlayer, enemy.State, enemy.health, canBeEaten, isLastForcedProvoked, provokedViewId, isEnemyEaten);
    }

	[PunRPC]
	void UpdateStateProperties(Constants.EnemyState state, int health, bool canBeEaten, bool isLastForceProvoked, int provokedViewId, bool isEnemyEaten) {
        StartCoroutine(UpdateProperties(state, health, canBeEaten, isLastForceProvoked, provokedViewId, isEnemyEaten));
    }

    /// <summary>
    /// After the wait, this sets the received health and runs ApplyDamage with zero damage and no
    /// local attacker, discarding its result. It then rebuilds the behaviour from the received
    /// state. A living enemy that was attacking or running is reset to idle and re-provoked
    /// locally, and an attacking one also replays Attack. A free or idle enemy gets its components
    /// disabled and its idle animation played. Any other living state is left unchanged.
    /// </summary>
    IEnumerator UpdateProperties(Constants.EnemyState state, int health, bool canBeEaten, bool isLastForceProvoked, int provokedViewId, bool isEnemyEaten)
    {
        yield return new WaitForSeconds(0.5f);
        CheckToSetupReferences();

        enemy.health = health;
        enemyActions.ApplyDamage(0, false);

        if (health > 0)
        {
            switch (state)
            {
                case Constants.EnemyState.kEnemyAttacking:
                    enemy.State = Constants.EnemyState.kEnemyIdle;
                    GetComponent<Enemy>().EnableComponents(true);
					// These calls go straight to the RPC methods, so they act only on this client.
					Provoked (isLastForceProvoked, provokedViewId);
					Attack();
                    break;
                case Constants.EnemyState.kEnemyFree:
                    enemy.State = state;
                    GetComponent<Enemy>().EnableComponents(false);
                    GetComponent<Enemy>().PlayIdleAnimation();
                    break;
                case Constants.EnemyState.kEnemyIdle:
                    enemy.State = state;
                    GetComponent<Enemy>().EnableComponents(false);
                    GetComponent<Enemy>().PlayIdleAnimation();
                    break;
                case Constants.EnemyState.kEnemyRunning:
                    enemy.State = Constants.EnemyState.kEnemyIdle;
                    GetComponent<Enemy>().EnableComponents(true);
					Provoked (isLastForceProvoked, provokedViewId);
					break;
            }
        }
        else
        {
            // At zero health or below: an eaten enemy is marked dead and removed using the stored
            // isEnemyEaten flag. Otherwise, the enemy either becomes eatable again or goes through
            // the zero-damage path.
            GetComponent<Enemy>().EnableComponents(false);
            if (state == Constants.EnemyState.kEnemyEaten)
            {
                enemy.State = Constants.EnemyState.kEnemyDead;
				RemoveEnemy (isEnemyEaten);

            }
            else
            {
                if (state == Constants.EnemyState.kEnemyDead)
                {
                    enemy.State = state;
                }

                if (canBeEaten)
                {
                    SetEnemyCanBeEaten(canBeEaten);
                }
                else
                {
                    ApplyEnemyDamage(0, -1);
                }
            }
        }
    }
}
