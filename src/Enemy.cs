/*
 * Drives one enemy's life cycle. Reset and Init prepare it for a spawn: they cache components, set
 * health and the damage cut, place it on the ground with a raycast, and add its audio sources,
 * minimap marker and idle movement. FixedUpdate steers the Rigidbody toward or away from the
 * player or mate, and Update eases the model's height and tilts the body to the slope. Both read
 * the private state field, which triggers, Die, RunAway and the public State setter also write.
 * Provoking, attacking, damage, safety and removal are only raised through the public Action
 * fields, so other components decide what they do. Start runs Reset, Init and the generator
 * registration only for collider-trigger enemies.
 */
using System;
using UnityEngine;
using System.Collections;
using EnergyBarToolkit;

public class Enemy : MonoBehaviour
{	
	/// <summary>
	/// Reset copies this into health, and Init uses it as the energy bar maximum.
	/// </summary>
	public int maxHealth = 80;
	public int rewardValue = 60;
	/// <summary>
	/// Scales the upward offset of the line-cast start for small enemies, both in CheckInFront and
	/// where Reset places lineCastEnd.
	/// </summary>
	public int smallColliderMultiplier = 1;
	
	/// <summary>
	/// When false, enemies in a moving state are neither steered by DoPhysics nor tilted or
	/// height-eased by Update.
	/// </summary>
	[HideInInspector] public bool isControllable = true;

	public GameObject model; 
	/// <summary>
	/// End point of the CheckInFront line cast. Reset moves it to the same height as the cast's
	/// start so the probe runs level.
	/// </summary>
	public Transform lineCastEnd; 
	public Constants.EnemyType type;
	public Constants.ExtraType extra;
	/// <summary>
	/// Local Y the model eases toward while flying. SetFlyingModelPos(true) halves it, so 1 becomes
	/// 0.5.
	/// </summary>
	public float flyingModelYPos = 1;

	public EnergyBar energyBar;
	public GameObject bloodEffect;
	public GameObject dieEffect;
	public string deadEnemyLayerName = "EnemyDead";
	public string originalEnemyLayerName = "Enemy";
	public LayerMask linecastTargetLayer;

	/// <summary>
	/// Starts as (-1,-1,-1). It is only read in the forced-direction state, which OnCollisionExit
	/// enters after setting it.
	/// </summary>
	private Vector3 targetForcedDir = Vector3.one * -1f;

	public bool canAttack = false;
	public bool isSmall = false;
	public bool isColliderTriggerEnemy = false;
	/// <summary>
	/// Lets a collider-trigger enemy pass CanProvoke, and also stops EnableComponents from toggling
	/// its BoxCollider.
	/// </summary>
	public bool canColliderTriggerEnemyBeAttacked = false;
	public bool canFly = false;
	public bool canDrown = false;
	public bool onWaterOnly = false;
	public bool attackInAir = false;
	/// <summary>
	/// Start calls Die(true) after Init for these. Die then skips the death sound and the energy
	/// refill but still runs the other kill steps.
	/// </summary>
	public bool isDeadAtStart = false;

	/// <summary>
	/// For non-flying models these two flags pick which stored Y SetGroundedModelPos targets. The
	/// death flag wins if both are set.
	/// </summary>
	public bool canChangeModelPosOnDeath = false;
	public bool canChangeModelPosOnAttack = false;

	/// <summary>
	/// Read by physics, triggers and the query methods, so every write changes what the next frame
	/// does.
	/// </summary>
	private Constants.EnemyState state;
	[HideInInspector] public int health;
	private bool isSafe;
	/// <summary>
	/// Set once by Stop and cleared by Reset. While set, a running enemy brakes and plays Attack or
	/// Idle instead of moving, and DecreasePlayerHealth stops re-provoking.
	/// </summary>
	private bool shouldStop;
	[HideInInspector] public bool isOnWater;
	[HideInInspector] public bool isAmbushEnemy;
	/// <summary>
	/// Never reset by Reset or Init, so the boss text shows at most once per component instance.
	/// </summary>
	private bool hasShownBossNotification;
	[HideInInspector] public bool isEaten;
	[HideInInspector] public bool isBeginAttackSoundPlayed;

	public int damageValue;
	/// <summary>
	/// -1 means the configured damage has not been captured yet. Init stores it on its first run.
	/// </summary>
	private int baseDamageValue = -1;
	public int speed;
	public int instructionNumber;
	public float normalModelYPos;
	public float deathModelYPos;
	public float attackModelYPos;

	public GameObject graphicPrefab; 
	public Sprite icon;
	
	public AudioClip attackClip;
	public AudioClip deathClip;
	public AudioClip attackBeginClip;

	public RagdollSwitcher ragdollSwitcher;
	public bool enableRagdoll = false;
	public float ragdollEnableDelayMultiplier = 1;

	private Rigidbody myRigidbody;
	private Transform myTransform;
	[HideInInspector] public Transform playerTransform;
	[HideInInspector] public Vector3 targetDir;
	/// <summary>
	/// Height that Update lerps the model toward. Only SetFlyingModelPos and SetGroundedModelPos
	/// assign it.
	/// </summary>
	private float targetModelYPos;
	/// <summary>
	/// First child renderer, assigned by SetupRenderers in offline mode only. IsVisible reads it.
	/// </summary>
	private Renderer enemyRenderer;
	
	[HideInInspector] public FamilyMember playerMate;
	[HideInInspector] public Animator myAnimator;
	
	/// <summary>
	/// Created anew on each Init, and destroyed by HideMiniMapItem on death or disable.
	/// </summary>
	private bl_MiniMapItem mapItem;

	/// <summary>
	/// Both sources are created at most once, because SetupAudioSources checks for null, and then
	/// reused across spawns.
	/// </summary>
	private AudioSource deathSource;
	private AudioSource attackSource;

	/// <summary>
	/// Reset must come before Init, because Init uses the transform, Rigidbody and health that
	/// Reset caches.
	/// </summary>
	void Start ()
	{
		if (isColliderTriggerEnemy)
		{
			Reset();
			Init();
			GameController.SharedController().enemyGenerator.AddEnemy(this);
			// Registration with the generator happens before a possible death, so enemies that
			// start dead are still tracked.
			if (isDeadAtStart)
			{
				Die(true);
			}
		}
	}
	
	/// <summary>
	/// Only collider-trigger enemies drop their marker here. Others drop it in Die.
	/// </summary>
	void OnDisable()
	{
		if (isColliderTriggerEnemy)
		{
			HideMiniMapItem();
		}
	}

	/// <summary>
	/// CancelInvoke stops the repeating removal check and any pending volume registration.
	/// Unsubscribing is skipped once the controller no longer exists.
	/// </summary>
	void OnDestroy()
	{
		CancelInvoke();
		if (GameController.SharedController())
		{
			UnRegisterForVolumeEvents();
		}
	}

	/// <summary>
	/// Boundary contact kills silently and removes without marking the enemy as eaten. Water and
	/// terrain contacts only matter for the swim animation and for flying corpses.
	/// </summary>
	void OnCollisionEnter(Collision other)
	{
        if (other.gameObject.CompareTag("BoundaryCollider"))
		{
			Die(false);
			Remove(false);
        }
		else if (other.gameObject.CompareTag("Water"))
		{
			isOnWater = true;
			
			// The Swim trigger fires only while running, only for models whose animator has a Swim
			// parameter, and not again if Swim already plays.
			if (myAnimator.ContainsParam("Swim") && (state == Constants.EnemyState.kEnemyRunning))
			{
				if (!myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Swim"))
				{
					myAnimator.SetTrigger("Swim");
				}
			}
			
			// A dead flier that lands is frozen in every axis so the corpse stays where it fell.
			if (canFly && state == Constants.EnemyState.kEnemyDead)
			{
				FreezeAllConstraints();
			}
		}
		else if (canFly && other.gameObject.CompareTag("Terrain") && state == Constants.EnemyState.kEnemyDead)
		{
			FreezeAllConstraints(); 
		}
	}

	void OnCollisionExit(Collision other)
	{
		if (other.gameObject.CompareTag("Water"))
		{
			if (onWaterOnly && state != Constants.EnemyState.kEnemeyChangingForcedDirection && state != Constants.EnemyState.kEnemyDead)
			{
				// A living water-only enemy that leaves the water turns to face back the way it
				// came; the forced-direction state blocks a second exit from overwriting the
				// target mid-turn.
				targetForcedDir = myTransform.forward * -1; 
				state = Constants.EnemyState.kEnemeyChangingForcedDirection;
			}
			
			// Cleared after the turn check above, so that check never reads this flag.
			isOnWater = false;
			
			// Models with a Swim parameter return to Run on leaving water. Models without one
			// never left Run.
			if (myAnimator.ContainsParam("Swim") && (state == Constants.EnemyState.kEnemyRunning))
			{
				if (!myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Run"))
				{
					myAnimator.SetTrigger("Run");
				}
			}
		}
	}
	
	/// <summary>
	/// Leaving the generator trigger makes normal enemies safe and makes the player stop looking at
	/// collider-trigger enemies.
	/// </summary>
	void OnTriggerExit(Collider other)
	{
		if (other.gameObject.CompareTag("EnemyGeneratorTrigger"))
		{
			if (!isColliderTriggerEnemy)
			{
				BecomeSafe();
			}
			else
			{
				StopLooking();
			}
		}
		else if (other.CompareTag("AttackCheckCollider"))
		{
			if (playerTransform != null)
			{
				// Equal positions identify the attack collider as the player's own. Without a
				// known player, any attack collider exit ends the attack.
				if (other.transform.parent.position == playerTransform.position)
				{
					EndAttack();
				}
			}
			else
			{
				EndAttack();
			}
		}
	}

	/// <summary>
	/// Runs on every physics step while overlapping. The attack check only runs while attacking or
	/// running, but the nearby-player check runs in every state.
	/// </summary>
	void OnTriggerStay(Collider other)
	{
		if ((state == Constants.EnemyState.kEnemyAttacking) || (state == Constants.EnemyState.kEnemyRunning))
		{
			if (canAttack && other.CompareTag("AttackCheckCollider") && (playerTransform != null) && (other.transform.parent.position == playerTransform.position))
			{
				CheckForAttack();
			}
		}

		CheckForNearbyPlayers(other); 
	}

	/// <summary>
	/// A lerp factor of deltaTime*2 closes about 3.3% of the height gap per frame at 60 fps.
	/// </summary>
	void Update()
	{
		if ((state == Constants.EnemyState.kEnemyRunning) || (state == Constants.EnemyState.kEnemyChangingDirection) || (state == Constants.EnemyState.kEnemyAttacking) || state == Constants.EnemyState.kEnemyRunAway)
		{ 
			if (isControllable)
			{
				if (canFly && model != null)
				{
					model.transform.localPosition = Vector3.Lerp(model.transform.localPosition, new Vector3(model.transform.localPosition.x, targetModelYPos, model.transform.localPosition.z), Time.deltaTime * 2);
				}
				
				// Slope tilting pauses while attacking or when the controller disallows
				// interaction.
				if (state != Constants.EnemyState.kEnemyAttacking && GameController.SharedController().CanInteract)
				{
					RotateOnSlope(); 
				}
			}
		}
		else if (state == Constants.EnemyState.kEnemyDead)
        {
			// Corpses of fliers and of death-position models keep easing toward the death height
			// set in Die.
			if (canFly || canChangeModelPosOnDeath)
			{
				if (model != null)
				{
					model.transform.localPosition = Vector3.Lerp(model.transform.localPosition, new Vector3(model.transform.localPosition.x, targetModelYPos, model.transform.localPosition.z), Time.deltaTime * 2);
				}
			}
		}
	}

	void FixedUpdate()
	{
		DoPhysics();
	}
	
	/// <summary>
	/// The generator trigger carries a SmoothFollow whose target holds the player. Mate-chasing
	/// enemies are never provoked or marked unsafe here.
	/// </summary>
	private void CheckForNearbyPlayers(Collider other)
	{
		if (other.gameObject.CompareTag("EnemyGeneratorTrigger"))
	    {
	    	KTPlayer player = other.gameObject.GetComponent<SmoothFollow>().target.GetComponent<KTPlayer>();
	    	if (player.State != Constants.PlayerState.kPlayerDead)
	    	{
	    		if (extra != Constants.ExtraType.kExtraMate)
	    		{
					// Provocation needs the idle state from CanProvoke and a finished camera turn
					// on the player.
					if (CanProvoke() && player.IsCameraRotationComplete)
					{
						Provoked(player);
						GameController.SharedController().player.CheckForEnablingCallButton();
					}
					
					// The enemy becomes unsafe whenever a living player is near, even if it was
					// not provoked on this step.
					IsSafe = false; 
	    		}
	    	}
	    }
	}
	
	/// <summary>
	/// Does nothing for non-flying enemies or when the model is missing.
	/// </summary>
	public void SetFlyingModelPos(bool halfFlying = false)
	{
		if (canFly && model != null)
		{
			if (halfFlying)
			{
				targetModelYPos = flyingModelYPos / 2;
			}
			else
			{
				targetModelYPos = flyingModelYPos;
			}
		}
	}
	
	/// <summary>
	/// Checks canFly first, then death repositioning, then attack repositioning. If none apply,
	/// targetModelYPos keeps its previous value.
	/// </summary>
	public void SetGroundedModelPos(bool isDeath = false, bool isAttacking = false)
	{
		if (model != null)
		{	
			if (canFly)
			{
				if (isDeath)
				{
					targetModelYPos = deathModelYPos;
				}
				else
				{
					targetModelYPos = normalModelYPos;
				}
			}
			else if (canChangeModelPosOnDeath)
			{
				if (isDeath)
				{
					targetModelYPos = deathModelYPos;
				}
				else
				{
					targetModelYPos = normalModelYPos;
				}
			}
			else if (canChangeModelPosOnAttack)
			{
				if (isAttacking)
				{
					targetModelYPos = attackModelYPos;
				}
				else
				{
					targetModelYPos = normalModelYPos;
				}
			}
		}
	}

	/// <summary>
	/// Only forwards to onAttack. With no subscriber nothing happens.
	/// </summary>
	private void CheckForAttack()
	{
		if (onAttack != null)
		{
			onAttack();
		}
	}
	
	/// <summary>
	/// Only forwards to onEndAttack. With no subscriber nothing happens.
	/// </summary>
	private void EndAttack()
	{
		if (onEndAttack != null)
		{
			onEndAttack();
		}
	}
	
	/// <summary>
	/// The parent's notification and the boss sound play on every call. The achievement text shows
	/// only once.
	/// </summary>
	public void ShowBossNotification()
	{
		if (transform.parent && transform.parent.GetComponent<EnemyAttackNotification>())
		{
	    	transform.parent.GetComponent<EnemyAttackNotification>().ShowNotification();
		}
		
		if (GetComponent<EnemyBoss>())
		{
			GetComponent<EnemyBoss>().PlayBossSound();
			if (!hasShownBossNotification)
			{
				GameController.SharedController().ShowAchNotification("The Boss is After You!", 16);
				hasShownBossNotification = true;
			}
		}
		else if (GetComponent<EnemyClanBoss>())
		{
			GetComponent<EnemyClanBoss>().PlayBossSound();
		}
	}
	
	/// <summary>
	/// Does nothing when chasing a mate or when no player is known.
	/// </summary>
	public void StopLooking()
	{
		if (playerMate == null && playerTransform != null)
		{
			playerTransform.GetComponent<KTPlayer>().StopLookAt(gameObject.GetComponent<Enemy>());
		}
	}
	
	public void CheckForPlayerRotation()
	{
		if ((playerMate == null) && (playerTransform != null))
		{
			KTPlayer player = playerTransform.GetComponent<KTPlayer>();
			player.MakeLookAt(gameObject.GetComponent<Enemy>());

		}
	}
	
	/// <summary>
	/// Die and RunAway cancel this by name, which shows it is meant to run through Invoke. It has
	/// three branches: the player target, the mate target, and no target at all, which just becomes
	/// safe.
	/// </summary>
	public void DecreasePlayerHealth()
	{
		if ((playerMate == null) && (playerTransform != null) && (state != Constants.EnemyState.kEnemyDead))
		{
			KTPlayer player = playerTransform.GetComponent<KTPlayer>();
			// While attacking a damageable player it deals half of damageValue. A player who
			// cannot take damage makes the enemy safe, and otherwise a forced provoke restarts the
			// chase unless Stop was called.
			if ((state == Constants.EnemyState.kEnemyAttacking) && (player.CanTakeDamage()))
			{
				if (player.GetComponent<NetworkCharacter>())
				{
					// Players with a NetworkCharacter take damage through the networked attack
					// call, tagged with this enemy's view id and sent by the enemy's owner alone;
					// the attack lands at half of damageValue, so 65 deals 32 after integer division.
					if (GetComponent<NetworkEnemy>().photonView.isMine)
					{
						player.GetComponent<NetworkCharacter>().AttackPlayer(player.GetComponent<NetworkCharacter>().photonView, damageValue / 2, GetComponent<NetworkEnemy>().photonView.viewID);
					}
				}
				else
				{
					player.ApplyDamage(damageValue / 2, false, true);
				}
				
				// Turns the player toward this enemy after each hit.
				CheckForPlayerRotation();
			}
			else if (!(player.CanTakeDamage()))
			{
				BecomeSafe();
			}
			else if (!shouldStop)
			{
				Provoked(playerTransform.GetComponent<KTPlayer>(), true);
			}
		}
		else if ((playerMate != null) && (state != Constants.EnemyState.kEnemyDead))
		{
			if ((state == Constants.EnemyState.kEnemyAttacking) && (playerMate.CanBeAttacked()))
			{
				// The mate's damage call takes no amount, so damageValue does not affect mates.
				playerMate.ApplyDamage();
				CheckForPlayerRotation();
			}
			else if (!(playerMate.CanBeAttacked()))
			{
				BecomeSafe();
			}
			else if ((!shouldStop) && (playerTransform != null))
			{
				Provoked(playerTransform.GetComponent<KTPlayer>(), true);
			}
		}
		else if ((state != Constants.EnemyState.kEnemyDead) && (playerMate == null) && (playerTransform == null))
		{
			BecomeSafe();
		}
	}
	
	/// <summary>
	/// Casts from the collider centre, shifted by a quarter of its height, to lineCastEnd. Small
	/// enemies shift up (scaled by smallColliderMultiplier) and others shift down. For a collider 2
	/// tall, extents.y is 1 and the shift is 0.5.
	/// </summary>
	private void CheckInFront()
	{
		RaycastHit hit;
		float yValue = 0f;
		
		if (isSmall)
		{
			yValue = GetComponent<Collider>().bounds.extents.y / 2 * smallColliderMultiplier; 
		}
		else
		{
			yValue = -(GetComponent<Collider>().bounds.extents.y / 2); 
		}

		bool isPathBlocked = false;
		isPathBlocked = Physics.Linecast(
				new Vector3(GetComponent<Collider>().bounds.center.x, GetComponent<Collider>().bounds.center.y + yValue, GetComponent<Collider>().bounds.center.z), 
				lineCastEnd.position, 
				out hit);
		
		if (isPathBlocked)
		{
			// Only hits on the player, on another Enemy or on terrain count as blocking. A hit on
			// this enemy's own object is ignored.
			if (hit.transform.CompareTag("Player") || hit.transform.GetComponent<Enemy>() || hit.transform.CompareTag("Terrain"))
			{	
				if (hit.transform.gameObject != gameObject)
				{
					if (state != Constants.EnemyState.kEnemyChangingDirection)
					{
						state = Constants.EnemyState.kEnemyChangingDirection;
					}
					
					// Yaws at 1000 degrees per second while blocked. A clear cast then returns the
					// state to running.
					myTransform.Rotate(Vector3.up * Time.deltaTime * 1000);
				}
			}
		}
		else if (state == Constants.EnemyState.kEnemyChangingDirection)
		{
			state = Constants.EnemyState.kEnemyRunning;
		}
	}
	
	/// <summary>
	/// Init repeats this offline every 2 seconds for attackers and every 5 seconds for others. A
	/// non-trigger enemy farther than 300 units from the player dies silently.
	/// </summary>
	private void CheckForRemoval()
	{
		float distance = 0;
		if ((playerMate == null) && (playerTransform != null))
		{
			distance = Vector3.Distance(myTransform.position, playerTransform.position);
			if (!isColliderTriggerEnemy)
			{
				if (distance > 300)
				{
					Die(false);
				}
			}
		}
	}
	
	/// <summary>
	/// Works in this enemy's local space, where negative x is its left. With no target the point
	/// stays at zero and the result is false.
	/// </summary>
	private bool isPlayerOnLeft()
	{
		Vector3 targetPos = Vector3.zero;
        if (playerMate == null && playerTransform != null)
        {
            targetPos = myTransform.InverseTransformPoint(playerTransform.position);
        }
        else if (playerMate != null)
        {
        	targetPos = myTransform.InverseTransformPoint(playerMate.transform.position);
        }
        
        if (targetPos.x < 0)
        {
        	return true;
        }
        
        return false;
	}
	
	/// <summary>
	/// Attackers keep their own facing, while other enemies take the given transform's forward.
	/// </summary>
	public void CalculateInitialDirection(Transform targetTransform)
	{
		if (canAttack)
		{
			targetDir = myTransform.forward;
		}
		else
		{
			targetDir = targetTransform.forward;
		}
	}

	/// <summary>
	/// Only changes targetDir when the normalized offset from the target has a vertical part beyond
	/// ±0.02. The enemy then veers 0.4 sideways away from the target's side, for example to +x when
	/// the target is on its left. With no target, the offset is zero and targetDir is left as it
	/// was.
	/// </summary>
	private void CalculateMoveDirection()
	{
		Vector3 targetOffset = Vector3.zero;
        if (playerMate == null && playerTransform != null)
        {
            targetOffset = myTransform.position - playerTransform.position;
        }
        else if (playerMate != null)
        {
        	targetOffset = myTransform.position - playerMate.transform.position;
        }
        
        targetOffset.Normalize();
        Vector3 localForward = myTransform.InverseTransformDirection(myTransform.forward);
        
        if (targetOffset.y > 0.02f || targetOffset.y < -0.02f)
        {
        	if (isPlayerOnLeft())
        	{
        		// Local forward of one's own forward is about (0,0,1), so this gives forward plus
        		// a 0.4 sideways part and is not normalized.
        		targetDir = myTransform.TransformDirection(new Vector3(0.4f, localForward.y, localForward.z));
        	}
        	else
        	{
        		targetDir = myTransform.TransformDirection(new Vector3(-0.4f, localForward.y, localForward.z));
        	}
        }
	}

	/// <summary>
	/// The idle state passes the outer check but no inner branch acts on it. Forced turning runs
	/// regardless of isControllable.
	/// </summary>
	private void DoPhysics()
	{
		if (state == Constants.EnemyState.kEnemyRunning || state == Constants.EnemyState.kEnemyIdle || state == Constants.EnemyState.kEnemyRunAway)
		{ 
			if (isControllable)
			{
				if (state == Constants.EnemyState.kEnemyRunning)
				{
					if (canAttack)
					{
						if (playerMate == null && playerTransform != null)
						{
							targetDir = Vector3.Normalize(playerTransform.position - myTransform.position);
						}
						else if (playerMate != null)
						{
							targetDir = Vector3.Normalize(playerMate.transform.position - myTransform.position);
						}

						// Flattened so an attacker turns toward the target without pitching.
						targetDir.y = 0;
					}
					else
					{
						CalculateMoveDirection();
					}

					if (!shouldStop)
					{
						myTransform.forward = Vector3.Slerp(myTransform.forward, targetDir, Time.fixedDeltaTime * 2);
						
						// Inside FixedUpdate, Time.deltaTime returns the fixed step. Speed 300 at
						// a 0.02 step gives 6 units per second. The vertical velocity is kept so
						// gravity still acts.
						Vector3 moveForward = myTransform.forward * speed * Time.deltaTime;
						Vector3 currentVelocity = myRigidbody.velocity;
						moveForward.y = currentVelocity.y;

						myRigidbody.velocity = moveForward;
					}
					else
					{
						// Brakes horizontally by 20% of the remaining speed per 0.02 step.
						// Vertical speed is kept.
						myRigidbody.velocity = Vector3.Lerp(myRigidbody.velocity, new Vector3(0, myRigidbody.velocity.y, 0), Time.fixedDeltaTime * 10);

						if (canAttack)
						{
							if (!myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Attack"))
							{
								myAnimator.SetTrigger("Attack");
							}
						}
						else
						{
							if (!myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
							{
								myAnimator.SetTrigger("Idle");
							}
						}
					}
				}
				else if (state == Constants.EnemyState.kEnemyRunAway)
				{ 
					// Uses the away-from-player direction that RunAway stored, and ignores
					// shouldStop.
					myTransform.forward = Vector3.Slerp(myTransform.forward, targetDir, Time.fixedDeltaTime * 2);
						
					Vector3 moveForward = myTransform.forward * speed * Time.deltaTime;
					moveForward.y = myRigidbody.velocity.y;
						
					myRigidbody.velocity = moveForward; 
				}
			}
		}
		else if (state == Constants.EnemyState.kEnemeyChangingForcedDirection)
		{
			// Turns five times faster than normal steering, and returns to running once the facing
			// is within 0.1 of the target vector.
			myTransform.forward = Vector3.Slerp(myTransform.forward, targetForcedDir, Time.fixedDeltaTime * 10);
			
			float difference = Vector3.Distance(myTransform.forward, targetForcedDir);
			if (difference < 0.1f)
			{
				state = Constants.EnemyState.kEnemyRunning;
			}
		}
	}

	private void RotateOnSlope()
	{
		AdjustRotation();
	}

	/// <summary>
	/// Probes straight down from the collider centre for extents.y times 5, or times 10 for small
	/// enemies, so extents of 1 give 5 units. With no hit, the rotation is left alone.
	/// </summary>
	private void AdjustRotation()
	{
		RaycastHit hit;
		Bounds enemyBounds = GetComponent<Collider>().bounds;
		Ray ray = new Ray(enemyBounds.center, -Vector3.up);
		float probeLengthMultiplier = 5;

		if (isSmall)
		{
			probeLengthMultiplier = 10;
		}
		
		if (Physics.Raycast(ray, out hit, GetComponent<Collider>().bounds.extents.y * probeLengthMultiplier))
		{
			if (hit.transform.tag.Equals("Terrain") || hit.transform.tag.Equals("Water"))
			{
				Quaternion slopeRotation = Quaternion.FromToRotation(transform.up, hit.normal) * myTransform.rotation;
				slopeRotation.eulerAngles = new Vector3(slopeRotation.eulerAngles.x, slopeRotation.eulerAngles.y, slopeRotation.eulerAngles.z);

				// Terrain and water tilt the body toward the surface normal over several frames.
				// Any other surface resets pitch and roll and keeps the yaw.
				myTransform.rotation = Quaternion.Lerp(myTransform.rotation, slopeRotation, Time.deltaTime * 10);
			}
			else
			{
				myTransform.localEulerAngles = new Vector3(0, myTransform.localEulerAngles.y, 0);
			}
		}
	}
	
	/// <summary>
	/// Sets all six freeze flags, the same as FreezeAll.
	/// </summary>
	private void FreezeAllConstraints()
	{
		RigidbodyConstraints constraints = RigidbodyConstraints.None;
		constraints |= RigidbodyConstraints.FreezeRotationX;
		constraints |= RigidbodyConstraints.FreezeRotationZ;
		constraints |= RigidbodyConstraints.FreezeRotationY;
		constraints |= RigidbodyConstraints.FreezePositionY;
		constraints |= RigidbodyConstraints.FreezePositionZ;
		constraints |= RigidbodyConstraints.FreezePositionX;

		myRigidbody.constraints = constraints;
	}

	private void CheckForSubMiniQuestCompletion()
	{
	}
	
	/// <summary>
	/// With shouldPlaySound false, as used by boundary, distance and placement removals, only the
	/// state, physics, layer, animation, volume, look and minimap steps run.
	/// </summary>
	public void Die(bool shouldPlaySound)
	{
		energyBar.gameObject.SetActive(false);
		state = Constants.EnemyState.kEnemyDead;

		if (myRigidbody)
		{
			// Horizontal velocity is zeroed and the vertical part is kept, so a falling body keeps
			// falling.
			myRigidbody.velocity = new Vector3(0, myRigidbody.velocity.y, 0);
		}
		
		if (myRigidbody)
		{
			// A drowning enemy keeps Y free so it can move vertically in the water. Every other
			// corpse is frozen entirely.
			if (canDrown && isOnWater)
			{
				RigidbodyConstraints constraints = RigidbodyConstraints.None;
				constraints |= RigidbodyConstraints.FreezeRotationX;
				constraints |= RigidbodyConstraints.FreezeRotationZ;
				constraints |= RigidbodyConstraints.FreezeRotationY;
				constraints |= RigidbodyConstraints.FreezePositionX;
				constraints |= RigidbodyConstraints.FreezePositionZ;

				myRigidbody.constraints = constraints;
			}
			else
			{
				myRigidbody.constraints = RigidbodyConstraints.FreezeAll;
			}
		}
		
		// The dead layer and the Untagged tag take the corpse out of tag-based lookups. Only the
		// sound branch retags it EatEnemy.
		gameObject.layer = LayerMask.NameToLayer(deadEnemyLayerName); 
		gameObject.tag = "Untagged";
		// Stops the repeating damage so a corpse cannot keep hurting the player.
		CancelInvoke("DecreasePlayerHealth"); 
		
		if (shouldPlaySound)
		{
			if (deathSource && !isDeadAtStart)
			{
				deathSource.Play();
			}
			
			if (GetComponent<InvadingEnemy>())
			{
				GetComponent<InvadingEnemy>().Died();
			}

			// The Food component and the EatEnemy tag make the corpse edible. The trigger collider
			// lets the player pass into it.
			gameObject.AddComponent<Food>(); 
			CheckForBossKill();
			CheckForEnemyClanBossKill();
			if (!isDeadAtStart)
			{
				GameController.SharedController().RefillEnergy();
			}

			if (playerMate != null)
			{
				GameController.SharedController().StopSaveTimer();
				GameController.SharedController().ShowMessage("Mate Saved!", 3);
			}
			
			GetComponent<BoxCollider>().isTrigger = true;
			gameObject.tag = "EatEnemy";
			CheckForKillQuestCompletion();

			// Water-only enemies with an eat transform get an upward impulse of 100.
			if (onWaterOnly && GetComponent<EnemyEatTransform>() && myRigidbody)
			{
				myRigidbody.AddForce(Vector3.up * 100, ForceMode.Impulse);
			}

			CheckForSubMiniQuestCompletion();
			if (onDeath != null)
			{
				onDeath(this);
			}
		}
		
		// Animated death runs when the animator has a Dead parameter. Otherwise the die effect is
		// used.
		if (myAnimator.ContainsParam("Dead"))
		{
			if (enableRagdoll && ragdollSwitcher != null)
			{
				if (model.GetComponent<PlayerModel>())
				{
					model.GetComponent<PlayerModel>().onDeathComplete += EnableRagdoll;
				}
				else
				{
					// The length is measured from the state playing before the Dead trigger is
					// set, then scaled by ragdollEnableDelayMultiplier.
					float deadAnimLength = myAnimator.GetCurrentAnimatorStateInfo(0).length;
					Invoke("EnableRagdoll", deadAnimLength * ragdollEnableDelayMultiplier);
				}
			}
			
			myAnimator.SetTrigger("Dead");
			
			SetGroundedModelPos(true);
		}
		else if (dieEffect)
		{
			GetComponent<Collider>().isTrigger = true;
			// The effect is switched off first so that activating it restarts it. The first child
			// renderer hides after 0.25 s.
			if (dieEffect.activeSelf)
			{
				dieEffect.SetActive(false);
			}
			
			dieEffect.SetActive(true);
			
			StartCoroutine(TurnOffRenderer());
		}
		
		// Cancels a volume subscription still pending from Init as well as an active one.
		CancelInvoke("RegisterForVolumeEvents");
		UnRegisterForVolumeEvents();
		if (canDrown && isOnWater)
		{ 
			GetComponent<BoxCollider>().isTrigger = true;
		}
		
		StopLooking();
		HideMiniMapItem();
		
		// Offline only, the player re-scans its surroundings now that this enemy is dead.
		if (GameController.SharedController().player && Controller.gameModeType == GameModeType.kOffline)
		{
			GameController.SharedController().player.CheckForNearbyEnemies();
		}
	}

	/// <summary>
	/// Removes the minimap graphic and then the component. Destroy takes effect at the end of the
	/// frame.
	/// </summary>
	public void HideMiniMapItem()
	{
		if (mapItem != null)
		{
			mapItem.DestroyItem(true);
			Destroy(mapItem);
		}
	}
	
	/// <summary>
	/// Adds a fresh component with fixed size 10, hidden off-screen and not interactable.
	/// </summary>
	private void CreateMiniMapItem()
	{
		mapItem = gameObject.AddComponent<bl_MiniMapItem>();
		mapItem.GraphicPrefab = graphicPrefab;
		mapItem.Icon = icon;
		mapItem.Size = 10;
		mapItem.OffScreen = false;
		mapItem.isInteractable = false;
		mapItem.BorderOffScreen = .01f;
		mapItem.OffScreenSize = 10;
		mapItem.m_Effect = ItemEffect.None;
	}
	
	private void CheckForBossKill()
	{
		if (GetComponent<EnemyBoss>())
        {
        	GetComponent<EnemyBoss>().Killed();
        }
	}
	
	private void CheckForEnemyClanBossKill()
	{
		if (GetComponent<EnemyClanBoss>())
        {
        	GetComponent<EnemyClanBoss>().Killed();
        }
	}
	
	/// <summary>
	/// Unsubscribes first so the PlayerModel event fires this only once. It then removes the main
	/// Rigidbody and makes the box collider a trigger before switching to the ragdoll.
	/// </summary>
	private void EnableRagdoll()
	{
		if (ragdollSwitcher != null && enableRagdoll)
		{
			if (model.GetComponent<PlayerModel>())
			{
				model.GetComponent<PlayerModel>().onDeathComplete -= EnableRagdoll;
			}

			Destroy(GetComponent<Rigidbody>());
			GetComponent<BoxCollider>().isTrigger = true;
			
			ragdollSwitcher.EnableRagdoll(true);
		}
	}
	
	/// <summary>
	/// Controller.KillEnemyClan reports whether every clan is now defeated, and the message and
	/// sound are chosen from that result.
	/// </summary>
	private void KillEnemyClan(int clanNumber)
	{
		bool killedAllClans = Controller.KillEnemyClan(clanNumber);

		if (killedAllClans)
		{
			GameController.SharedController().ShowTipText("All Clans have been Defeated!!", 3);
			GameController.SharedController().soundManager.PlayAllClanBossesDefeatSound();
		}
		else
		{
			GameController.SharedController().ShowTipText("Clan Boss Defeated!", 3);
			GameController.SharedController().soundManager.PlayClanBossDefeatSound();
		}
	}
	
	/// <summary>
	/// Hides only the first child renderer. Reset turns it back on for the next spawn.
	/// </summary>
	IEnumerator TurnOffRenderer()
	{
		yield return new WaitForSeconds(0.25f);
		if (gameObject.GetComponentInChildren<Renderer>())
		{
			gameObject.GetComponentInChildren<Renderer>().enabled = false;
		}
	}
	
	/// <summary>
	/// Adds rewardValue to the currency and reports it along with the enemy's type and extra.
	/// </summary>
	public void UpdateStats()
	{
		Controller.UpdateCurrency(rewardValue);
		GameController.SharedController().UpdateData(rewardValue, type, extra);
	}
	
	/// <summary>
	/// Only acts in the idle or free state. It also re-targets the model to its grounded height.
	/// </summary>
	public void PlayIdleAnimation()
	{
		if ((state == Constants.EnemyState.kEnemyIdle) || (state == Constants.EnemyState.kEnemyFree))
		{ 
			myAnimator.SetTrigger("Idle");
			SetGroundedModelPos();
		}
	}
	
	void RepeatIdleAnimation()
	{
		PlayIdleAnimation();
	}

	/// <summary>
	/// Hides the blood effect one second after it starts.
	/// </summary>
	IEnumerator StopBlood()
	{
		yield return new WaitForSeconds(1);
		bloodEffect.SetActive(false);
	}
	
	/// <summary>
	/// Only applies with PhysicalIdleMovement. A flier's model jumps straight to flying height
	/// instead of easing there.
	/// </summary>
	private void SetupIdleMovement()
	{
		if (gameObject.GetComponent<PhysicalIdleMovement>())
		{ 
			myAnimator.SetTrigger("Run");
			if (canFly)
			{
				model.transform.localPosition = new Vector3(model.transform.localPosition.x, flyingModelYPos, model.transform.localPosition.z);
			}
			
			gameObject.GetComponent<PhysicalIdleMovement>().InitMovement(speed);
		}
	}
	
	/// <summary>
	/// Snaps a flier's model to normal height, plays idle, and passes canResume on to the movement
	/// component.
	/// </summary>
	public void StopIdleMovement(bool canResume)
	{
		if (gameObject.GetComponent<PhysicalIdleMovement>())
		{ 
			if (canFly)
			{
				model.transform.localPosition = new Vector3(model.transform.localPosition.x, normalModelYPos, model.transform.localPosition.z);
			}
			
			PlayIdleAnimation();
			gameObject.GetComponent<PhysicalIdleMovement>().StopMovement(canResume);
		}
	}
	
	/// <summary>
	/// The reverse of StopIdleMovement: flying height, Run trigger, and the movement resumes.
	/// </summary>
	void ContinueIdleMovement()
	{
		if (gameObject.GetComponent<PhysicalIdleMovement>())
		{ 
			if (canFly)
			{
				model.transform.localPosition = new Vector3(model.transform.localPosition.x, flyingModelYPos, model.transform.localPosition.z);
			}
			
			myAnimator.SetTrigger("Run");
			gameObject.GetComponent<PhysicalIdleMovement>().ResumeMovement();
		}
	}

	public void StopSpecialEffects()
	{
		if (gameObject.GetComponent<SpecialEffectEnemy>())
		{ 
			gameObject.GetComponent<SpecialEffectEnemy>().Stop();
		}
	}
	
	/// <summary>
	/// Adds a new AudioSource on every call, with linear rolloff and the given volume. The caller
	/// decides when to play it.
	/// </summary>
	private AudioSource GetAudioSource(AudioClip clip, float volume, bool loop = false)
	{
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.clip = clip;
		source.playOnAwake = false; 
		source.loop = loop;
		source.rolloffMode = AudioRolloffMode.Linear;
		source.volume = volume;
		
		return source;
	}

	/// <summary>
	/// Forwards unless dead. isForced is true when DecreasePlayerHealth re-provokes during a chase.
	/// </summary>
	public void Provoked(KTPlayer player, bool isForced = false)
	{
		if (onProvoked != null && state != Constants.EnemyState.kEnemyDead)
		{
			onProvoked(player, isForced);
		}
	}

	/// <summary>
	/// Restores a reusable enemy to a free, grounded state. CancelInvoke clears the removal check,
	/// the pending volume registration and the ragdoll timer from the previous life.
	/// </summary>
	public void Reset()
	{
		if (model == null) model = gameObject;
		if (myAnimator == null) myAnimator = model.GetComponent<Animator>();

		CancelInvoke();

		// Offline, it links to the local player only if no player is linked yet.
		if (GameController.SharedController().player != null && Controller.gameModeType == GameModeType.kOffline && playerTransform == null)
		{
			playerTransform = GameController.SharedController().player.transform;
		}

		gameObject.layer = LayerMask.NameToLayer(originalEnemyLayerName);
		isBeginAttackSoundPlayed = false;
		playerMate = null;
		// The state is free before PlayIdleAnimation, which only plays in the idle or free state.
		state = Constants.EnemyState.kEnemyFree;
		PlayIdleAnimation();
		health = maxHealth;
		shouldStop = false;
		
		GetComponent<Collider>().isTrigger = false;
	
		myTransform = transform;
		// The Rigidbody is cached here, before the constraint lines below and before Init use it.
		myRigidbody = GetComponent<Rigidbody>();
		
		SetupAudioSources();
		SetupRenderers();
		
		// Only rotations are frozen, so Die's and Stop's FreezeAll is undone for the new spawn.
		myRigidbody.constraints = RigidbodyConstraints.FreezeRotationX;
		myRigidbody.constraints |= RigidbodyConstraints.FreezeRotationZ;
		myRigidbody.constraints |= RigidbodyConstraints.FreezeRotationY;
		
		float yValue = 0f;
		if (isSmall)
		{
			yValue = GetComponent<Collider>().bounds.extents.y / 2 * smallColliderMultiplier; 
		}
		else
		{
			yValue = -(GetComponent<Collider>().bounds.extents.y / 2); 
		}
		
		if (gameObject.GetComponentInChildren<Renderer>() && !gameObject.GetComponentInChildren<Renderer>().enabled)
		{
			gameObject.GetComponentInChildren<Renderer>().enabled = true;
		}
		
		// Matches the CheckInFront start height. With centre y 1 and extents 1, a normal enemy's
		// end point goes to y 0.5.
		lineCastEnd.position = new Vector3(lineCastEnd.position.x, GetComponent<Collider>().bounds.center.y + yValue, lineCastEnd.position.z);
		
		// A non-trigger enemy that was eaten is deactivated instead of being reused.
		if (isColliderTriggerEnemy == false && isEaten)
		{
			gameObject.SetActive(false); 
		}
    }

    /// <summary>
    /// Each source is made once, for a clip that exists, at the current SFX volume.
    /// </summary>
    private void SetupAudioSources()
    {
        if ((attackClip != null) && (attackSource == null))
        {
            attackSource = GetAudioSource(attackClip, Controller.GetSFXValue());
        }

        if ((deathClip != null) && (deathSource == null))
        {
            deathSource = GetAudioSource(deathClip, Controller.GetSFXValue());
        }
    }

    /// <summary>
    /// Offline only. It attaches an EnemyRenderer tracker that points back to this enemy, and
    /// IsVisible depends on the renderer stored here.
    /// </summary>
    private void SetupRenderers()
    {
        if (enemyRenderer == null && Controller.gameModeType == GameModeType.kOffline)
        {
            Renderer childRenderer = GetComponentInChildren<Renderer>();
            if (childRenderer)
            {
                EnemyRenderer visibilityTracker = childRenderer.gameObject.AddComponent<EnemyRenderer>();
                visibilityTracker.parentEnemy = this;
                enemyRenderer = childRenderer;
            }
        }
    }
	
	/// <summary>
	/// Expects Reset to have run, because it uses the cached transform and Rigidbody and shows
	/// health on the bar. A non-null mate makes the mate the target instead of the player.
	/// </summary>
	public void Init(FamilyMember mate = null)
	{
		SetGameModeTypeScripts();
		gameObject.tag = "Untagged";
		GetComponent<BoxCollider>().isTrigger = false; 
		CreateMiniMapItem();

		if (model == null) model = gameObject;
		if (myAnimator == null) myAnimator = model.GetComponent<Animator>();

		if (Constants.canAttack == false)
		{
			// When attacks are disabled globally, the enemy deals no damage.
			damageValue = 0;
		}
		else
		{
		    // Init runs on every spawn, so the 35% cut is taken from the damage first set: 100
		    // becomes 100 - (int)35 = 65 on each Init.
		    if (baseDamageValue < 0) baseDamageValue = damageValue;
		    var damageCut = baseDamageValue * 0.35f;
		    damageValue = baseDamageValue - (int)damageCut;
		}
		
		if (ragdollSwitcher != null)
		{
			ragdollSwitcher.EnableRagdoll(false);
		}
		
		SetupAudioSources();
		SetupRenderers();

		playerMate = mate;
		isBeginAttackSoundPlayed = false;
		isSafe = true;
		
		// The idle state is set before placement, so a failed placement's Die can still replace it
		// with dead.
		state = Constants.EnemyState.kEnemyIdle;
		energyBar.gameObject.SetActive(true);
		energyBar.SetValueMax(maxHealth);
		energyBar.SetValueCurrent(health);
		((FilledRendererUGUI)energyBar.gameObject.GetComponent("FilledRendererUGUI")).spriteBarColor = Color.green;

		gameObject.layer = LayerMask.NameToLayer(originalEnemyLayerName);

		// Clears drag, since the Rigidbody may carry a value from its previous life.
		myRigidbody.drag = 0f;

		if (attackSource)
		{
			attackSource.volume = Controller.GetSFXValue();
		}

		if (deathSource)
		{
			deathSource.volume = Controller.GetSFXValue();
		}

		if (canDrown)
		{
			GetComponent<BoxCollider>().isTrigger = false;
		}
		
		// Only a successful placement or being a collider-trigger enemy starts idle movement.
		// Ambush enemies skip placement.
		bool canInit = false;
		if (!isAmbushEnemy)
		{
			myTransform.eulerAngles = Vector3.zero;
			RaycastHit hit;
			// Casts down from 30 units above against the generator's placement layer. Terrain is
			// accepted, and so is water carrying the standard Water component.
			if (Physics.Raycast(myTransform.position + new Vector3(0, 30, 0), Vector3.down, out hit, Mathf.Infinity, GameController.SharedController().enemyGenerator.enemyPlacementLayer.value))
			{
				if ((hit.transform.tag.Equals("Terrain") || (hit.transform.tag.Equals("Water") && hit.transform.GetComponent<UnityStandardAssets.Water.Water>())))
				{
					if (onWaterOnly && hit.transform.tag.Equals("Terrain"))
					{
						// A water-only enemy over terrain, or any miss, dies silently and is
						// removed as eaten.
						Die(false);
						Remove(true);
					}
					else
					{
						myTransform.position = hit.point;
						Quaternion slopeRotation = Quaternion.FromToRotation(transform.up, hit.normal) * myTransform.rotation;
						slopeRotation.eulerAngles = new Vector3(slopeRotation.eulerAngles.x, slopeRotation.eulerAngles.y, slopeRotation.eulerAngles.z);
						// Applies only a part of the slope tilt here, about 0.16 at 60 fps.
						myTransform.rotation = Quaternion.Lerp(myTransform.rotation, slopeRotation, Time.deltaTime * 10);
						canInit = true;
					}
				} else {
					Die(false);
					Remove(true); 
				}
			} else {
				Die(false);
				Remove(true);
			}
		}
		
		if (isColliderTriggerEnemy)
		{
			canInit = true;
		}

		SetGroundedModelPos();

		int checkInterval = 5;

		if (canAttack)
		{
			checkInterval = 2;
		}

		// Lets an attached boss component check whether it was already killed.
		CheckForBossDisabling();

		if (Controller.gameModeType == GameModeType.kOffline)
		{
			InvokeRepeating("CheckForRemoval", checkInterval, checkInterval);
		}

		// Volume events are subscribed after a 0.2 second delay; Die and OnDestroy unsubscribe
		// again, and Die cancels a subscription still pending.
		Invoke("RegisterForVolumeEvents", 0.2f);
		// While idle or free this makes the body kinematic, hides the bar and freezes it. A
		// non-trigger enemy's box collider is also disabled. Idle movement is untouched because
		// isExternal is false.
		EnableComponents(false);
		if (canInit)
		{
			SetupIdleMovement();
		}
	}

	/// <summary>
	/// Always ensures an EnemyActions component. Offline, it adds the offline controller once and
	/// removes any NetworkEnemy.
	/// </summary>
	private void SetGameModeTypeScripts()
	{
		if (!GetComponent<EnemyActions>())
        {
        	gameObject.AddComponent<EnemyActions>();
        }
        
		if (Controller.gameModeType == GameModeType.kOffline && (!GetComponent<EnemyOfflineController>()))
        {
        	gameObject.AddComponent<EnemyOfflineController>();
        	if (GetComponent<NetworkEnemy>()) Destroy(GetComponent<NetworkEnemy>());
        }
	}

	private void CheckForKillQuestCompletion()
	{
	}
	
	private void CheckForBossDisabling()
	{
		if (GetComponent<EnemyBoss>())
		{
			GetComponent<EnemyBoss>().CheckIfKilled();
		}
		else if (GetComponent<EnemyClanBoss>())
		{
			GetComponent<EnemyClanBoss>().CheckIfKilled();
		}
	}
	
	private void RegisterForVolumeEvents()
	{
		GameController.SharedController().soundManager.AdjustVolume += HandleAdjustVolume;
	}
	
	private void UnRegisterForVolumeEvents()
	{
		GameController.SharedController().soundManager.AdjustVolume -= HandleAdjustVolume;
	}
	
	/// <summary>
	/// Sets both cached sources to the new volume. Sources made by CheckAndPlayAttackSound are not
	/// covered.
	/// </summary>
	void HandleAdjustVolume(float volume)
	{
		if (deathSource)
		{
			deathSource.volume = volume;
		}
		
		if (attackSource)
		{
			attackSource.volume = volume;
		}
	}
	
	/// <summary>
	/// Only forwards to onBecomeSafe.
	/// </summary>
	public void BecomeSafe()
	{
		if (onBecomeSafe != null)
		{
			onBecomeSafe();
		}
	}
	

	public void CheckForEatQuestCompletion()
	{
	}

	/// <summary>
	/// Forwards the damage and the attacking player's id to onApplyDamage. Health is not changed
	/// here.
	/// </summary>
	public void ApplyDamage(int playerDamage, int playerId)
	{
		if (onApplyDamage != null)
		{
			onApplyDamage(playerDamage, playerId);
		}
	}
	
	/// <summary>
	/// Raises onRemove first and then returns true only if the enemy is dead.
	/// </summary>
	public bool Remove(bool isEaten = false)
	{
		if (onRemove != null)
		{
			onRemove(isEaten);
		}

		if (state == Constants.EnemyState.kEnemyDead)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Only idle enemies can be provoked. Collider-trigger enemies also need
	/// canColliderTriggerEnemyBeAttacked.
	/// </summary>
	public bool CanProvoke()
	{
		if (state == Constants.EnemyState.kEnemyIdle)
		{
			if (isColliderTriggerEnemy == false || (isColliderTriggerEnemy && canColliderTriggerEnemyBeAttacked))
			{
				return true;
			}
		}

        return false;
	}

	public bool IsIdle()
	{
		if (state == Constants.EnemyState.kEnemyIdle)
        {
			return true;
        }

		return false;
	}

	public bool IsFree()
	{
    	if (state == Constants.EnemyState.kEnemyFree)
    	{
        	return true;
    	}

		return false;
	}
	
	/// <summary>
	/// Running away does not count as provoked.
	/// </summary>
	public bool IsProvoked()
	{
    	if ((state == Constants.EnemyState.kEnemyRunning) || (state == Constants.EnemyState.kEnemyAttacking) || (state == Constants.EnemyState.kEnemyChangingDirection))
    	{
        	return true;
    	}
    	
    	return false;
	}
	
	public bool IsVisible
	{
		get
		{
			return enemyRenderer.isVisible;
		}
	}

	public Constants.EnemyType Type
	{
		get { return type; }
	}

	/// <summary>
	/// The setter writes the state directly, without the physics, animation or hook steps of Die or
	/// RunAway.
	/// </summary>
	public Constants.EnemyState State
	{
		get { return state; }
		set { state = value; }
	}

	/// <summary>
	/// Idempotent. It freezes every axis, and RunAway or Reset lift the freeze again.
	/// </summary>
	public void Stop()
	{
		if (shouldStop == false)
		{
			shouldStop = true;
			myRigidbody.constraints = RigidbodyConstraints.FreezeAll; 
		}
	}

	/// <summary>
	/// Ignored when the enemy is dead, already fleeing, or eaten. It cancels the repeating damage
	/// and frees only a FreezeAll lock, leaving rotation frozen.
	/// </summary>
	public void RunAway()
	{
		if ((state != Constants.EnemyState.kEnemyDead) && (state != Constants.EnemyState.kEnemyRunAway) && (state != Constants.EnemyState.kEnemyEaten))
		{
			state = Constants.EnemyState.kEnemyRunAway;
			CancelInvoke("DecreasePlayerHealth");
			
			if (myRigidbody.constraints == RigidbodyConstraints.FreezeAll)
			{
				myRigidbody.constraints = RigidbodyConstraints.FreezeRotationX;
				myRigidbody.constraints |= RigidbodyConstraints.FreezeRotationZ;
	    		myRigidbody.constraints |= RigidbodyConstraints.FreezeRotationY;
			}

			if (playerTransform != null)
			{
				// Points directly away from the player. With no player, the previous targetDir is
				// kept.
				targetDir = Vector3.Normalize(playerTransform.position - myTransform.position);
				targetDir *= -1;
			}

			if (isOnWater && myAnimator.ContainsParam("Swim"))
			{
				myAnimator.SetTrigger("Swim");
			}
			else
			{
				myAnimator.SetTrigger("Run");
			}
			
			SetFlyingModelPos(false);
		}
	}

	/// <summary>
	/// Only acts in the idle, free or forced-direction state, so it never touches a chasing or dead
	/// enemy. isExternal additionally pauses or resumes idle movement.
	/// </summary>
	public void EnableComponents(bool enable, bool isExternal = false)
	{
		if ((state == Constants.EnemyState.kEnemyIdle) || (state == Constants.EnemyState.kEnemyFree) || (state == Constants.EnemyState.kEnemeyChangingForcedDirection))
		{
			if (isColliderTriggerEnemy == false && canColliderTriggerEnemyBeAttacked == false)
			{
				GetComponent<BoxCollider>().enabled = enable;
			}

			if (myRigidbody == null)
			{
				myRigidbody = GetComponent<Rigidbody>();
			}
			
			myRigidbody.isKinematic = !enable;
			energyBar.gameObject.SetActive(enable);

			if (!enable)
			{
				myRigidbody.constraints = RigidbodyConstraints.FreezeAll;
			}

			if (state == Constants.EnemyState.kEnemyIdle)
	    	{
	    		if (isExternal)
	    		{
		    		if (enable)
		    		{
		    			ContinueIdleMovement();
		    		}
		    		else
		    		{
		    			StopIdleMovement(true);
		    		}
	    		}
	    	}
		}
	}

	/// <summary>
	/// Returns the length of the animator state current in the same frame the trigger is set.
	/// </summary>
	public float PlayAttackAnim()
	{
		myAnimator.SetTrigger("Attack");
		return GetAttackAnimLength();
	}

	public float GetAttackAnimLength()
	{
		return myAnimator.GetCurrentAnimatorStateInfo(0).length;
	}

	public void PlayIdleAnim()
	{
		PlayIdleAnimation();
	}
	
	/// <summary>
	/// Plays at most once until Reset or Init clears the flag. The temporary source is destroyed
	/// after the clip's length.
	/// </summary>
	public void CheckAndPlayAttackSound()
	{
		if (attackBeginClip != null && isBeginAttackSoundPlayed == false)
		{
			isBeginAttackSoundPlayed = true; 
			AudioSource beginSound = GetAudioSource(attackBeginClip, Controller.GetSFXValue());
			beginSound.Play();
			Destroy(beginSound, attackBeginClip.length);
		}
	}
	
	public void PlayAttackSource()
	{
		if (attackSource)
		{
			attackSource.Play();
		}
	}
	
	public bool IsSafe
	{
		get { return isSafe; }
		set { isSafe = value; }
	}
	
	/// <summary>
	/// True for zero and for any negative health.
	/// </summary>
	public bool IsHealthZero
	{
    	get
    	{
        	if (health <= 0)
        	{
            	return true;
        	}
        	
        	return false;
    	}
	}

	/// <summary>
	/// Hooks raised by the forwarding methods above. A null hook turns the matching call into a
	/// no-op.
	/// </summary>
	public Action<KTPlayer, bool> onProvoked;
	public Action onAttack;
	public Action onEndAttack;
	public Action onBecomeSafe;
	public Action<int, int> onApplyDamage;
	public Action<bool> onRemove;
	public Action<Enemy> onRemoveFromScene;
	public Action<Enemy> onDeath;
}
