/*
 * Turns player commands into animator triggers, rigidbody changes and state updates on the
 * KTPlayer on the same object, which must be assigned before any command runs. Attack and jump act
 * at once. Spells store their damage in fields and subscribe a one-shot handler to a PlayerModel
 * delegate such as onThrow or onApplyFireEffect. When the model raises it, the handler
 * unsubscribes itself, runs the overlap or spawns the projectile, and passes hit colliders and
 * damage out through the public onApply delegates.
 */
using UnityEngine;

public class PlayerActions : MonoBehaviour {
	/// <summary>
	/// Set by CheckAndAssignReferences from Start, and every other method dereferences it, so
	/// callers that run before Start should call CheckAndAssignReferences first.
	/// </summary>
	KTPlayer player;

	/// <summary>
	/// Damage stored when a spell is cast and read later by its release handler; the fireball value
	/// is also the base for fire breath damage.
	/// </summary>
	int lighteningDamageValue;
	int fireBallDamageValue;
	int frostBallDamageValue;
	/// <summary>
	/// Particle object handed to BreathFire, kept so OnApplyFireBreathEffect can hide it when the
	/// breath ends.
	/// </summary>
	GameObject particleObj;

	/// <summary>
	/// Shared by poison, plasma and super casts, each overwriting it with its own multiple; the
	/// release handlers copy it into a local before the shots fly.
	/// </summary>
	int newMagicDamageValue;

	/// <summary>
	/// The area spells report every collider in the sphere in one call, while the three
	/// single-collider delegates below are called once per shot callback; the int is the damage.
	/// </summary>
	public System.Action <Collider[], int> onApplyThunderEffect;
	public System.Action <Collider[], int> onApplyFireBallEffect;
	public System.Action <Collider[],int> onApplyFrostBallEffect;
	public System.Action <Collider, int> onApplyPlasmaMagicEffect;
	public System.Action <Collider, int> onApplyPoisonMagicEffect;
	public System.Action <Collider, int> onApplySuperMagicEffect;

	// Use this for initialization
	void Start () {
		CheckAndAssignReferences ();
	}

	#region PLAYER ACTION COMMANDS

	/// <summary>
	/// Removes itself from onThrow first, so a later throw event does not deal thunder damage
	/// again; the damage is the value MagicLightening already doubled.
	/// </summary>
	private void ApplyThunderEffect()
	{
		player.model.GetComponent<PlayerModel>().onThrow -= ApplyThunderEffect;

		GameController.SharedController().effectsHandler.ShowThunderEffect(player);
		// Test Logic
		int lighteningDamage = lighteningDamageValue;
		// The radius is three times the melee radius, centred on this object's collider:
		// attackRadius 2 gives a sphere of radius 6, and only layers in onlineEnemyLayer are
		// returned.
		Collider[] hitColliders = Physics.OverlapSphere (GetComponent<Collider>().bounds.center, player.attackRadius * 3, player.onlineEnemyLayer.value);
		if(onApplyThunderEffect!=null)
		{
			onApplyThunderEffect(hitColliders,lighteningDamage);
		}

		StartCoroutine (player.GoToIdle(0.001f,true));
	}

	/// <summary>
	/// Fires once on onThrow after MagicFireBall: spawns the fireball under the throwing hand at
	/// zero local offset, forwards its damage callback through onApplyFireBallEffect, and throws it
	/// from this transform with the stored damage.
	/// </summary>
	void ReleaseBall()
	{
		player.model.GetComponent<PlayerModel>().onThrow -= ReleaseBall;

		MagicBall fireballObj = Instantiate (player.fireballPrefab);
		fireballObj.transform.parent = player.throwHandTransform;
		fireballObj.transform.localPosition = new Vector3 (0f, 0f, 0f);
		fireballObj.onApplyDamage = delegate(Collider[] hitColliders,int damage) {
			if(onApplyFireBallEffect!=null)
			{
				onApplyFireBallEffect(hitColliders,damage);
			}
		};
		fireballObj.Throw (transform,fireBallDamageValue,1000f);
		StartCoroutine (player.GoToIdle(0.001f,true));
	}

	/// <summary>
	/// Same sequence as ReleaseBall with the ice prefab, the frost damage and
	/// onApplyFrostBallEffect.
	/// </summary>
	void ReleaseIceBall()
	{
		player.model.GetComponent<PlayerModel>().onThrow -= ReleaseIceBall;

		MagicBall iceballObj = Instantiate (player.iceballPrefab);
		iceballObj.transform.parent = player.throwHandTransform;
		iceballObj.transform.localPosition = new Vector3 (0f, 0f, 0f);
		iceballObj.onApplyDamage = delegate(Collider[] hitColliders,int damage) {
			if(onApplyFrostBallEffect!=null)
			{
				onApplyFrostBallEffect(hitColliders,damage);
			}
		};
		iceballObj.Throw (transform,frostBallDamageValue,1000f);
		StartCoroutine (player.GoToIdle(0.001f,true));
	}

	/// <summary>
	/// Subscribed by PlayerDeath only when the player has a ragdollSwitcher; it unsubscribes before
	/// enabling the ragdoll, so a repeated death event does nothing more.
	/// </summary>
	void OnDeathComplete()
	{
		player.model.GetComponent<PlayerModel>().onDeathComplete -= OnDeathComplete;

		player.EnableRagdoll();
	}

	/// <summary>
	/// Ends fire breath when the model raises onApplyFireEffect: hides the particle object
	/// BreathFire stored, then damages everything in the same three-times-radius sphere that
	/// thunder uses.
	/// </summary>
	void OnApplyFireBreathEffect()
	{
		player.model.GetComponent<PlayerModel>().onApplyFireEffect -= OnApplyFireBreathEffect;

		// Stop Fire Breath
		player.StopFireBreath();
		particleObj.gameObject.SetActive(false);
		// Test Logic
		int fireBreathDamage = (int)((float)fireBallDamageValue * Controller.GetStaminaPoints () * 1f);
		Collider[] hitColliders = Physics.OverlapSphere (GetComponent<Collider>().bounds.center, player.attackRadius * 3, player.onlineEnemyLayer.value);
		if(onApplyFireBallEffect!=null)
		{
			// Breath damage goes out through the fireball delegate, so listeners receive it
			// exactly like a fireball hit.
			onApplyFireBallEffect(hitColliders,fireBreathDamage);
		}

		// Started by name on the player so that BreathFire can cancel it with StopCoroutine using
		// the same name.
		player.StartCoroutine ("GoToIdleForced",0.1f);
	}

	public void Move(Vector2 moveVector)
	{
		player.Move (moveVector);
	}

	/// <summary>
	/// Removes itself from the main camera's KTCamera event before forwarding, so each subscription
	/// delivers a single call.
	/// </summary>
	public void CameraRotationComplete()
	{
		Camera.main.GetComponent<KTCamera> ().onCameraRotationComplete -= CameraRotationComplete;

		player.CameraRotationComplete ();
	}
	#endregion

	/// <summary>
	/// Looks the player up only while the field is null, so extra calls do no further lookups.
	/// </summary>
	public void CheckAndAssignReferences()
	{
		if (player == null) {
			player = GetComponent <KTPlayer> ();
		}
	}

	/// <summary>
	/// The dead-state guard makes a second call while still dead do nothing. It stops movement,
	/// plays the death animation and sound, freezes the body and disables both colliders; Respawn
	/// reverses the constraint and collider changes.
	/// </summary>
	public void PlayerDeath()
	{
		Constants.PlayerState state = player.State;

		Animator animator = player.model.GetComponent<Animator>();

		if(state!=Constants.PlayerState.kPlayerDead)
		{
			player.SetState(Constants.PlayerState.kPlayerDead,true);

			// Calculate and Enable Ragdolls only if necessary
			// On Ragdoll complete, the player model will change
			if(player.ragdollSwitcher)
			{
				// The ragdoll waits for the model's onDeathComplete instead of starting here.
				player.model.GetComponent<PlayerModel>().onDeathComplete += OnDeathComplete;
			}

			// Animate
			animator.SetFloat("SpeedY", 0f);
			animator.SetFloat("SpeedX", 0f);
			GetComponent<Rigidbody>().velocity = Vector3.zero;
			animator.SetTrigger("Dead");
			animator.SetBool("IsDead",true);
			player.StopRunningSound();
			player.IncreaseDrag();
			player.SetGroundedPos(false);
			if(player.canChangeModelPosOnDeath)
			{
				// Only Y changes, to deathModelYPos; Respawn puts it back at groundedModelYPos.
				player.model.transform.localPosition = new Vector3(player.model.transform.localPosition.x,player.deathModelYPos,player.model.transform.localPosition.z);
			}
			player.PlayDeathSound();
			player.isDrinking = false;
			// Cancelling before the Invoke leaves a single pending SendBackFamilyMembers call one
			// second from now; PlayRandomSound is cancelled and not restarted here.
			player.CancelInvoke("SendBackFamilyMembers");
			player.CancelInvoke("PlayRandomSound");

			player.Invoke("SendBackFamilyMembers",1f);

			player.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
			player.GetComponent<Collider>().enabled = false;
			player.model.GetComponent<Collider>().enabled = false;
			Controller.SetDeathPosition(player.transform.position);
		}
	}
	
	/// <summary>
	/// Needs ground tagged Terrain or Water below the player, and is refused while dead or already
	/// jumping.
	/// </summary>
	public void Jump()
	{
		Constants.PlayerState state = player.State;

		// Check for Terrain
		bool canJump = false;
		Collider selfCollider = GetComponent<Collider>();
		RaycastHit rayHit;
		// The ray starts at the collider centre and is as long as the whole collider, so it
		// reaches one half-height below the bottom: a collider 2 high gives a ray of length 2
		// ending one unit under the feet.
		if(Physics.Raycast(new Ray(selfCollider.bounds.center, Vector3.down),out rayHit, selfCollider.bounds.extents.y * 2f, (int)player.terrainLayer))
		{
			if(rayHit.transform.CompareTag("Terrain") || rayHit.transform.CompareTag("Water"))
			{
				canJump = true;
			}
		}

		Animator animator = player.model.GetComponent<Animator>();
		Rigidbody selfRigbody = player.GetComponent<Rigidbody>();

		if(state!=Constants.PlayerState.kPlayerDead && state!=Constants.PlayerState.kPlayerJumping)
		{
			if (canJump)
			{
				player.SetState(Constants.PlayerState.kPlayerJumping,false);
				animator.SetFloat("SpeedY", 0f);
				animator.SetFloat("SpeedX", 0f);
				animator.SetTrigger("Jump");
				// A fixed upward impulse of 200; the model's onJumpComplete later calls
				// player.JumpComplete.
				selfRigbody.AddForce(Vector3.up * 200f, ForceMode.Impulse);
				player.PlayJumpSound();
				player.model.GetComponent<PlayerModel>().onJumpComplete += player.JumpComplete;
			}
		}
	}

	/// <summary>
	/// Returns the colliders inside attackRadius at the moment of the call, not when the animation
	/// lands; a dead player gets an empty array, never null.
	/// </summary>
	public Collider[] Attack()
	{
		Constants.PlayerState state = player.State;

		Animator animator = player.model.GetComponent<Animator>();
		Rigidbody selfRigbody = player.GetComponent<Rigidbody>();

		if (state != Constants.PlayerState.kPlayerDead)
		{
			player.SetState (Constants.PlayerState.kPlayerAttacking,false);
			// Set Animation 
			animator.SetFloat ("SpeedY", 0f);
			animator.SetFloat ("SpeedX", 0f);
			// Alternates the two triggers: starting with isSecondAttack false, successive calls
			// play Attack, Attack2, Attack and so on.
			if(player.isSecondAttack)
			{
				animator.SetTrigger ("Attack2");
			}
			else
			{
				animator.SetTrigger ("Attack");
			}
			player.isSecondAttack = !player.isSecondAttack;
			Controller.SetPlayerAttackType ();
			player.StopRunningSound ();
			player.IncreaseDrag ();
			player.SetAttackingPos ();
			// Halves the current velocity, so a player moving at 8 keeps 4 while attacking.
			selfRigbody.velocity /= 2;

			Collider[] hitColliders = Physics.OverlapSphere (GetComponent<Collider>().bounds.center, player.attackRadius, player.onlineEnemyLayer.value);
			// Play SOUND
			player.PlayAttackSound ();
			player.model.GetComponent<PlayerModel>().onAttackComplete += player.AttackComplete;

			return hitColliders;
		}

		return new Collider[0];
	}


	/// <summary>
	/// Swaps the first renderer's material for the invincibility one, keeping the old one in
	/// normalMat, and schedules TurnOffInvincibility on the player after invincibleTime seconds.
	/// </summary>
	public void MagicInvincible(int invincibleTime)
	{
		player.isInvincible = true;
		player.Invoke("TurnOffInvincibility",invincibleTime);
		player.normalMat = player.myRenderer[0].material;
		player.myRenderer[0].material = player.invincibilityMat;
		GameController.SharedController().soundManager.PlayInvincibilitySound();
	}

	/// <summary>
	/// The doubled damage is stored even for a dead player, but the thunder handler is subscribed
	/// only for a living one; a base of 15 becomes 30 and is used at the next throw event.
	/// </summary>
	public void MagicLightening(int damageValue)
	{
		Constants.PlayerState state = player.State;
		
		Animator animator = player.model.GetComponent<Animator>();
		Rigidbody rb = player.GetComponent<Rigidbody>();

		lighteningDamageValue = damageValue;
		lighteningDamageValue *= 2;
		if (state != Constants.PlayerState.kPlayerDead)
		{
			player.SetState (Constants.PlayerState.kPlayerAttacking,false);
			// Set Animation 
			animator.SetFloat ("SpeedY", 0f);
			animator.SetFloat ("SpeedX", 0f);
			animator.SetTrigger ("Attack");
			player.StopRunningSound ();
			player.IncreaseDrag ();
			player.SetAttackingPos ();
			rb.velocity /= 2;
			
			player.model.GetComponent<PlayerModel>().onThrow += ApplyThunderEffect;
		}
	}

	/// <summary>
	/// Stores the damage and, for a living player, subscribes ReleaseBall so the fireball leaves
	/// the hand when the model raises onThrow.
	/// </summary>
	public void MagicFireBall(int damageValue)
	{
		Constants.PlayerState state = player.State;
		
		Animator animator = player.model.GetComponent<Animator>();
		Rigidbody rb = player.GetComponent<Rigidbody>();
		
		fireBallDamageValue = damageValue;
		if (state != Constants.PlayerState.kPlayerDead)
		{
			// Set Animation 
			animator.SetFloat ("SpeedY", 0f);
			animator.SetFloat ("SpeedX", 0f);
			animator.SetTrigger ("Attack");
			Controller.SetPlayerAttackType ();
			player.SetState (Constants.PlayerState.kPlayerAttacking,false);
			player.StopRunningSound ();
			player.IncreaseDrag ();
			player.SetAttackingPos ();
			rb.velocity /= 2;
			player.model.GetComponent<PlayerModel>().onThrow += ReleaseBall;
		}
	}

	public void MagicFrostBall(int damageValue)
	{
		Constants.PlayerState state = player.State;
		
		Animator animator = player.model.GetComponent<Animator>();
		Rigidbody rb = player.GetComponent<Rigidbody>();
		
		frostBallDamageValue = damageValue;
		if (state != Constants.PlayerState.kPlayerDead)
		{
			// Set Animation 
			animator.SetFloat ("SpeedY", 0f);
			animator.SetFloat ("SpeedX", 0f);
			animator.SetTrigger ("Attack");
			Controller.SetPlayerAttackType ();
			player.SetState (Constants.PlayerState.kPlayerAttacking,false);
			player.StopRunningSound ();
			player.IncreaseDrag ();
			player.SetAttackingPos ();
			rb.velocity /= 2;
			
			player.model.GetComponent<PlayerModel>().onThrow += ReleaseIceBall;
		}
	}

	public void MagicHealth()
	{
		GameController.SharedController().RefillEnergy();
		GameController.SharedController().soundManager.PlayHealthRefillSound();
	}

	/// <summary>
	/// Poison uses four times the base damage (10 becomes 40), which waits in the shared field
	/// until ReleasePoison copies it.
	/// </summary>
	public void MagicPoison(int damageValue)
	{
		Constants.PlayerState state = player.State;

		Animator animator = player.model.GetComponent<Animator>();
		Rigidbody rb = player.GetComponent<Rigidbody>();

		newMagicDamageValue = damageValue;
		newMagicDamageValue *=4;

		if (state != Constants.PlayerState.kPlayerDead)
		{
			// Set Animation 
			animator.SetFloat ("SpeedY", 0f);
			animator.SetFloat ("SpeedX", 0f);
			animator.SetTrigger ("Attack");
			Controller.SetPlayerAttackType ();
			player.SetState (Constants.PlayerState.kPlayerAttacking,false);
			player.StopRunningSound ();
			player.IncreaseDrag ();
			player.SetAttackingPos ();
			rb.velocity /= 2;
			player.model.GetComponent<PlayerModel>().onThrow += ReleasePoison;
		}
	}

	/// <summary>
	/// Reuses the poison launch effect held by the EffectsHandler on this object or a child: it is
	/// switched off, moved onto the throwing hand with 180 degrees of local yaw, then switched on
	/// again at its new place.
	/// </summary>
	void ReleasePoison()
	{
		player.model.GetComponent<PlayerModel>().onThrow -= ReleasePoison;


		EffectsHandler handler = gameObject.GetComponentInChildren<EffectsHandler>();
		handler.poisonLaunchEffect.SetActive(false);
		handler.poisonLaunchEffect.transform.parent = player.throwHandTransform;
		handler.poisonLaunchEffect.transform.localPosition = new Vector3(0f,0f,0f);
		handler.poisonLaunchEffect.transform.localEulerAngles = new Vector3(0f,180f,0f);
		handler.poisonLaunchEffect.SetActive(true);

		// The shot spawns at the face with no rotation, only effectChildTransform is turned to the
		// player's facing, and Init gets the player transform plus a callback per hit collider.
		ShootParticleEffect shot = Instantiate (player.poisonEffectPrefab,player.faceTransform.position,Quaternion.identity);
		shot.effectChildTransform.rotation = player.transform.rotation;
		// The damage is taken at release, so a later plasma or super cast does not change the
		// damage of effects still flying.
		int damage = newMagicDamageValue;
		shot.Init(player.transform,delegate(Collider hitCollider){
			if(onApplyPoisonMagicEffect!=null)
			{
				onApplyPoisonMagicEffect(hitCollider,damage);
			}
		});
		StartCoroutine (player.GoToIdle(0.001f,true));
	}

	/// <summary>
	/// Plasma doubles the base damage, so 10 becomes 20, stored in the field shared with poison and
	/// super.
	/// </summary>
	public void MagicPlasma(int damageValue)
	{
		Constants.PlayerState state = player.State;
		
		Animator animator = player.model.GetComponent<Animator>();
		Rigidbody rb = player.GetComponent<Rigidbody>();
		
		newMagicDamageValue = damageValue;
		newMagicDamageValue *=2;
		
		if (state != Constants.PlayerState.kPlayerDead)
		{
			// Set Animation 
			animator.SetFloat ("SpeedY", 0f);
			animator.SetFloat ("SpeedX", 0f);
			animator.SetTrigger ("Attack");
			Controller.SetPlayerAttackType ();
			player.SetState (Constants.PlayerState.kPlayerAttacking,false);
			player.StopRunningSound ();
			player.IncreaseDrag ();
			player.SetAttackingPos ();
			rb.velocity /= 2;
			player.model.GetComponent<PlayerModel>().onThrow += ReleasePlasma;
		}
	}

	/// <summary>
	/// Same steps as ReleasePoison with the plasma launch effect, the plasma prefab and
	/// onApplyPlasmaMagicEffect.
	/// </summary>
	void ReleasePlasma()
	{
		player.model.GetComponent<PlayerModel>().onThrow -= ReleasePlasma;
		
		
		EffectsHandler handler = gameObject.GetComponentInChildren<EffectsHandler>();
		handler.plasmaLaunchEffect.SetActive(false);
		handler.plasmaLaunchEffect.transform.parent = player.throwHandTransform;
		handler.plasmaLaunchEffect.transform.localPosition = new Vector3(0f,0f,0f);
		handler.plasmaLaunchEffect.transform.localEulerAngles = new Vector3(0f,180f,0f);
		handler.plasmaLaunchEffect.SetActive(true);
		
		ShootParticleEffect shot = Instantiate (player.plasmaEffectPrefab,player.faceTransform.position,Quaternion.identity);
		shot.effectChildTransform.rotation = player.transform.rotation;
		int damage = newMagicDamageValue;
		shot.Init(player.transform,delegate(Collider hitCollider){
			if(onApplyPlasmaMagicEffect!=null)
			{
				onApplyPlasmaMagicEffect(hitCollider,damage);
			}
		});
		StartCoroutine (player.GoToIdle(0.001f,true));
	}

	/// <summary>
	/// Super multiplies the base damage by six, so 10 becomes 60.
	/// </summary>
	public void MagicSuper(int damageValue)
	{
		Constants.PlayerState state = player.State;
		
		Animator animator = player.model.GetComponent<Animator>();
		Rigidbody rb = player.GetComponent<Rigidbody>();
		
		newMagicDamageValue = damageValue;
		newMagicDamageValue *=6;
		
		if (state != Constants.PlayerState.kPlayerDead)
		{
			// Set Animation 
			animator.SetFloat ("SpeedY", 0f);
			animator.SetFloat ("SpeedX", 0f);
			animator.SetTrigger ("Attack");
			Controller.SetPlayerAttackType ();
			player.SetState (Constants.PlayerState.kPlayerAttacking,false);
			player.StopRunningSound ();
			player.IncreaseDrag ();
			player.SetAttackingPos ();
			rb.velocity /= 2;
			player.model.GetComponent<PlayerModel>().onThrow += ReleaseSuper;
		}
	}
	
	/// <summary>
	/// Uses the poison launch effect and poison prefab but fires three shots whose roots get yaw 0,
	/// -15 and 15 degrees; all three report hits through onApplySuperMagicEffect with the single
	/// damage value copied before the loop.
	/// </summary>
	void ReleaseSuper()
	{
		player.model.GetComponent<PlayerModel>().onThrow -= ReleaseSuper;
		
		
		EffectsHandler handler = gameObject.GetComponentInChildren<EffectsHandler>();
		handler.poisonLaunchEffect.SetActive(false);
		handler.poisonLaunchEffect.transform.parent = player.throwHandTransform;
		handler.poisonLaunchEffect.transform.localPosition = new Vector3(0f,0f,0f);
		handler.poisonLaunchEffect.transform.localEulerAngles = new Vector3(0f,180f,0f);
		handler.poisonLaunchEffect.SetActive(true);
		
		float[] angles = new float[]{0,-15,15};
		int damage = newMagicDamageValue;
		for(int i=0;i<3;i++)
		{
			ShootParticleEffect shot = Instantiate (player.poisonEffectPrefab,player.faceTransform.position,Quaternion.identity);
			shot.effectChildTransform.rotation = player.transform.rotation;
			shot.transform.eulerAngles = new Vector3(0f,angles[i],0f);
			shot.Init(player.transform,delegate(Collider hitCollider){
				if(onApplySuperMagicEffect!=null)
				{
					onApplySuperMagicEffect(hitCollider,damage);
				}
			});
		}
		
		StartCoroutine (player.GoToIdle(0.001f,true));
	}
	
	/// <summary>
	/// The isDrinking flag turns repeated calls into no-ops until EndDrink. The eat animation,
	/// grounding and optional sound happen only while running, and cubs with changeSwimPosForCub
	/// skip grounding; the water object, if set, is told in every case.
	/// </summary>
	public void StartDrink(bool playEatSound)
	{
		Animator animator = player.model.GetComponent<Animator>();

		if(!player.isDrinking)
		{
			player.isDrinking = true;
			if(player.State == Constants.PlayerState.kPlayerRunning)
			{
				animator.SetTrigger("Eat");
				if(!(player.IsCub && player.changeSwimPosForCub))
				{
					player.SetGroundedPos(true);
				}
				if(playEatSound)
				{
					player.PlayEatSource();
				}
			}
			if(player.water)
			{
				player.water.StartDrink();
			}
		}
	}
	
	/// <summary>
	/// Mirror of StartDrink that acts only while drinking: running players go back to Idle, and on
	/// water SetGroundedPos(false) is applied and swimmers get IsInWater set.
	/// </summary>
	public void EndDrink()
	{
		Animator animator = player.model.GetComponent<Animator>();

		if(player.isDrinking)
		{
			player.isDrinking = false;
			player.StopEatSource();
			if(player.State == Constants.PlayerState.kPlayerRunning)
			{
				animator.SetTrigger("Idle");
				if(player.isOnWater)
				{
					player.SetGroundedPos(false);
					if(player.canSwim)
					{
						animator.SetBool("IsInWater",true);
					}
				}
			}
			if(player.water)
			{
				player.water.EndDrink();
			}
		}
	}
	
	/// <summary>
	/// Looks up the EffectsHandler on every call rather than caching it; EndFeetSmoke hides the
	/// same object.
	/// </summary>
	public void StartFeetSmoke()
	{
		EffectsHandler handler = gameObject.GetComponentInChildren<EffectsHandler>();
		handler.smokeEffect.gameObject.SetActive(true);
	}
	
	public void EndFeetSmoke()
	{
		EffectsHandler handler = gameObject.GetComponentInChildren<EffectsHandler>();
		handler.smokeEffect.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Refused while dead or already breathing fire. Stopping GoToIdleForced cancels an idle return
	/// started by a previous breath, so it cannot cut this one short; the damage and particle
	/// object are stored for OnApplyFireBreathEffect.
	/// </summary>
	public void BreathFire(GameObject particleObj,int damageValue)
	{
		Constants.PlayerState state = player.State;
		
		Animator animator = player.model.GetComponent<Animator>();
		Rigidbody rb = player.GetComponent<Rigidbody>();
		
		// Check if dead
		if (state != Constants.PlayerState.kPlayerDead && state !=Constants.PlayerState.kBreathFire)
		{
			// Set Animation 
			player.SetState (Constants.PlayerState.kBreathFire,false);
			animator.SetTrigger ("BreathFire");
			player.StopCoroutine("GoToIdleForced");
			player.StopRunningSound ();
			player.IncreaseDrag ();
			player.SetAttackingPos ();
			rb.velocity /= 2;
			particleObj.SetActive(true);
			player.PlayFireSource();
			fireBallDamageValue = damageValue;
			this.particleObj = particleObj;
			player.model.GetComponent<PlayerModel>().onApplyFireEffect += OnApplyFireBreathEffect;
		}
	}

	/// <summary>
	/// Allowed only for players that can high fly and are not already doing so, and only while
	/// running or attacking, or for networked calls in any state but dead.
	/// </summary>
	public void StartHighFly(bool isNetworked = false)
	{
		Constants.PlayerState state = player.State;
		
		Animator animator = player.model.GetComponent<Animator>();
		Rigidbody selfRigbody = player.GetComponent<Rigidbody>();
		
		// Check if dead and canHighFly
		if (player.canHighFly && !player.isHighFlying && 
			    ((state == Constants.PlayerState.kPlayerRunning || state==Constants.PlayerState.kPlayerAttacking) || (isNetworked && state!=Constants.PlayerState.kPlayerDead)))
		{
			// Original High Fly Position
			if(!player.isInAir)
			{
				// The target height is taken only when starting from the ground, so re-entering
				// while still in the air keeps the earlier height: local Y 2 plus an add of 5
				// gives 7.
				player.highFlyingYPos = player.transform.localPosition.y+player.highFlyingYAddPos;
			}
			// Freeze Y
			selfRigbody.constraints = RigidbodyConstraints.FreezeRotation |
					RigidbodyConstraints.FreezePositionY;
			player.isHighFlying = true;
			player.isInAir = true;
			// Set Animation 
			animator.SetBool ("IsInAir", true);
		}
	}
	
	/// <summary>
	/// Releases the Y freeze but leaves isInAir as StartHighFly set it; the running sound restarts
	/// only while isInAir is true.
	/// </summary>
	public void EndHighFly()
	{
		Rigidbody selfRigbody = player.GetComponent<Rigidbody>();
		
		if (player.canHighFly && player.isHighFlying)
		{
			// Release Y
			selfRigbody.constraints = RigidbodyConstraints.FreezeRotation;
			player.isHighFlying = false;
			if(player.isInAir)
			{
				player.PlayRunningSound(true);
			}
		}
	}

	/// <summary>
	/// Undoes PlayerDeath: clears IsDead, restores the grounded model height, rotation-only
	/// constraints and both colliders, then starts the idle coroutine; the player's state is not
	/// set here.
	/// </summary>
	public void Respawn()
	{
		Animator animator = player.model.GetComponent<Animator>();

		// Set Animation
		animator.SetBool ("IsDead",false);
		animator.SetTrigger("Idle");
		player.IncreaseDrag();
		player.SetGroundedPos(false);
		player.model.transform.localPosition = new Vector3(player.model.transform.localPosition.x, player.groundedModelYPos,player.model.transform.localPosition.z);
		player.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
		player.GetComponent<Collider>().enabled = true;
		player.model.GetComponent<Collider>().enabled = true;
		StartCoroutine (player.GoToIdle(0.001f,true));
	}
}
