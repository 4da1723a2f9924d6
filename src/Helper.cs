/*
 * Drives one ant helper (a worker, the queen or a soldier, chosen by type) through a small state
 * machine held in state. Start reads saved progress from Controller and decides whether the helper
 * is hidden, shown idle for the player to collect, following the player, or placed at home. Each
 * frame, Update turns the helper toward the player or targetPoint, and FixedUpdate writes
 * Rigidbody velocity for the moving states and runs the soldier's chase-and-attack loop. Player
 * collisions unlock the helper, trigger volumes start and stop following, and the path's
 * OnChangeTargetPoint event supplies new targetPoint values.
 */
using UnityEngine;

public class Helper : MonoBehaviour 
{
	public HelperType type;
	public GameObject model;
	public int workerCategory;
	public int workerNum;
	public GameObject graphicPrefab;
	public Sprite icon;
	/// <summary>
	/// Optional waypoint source. Awake subscribes to its OnChangeTargetPoint event and OnDestroy
	/// unsubscribes. StartMoveTowardsCave and OnPointChanged call GetFirstPoint on it, so those
	/// paths need it assigned.
	/// </summary>
	public KTPath path;
	/// <summary>
	/// Multiplied by the step's delta time before being written as velocity, so 300 with a 0.02 s
	/// fixed step gives 6 units per second. It is also handed to PhysicalIdleMovement.
	/// </summary>
	public int speed = 300;
	public Transform homeTransform;
	public Transform workPointTransform;

	private Animator myAnimator;
	private HelperState state;
	private Rigidbody myRigidbody;
	private Transform myTransform;
	private Collider myCollider;
	private 	bl_MiniMapItem mapItem;
	private KTPlayer player;
	/// <summary>
	/// Cleared while inside a WorkerFollowCollider trigger and set again on exit. FixedUpdate's
	/// first clause needs it to move a follower, although a following soldier is moved by the third
	/// clause regardless.
	/// </summary>
	private bool moveWithPlayer;
	private bool isQueenPresent;
	private bool isSoliderUnlocked;
	private bool isHelping;
	/// <summary>
	/// Non-negative distance set in Help, by which the chase point is pushed out from the enemy.
	/// </summary>
	private float posChangeVal;
	private Vector3 targetEnemyDirection;
	/// <summary>
	/// Written by the path event, FollowPlayer and StartMoveTowardsCave; it is only read by
	/// Update's LookAt.
	/// </summary>
	private Vector3 targetPoint;
	private Transform targetEnemyTransform;

	/// <summary>
	/// Components are cached here before anything can call in, and the path handler is attached;
	/// OnDestroy removes the same handler so the path stops calling a destroyed helper.
	/// </summary>
	void Awake () 
	{
		SetupItems ();

		if(path)
			path.OnChangeTargetPoint += OnPointChanged;
	}

	void OnDestroy()
	{
		if(path)
			path.OnChangeTargetPoint -= OnPointChanged;
	}

	void Start()
	{
		if(type == HelperType.kWorker)
		{
			// A worker stays hidden while the saved message type is still kStart.
			if(Controller.GetMessageType() == KTMessageType.kStart)
			{
				gameObject.SetActive(false);
				return;
			}

			bool isWorkerUnlocked = Controller.IsWorkerUnlocked(workerNum, workerCategory);

			int currentWorkerCategory = Controller.GetCurrentWorkerCategory();

			isQueenPresent = Controller.IsQueenUnlocked();

			// A worker whose whole category is unlocked is already settled at home, turned 90
			// degrees from the home orientation. It stays frozen until the queen exists, and then
			// moves to its work point.
			if(isWorkerUnlocked && Controller.AreAllWorkersUnlocked(workerCategory))
			{
				state = HelperState.kServingQueen;

				myTransform.position = homeTransform.position;

				myTransform.localEulerAngles = homeTransform.localEulerAngles + new Vector3 (0, 90, 0);

				if(!isQueenPresent)
					myRigidbody.constraints = RigidbodyConstraints.FreezeAll;
				else
					WorkForQueen ();
			}
			else if (isWorkerUnlocked)
			{
				// Unlocked but with its category unfinished, so the worker resumes following the
				// player from the start.
				myAnimator.SetTrigger ("Run");

				FollowPlayer (GameController.SharedController ().player);

				moveWithPlayer = true;
			}
			else if(currentWorkerCategory == workerCategory)
			{
				// Still locked but in the active category, so it appears idle for pickup; workers
				// in other categories stay inactive.
				Show ();
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
		else if(type == HelperType.kQueen)
		{
			// The queen's active flag mirrors its unlock flag. Once unlocked, it gets a mini-map
			// marker and is pinned, frozen, at home.
			bool isQueenUnlocked = Controller.IsQueenUnlocked ();

			gameObject.SetActive (isQueenUnlocked);

			if( isQueenUnlocked)
			{
				CreateMiniMapItem ();

				myTransform.position = homeTransform.position;

				myRigidbody.constraints = RigidbodyConstraints.FreezeAll;

			}
		}
		else if(type == HelperType.kSoldier)
		{
			// Category 2 soldiers need kSoliders2 and any other category needs kSoliders1. The
			// comparison relies on KTMessageType's ordering, where a smaller value means the stage
			// has not been reached.
			KTMessageType requiredMessageType = KTMessageType.kSoliders1;

			if(workerCategory == 2)
				requiredMessageType = KTMessageType.kSoliders2;

			if(Controller.GetMessageType() < requiredMessageType)
			{
				gameObject.SetActive(false);
				return;
			}

			bool isSoliderUnlocked = Controller.IsSoliderUnlocked(workerNum, workerCategory);

			// Stored on the field so that Update, FixedUpdate and BecomeIdle see the saved unlock.
			this.isSoliderUnlocked = isSoliderUnlocked;

			var currentSoliderCategory = Controller.GetCurrentSoliderCategory();

			if(isSoliderUnlocked)
			{
				// Setting kFollowingPlayer first lets BecomeIdle's state check pass, so the
				// soldier ends up idle. It is then dropped to the ground 5 units behind the
				// player.
				state = HelperState.kFollowingPlayer;

				BecomeIdle();

				PlaceAtBack (5, GameController.SharedController ().player.transform.position.y + 5);

				myTransform.localEulerAngles = new Vector3 (0, 90, 0);
			}
			else if(currentSoliderCategory == workerCategory)
			{
				Show ();
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
	}

	void Update()
	{
		// Followers face the player every frame, and FixedUpdate pushes them along that forward
		// direction.
		if(state == HelperState.kFollowingPlayer && player != null && type != HelperType.kQueen)
		{
			myTransform.LookAt (player.transform.position);
		}

		// Helpers heading home and locked soldiers walking their path steer toward targetPoint and
		// tilt to match the terrain.
		if(state == HelperState.kGoingToHome || (state == HelperState.kIdle && type == HelperType.kSoldier && !isSoliderUnlocked))
		{
			myTransform.LookAt (targetPoint);

			RotateOnSlope ();
		}
	}

	void FixedUpdate()
	{
		// Moving cases are a follower outside the follow trigger, any helper going home, and a
		// soldier that is following or is locked and idle. The vertical velocity is kept so that
		// gravity still acts.
		if(((state == HelperState.kFollowingPlayer && player != null && moveWithPlayer)
			||
			(state == HelperState.kGoingToHome)
			||
		    ((state == HelperState.kFollowingPlayer || (state == HelperState.kIdle && !isSoliderUnlocked)) && type == HelperType.kSoldier)))
		{
			Vector3 velocity = myTransform.forward * speed * Time.deltaTime;

			velocity.y = myRigidbody.velocity.y;

			myRigidbody.velocity = velocity;
		}

		if(type == HelperType.kSoldier)
		{
			if(state == HelperState.kRunning)
			{
				Vector3 velocity = Vector3.zero;

				// The chase point leads the enemy by its local direction (x, y, 1) scaled by
				// posChangeVal. For example, with direction (0, 0, 0) and posChangeVal 2, the
				// soldier aims 2 units ahead along the enemy's forward axis.
				Vector3 newEnemyPos = targetEnemyTransform.position
					+
					targetEnemyTransform.TransformDirection(new Vector3(targetEnemyDirection.x, targetEnemyDirection.y, 1))
					*
					posChangeVal;

				float attackRange = 5;

				float enemyDistance = Vector3.Distance(newEnemyPos, myTransform.position);

				// Within 5 units of the lead point, the soldier stops, faces the enemy itself,
				// halts it with Stop, and switches to kAttacking.
				if(enemyDistance < attackRange)
				{
					myRigidbody.velocity = Vector3.zero;

					myTransform.LookAt(targetEnemyTransform);

					targetEnemyTransform.GetComponent<Enemy>().Stop();

					myAnimator.SetTrigger("Attack");

					state = HelperState.kAttacking;
				}
				else
				{
					// Otherwise the soldier turns toward the lead point on the horizontal plane.
					// With speed 300 and a 0.02 s step, it moves at 6 units per second, or 4.5
					// within 10 units.
					Vector3 dir = Vector3.Normalize(newEnemyPos - myTransform.position);

					dir.y = 0;

					myTransform.forward = Vector3.Slerp(myTransform.forward, dir, Time.fixedDeltaTime * 5);

					if(enemyDistance < 10)
					{
						// when it's near enemy
						velocity = myTransform.forward * speed * 0.75f * Time.fixedDeltaTime;
					}
					else
					{
						velocity = myTransform.forward * speed * Time.fixedDeltaTime;
					}
					velocity.y = myRigidbody.velocity.y;

					myRigidbody.velocity = velocity;
				}
			}
			else if(state == HelperState.kAttacking)
			{
				myRigidbody.velocity = Vector3.zero;

				// Damage is applied on every physics step at 5% of the player's DamageValue,
				// truncated to an int. A DamageValue of 30 gives 1 per step, and anything below 20
				// gives 0.
				if(targetEnemyTransform.gameObject.activeSelf && targetEnemyTransform.GetComponent<Enemy>().State != Constants.EnemyState.kEnemyDead)
				{
					bool isDead = targetEnemyTransform.GetComponent<Enemy>().ApplyDamage((int)(GameController.SharedController().player.DamageValue * 0.05f));

					// Whether the enemy dies now or was already dead or disabled, the soldier
					// rejoins the player if CanBeFollowed allows, and otherwise goes idle.
					if(isDead)
					{
						if(GameController.SharedController().player.CanBeFollowed)
						{
							FollowPlayer(GameController.SharedController().player, true);
						}
						else
						{
							BecomeIdle ();
						}
					}
				}
				else
				{
					if(GameController.SharedController().player.CanBeFollowed)
					{
						FollowPlayer(GameController.SharedController().player, true);
					}
					else
					{
						BecomeIdle ();
					}
				}
			}
		}
	}

	void OnCollisionEnter(Collision other)
	{
		// Player contact unlocks a locked, idle worker. UnlockWorker reports whether this was the
		// last worker in its category.
		if(other.gameObject.CompareTag("Player") && !Controller.IsWorkerUnlocked(workerNum, workerCategory) && state == HelperState.kIdle && type == HelperType.kWorker)
		{
			bool isAllWorkersUnlocked = Controller.UnlockWorker(workerNum, workerCategory);

			myRigidbody.velocity = Vector3.zero;

			myRigidbody.constraints = RigidbodyConstraints.FreezeAll;

			myAnimator.SetTrigger("Idle");

			HideMiniMapItem ();

			GameController.SharedController ().soundManager.PlayWorkerSound();

			// Finishing a category advances the message stage, moves on to the next category, and
			// sends the whole group, this worker included, toward the cave. Category 1 then
			// reveals the next workers; any other category summons the queen.
			if(isAllWorkersUnlocked)
			{
				Controller.IncrementMessageType (KTMessageType.kNone);

				Controller.SetCurrentWorkerCategory(workerCategory + 1);

				GameController.SharedController().workersController.MoveWorkersToCave(workerCategory);

				if(workerCategory == 1)
				{
					GameController.SharedController().ShowTipText("Your Colony is off to a good start!", 5);

					GameController.SharedController().ShowInstructions ();

					GameController.SharedController().workersController.ActivateWorkers();
				}
				else
				{
					GameController.SharedController().ShowTipText("Your queen has arrived!!", 5);

					GameController.SharedController().uiController.ResetInstructionsText ();
					GameController.SharedController().uiController.HideInstructionsText ();

					GameController.SharedController().workersController.ActivateQueen();

					GameController.SharedController ().soundManager.PlayQueenArrivedSound();
				}
			}
			else
			{
				GameController.SharedController ().ShowTipText("You found a worker ant for your colony", 5);

				// Called without isExternal, so the Run animation and unfreezing wait for the
				// OnTriggerExit of the follow collider.
				FollowPlayer(other.gameObject.GetComponent<KTPlayer>());
			}
		}
		else if(other.gameObject.CompareTag("Player") && !Controller.IsSoliderUnlocked(workerNum, workerCategory) && state == HelperState.kIdle && type == HelperType.kSoldier)
		{
			bool isAllSoliderUnlocked = Controller.UnlockSolider(workerNum, workerCategory);

			myRigidbody.velocity = Vector3.zero;

			myRigidbody.constraints = RigidbodyConstraints.FreezeAll;

			myAnimator.SetTrigger("Idle");

			HideMiniMapItem();

			GameController.SharedController ().soundManager.PlaySoliderSound();

			// Set before FollowPlayer or BecomeIdle is called, because both do nothing for a
			// soldier while this flag is false.
			isSoliderUnlocked = true;

			if(isAllSoliderUnlocked)
			{
				Controller.IncrementMessageType (KTMessageType.kNone);

				Controller.SetCurrentSoliderCategory(workerCategory + 1);

				GameController.SharedController().ShowInstructions();

				if(workerCategory == 2)
				{
					// Finishing soldier category 2 also activates the ant enemy.
					GameController.SharedController().workersController.ActivateAnt();
				}
			}
			else
			{
				GameController.SharedController().ShowTipText("You found a Soldier ant for your Colony", 5);
			}

			if(GameController.SharedController().player.CanBeFollowed)
			{
				FollowPlayer(other.gameObject.GetComponent<KTPlayer>());
			}
			else
			{
				BecomeIdle ();
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		// The follow collider marks the zone near the player where followers stop. Entering it
		// halts and freezes the follower.
		if(other.transform.CompareTag("WorkerFollowCollider") && state == HelperState.kFollowingPlayer && type != HelperType.kQueen)
		{
			moveWithPlayer = false;

			myRigidbody.velocity = Vector3.zero;

			myRigidbody.constraints = RigidbodyConstraints.FreezeAll;

			myAnimator.SetTrigger("Idle");
		}
		else if(other.transform.CompareTag("WorkerHome") && state == HelperState.kGoingToHome)
		{
			EndHomeMove ();
		}
	}

	void OnTriggerExit(Collider other)
	{
		if(other.transform.CompareTag("WorkerFollowCollider") && state == HelperState.kFollowingPlayer && type != HelperType.kQueen)
		{
			// Leaving the zone restores rotation-only freezing and restarts running, so
			// FixedUpdate moves the follower again.
			myRigidbody.constraints = RigidbodyConstraints.FreezeRotation;

			moveWithPlayer = true;

			myAnimator.SetTrigger("Run");
		}
	}

	void OnTriggerStay(Collider other)
	{
		// Runs every physics step while overlapping, so a helper that switches to following while
		// already inside the zone is still halted.
		if(other.transform.CompareTag("WorkerFollowCollider") && state == HelperState.kFollowingPlayer && type != HelperType.kQueen)
		{
			moveWithPlayer = false;

			myRigidbody.velocity = Vector3.zero;

			myRigidbody.constraints = RigidbodyConstraints.FreezeAll;

			myAnimator.SetTrigger("Idle");
		}
	}

	private void OnPointChanged(Vector3 newPoint, Helper worker)
	{
		// The path event is shared, so each helper acts only on its own updates. The value (-1,
		// -1, -1) marks the end of the path: idle soldiers restart at the first point, other types
		// head to homeTransform, and non-idle soldiers keep their old target.
		if(worker == this)
		{
			if(newPoint != Vector3.one * -1) 
				targetPoint = newPoint;
			else
			{
				if(type == HelperType.kSoldier)
				{
					if(state == HelperState.kIdle)
						targetPoint = path.GetFirstPoint();
				}
				else
					targetPoint = homeTransform.position;
			}
		}
	}

	/// <summary>
	/// Stops and freezes the helper. When the queen arrives home, it also puts every worker to work
	/// and refreshes the instructions.
	/// </summary>
	private void EndHomeMove()
	{
		state = HelperState.kIdle;

		myAnimator.SetTrigger("Idle");

		myRigidbody.constraints = RigidbodyConstraints.FreezeAll;

		if(type == HelperType.kQueen)
		{		
			GameController.SharedController().workersController.MakeWorkersWorkForQueen();
			GameController.SharedController ().ShowInstructions ();
		}
	}

	/// <summary>
	/// Adds a new marker component on each call; HideMiniMapItem is what removes it.
	/// </summary>
	private void CreateMiniMapItem()
	{
		this.mapItem = gameObject.AddComponent<bl_MiniMapItem>();
		mapItem.GraphicPrefab = graphicPrefab;
		mapItem.Icon = icon;
		mapItem.Size = 15;
		mapItem.OffScreen = false;
		mapItem.isInteractable = false;

		mapItem.BorderOffScreen = 0.01f;
		mapItem.OffScreenSize = 10;
		mapItem.m_Effect = ItemEffect.None;
	}

	private void SetupItems()
	{
		// The null checks let this run repeatedly, and the idle-movement methods call it again
		// before using myAnimator.
		if(myAnimator == null)
			myAnimator = model.GetComponent<Animator>();

		if(myRigidbody == null)
			myRigidbody = GetComponent<Rigidbody>();

		if(myTransform == null)
			myTransform = transform;

		if(myCollider == null)
			myCollider = GetComponent<Collider>();
	}

	private void HideMiniMapItem()
	{
		if(mapItem)
		{
			mapItem.DestroyItem(true);
			// Clearing the reference makes repeat calls do nothing.
			mapItem = null;
		}
	}

	private void SetupIdleMovement()
	{
		// These three methods act only when a PhysicalIdleMovement component is attached, and they
		// pair its movement with the Run or Idle animation.
		if(gameObject.GetComponent<PhysicalIdleMovement>())
		{
			SetupItems ();

			myAnimator.SetTrigger("Run");

			gameObject.GetComponent<PhysicalIdleMovement>().InitMovement(speed);
		}
	}

	private void StopIdleMovement(bool canResume)
	{
		if(gameObject.GetComponent<PhysicalIdleMovement>())
		{
			SetupItems ();

			myAnimator.SetTrigger("Idle");

			gameObject.GetComponent<PhysicalIdleMovement>().StopMovement(canResume);
		}
	}

	private void ContinueIdleMovement()
	{
		if(gameObject.GetComponent<PhysicalIdleMovement>())
		{
			SetupItems ();

			myAnimator.SetTrigger("Run");

			gameObject.GetComponent<PhysicalIdleMovement>().ResumeMovement();
		}
	}

	void RotateOnSlope()
	{
		RaycastHit hit;

		// Casts down from the collider centre for twice its half-height, against the Terrain layer
		// only.
		Ray ray = new Ray (myCollider.bounds.center, Vector3.down);
		
		// The terrain's layer index is shifted into a mask.
		if(Physics.Raycast(ray, out hit, myCollider.bounds.extents.y * 2, 1 << LayerMask.NameToLayer("Terrain")))
		{
			// A hit tagged Terrain eases the helper's up axis toward the surface normal; any other
			// hit levels pitch and roll.
			if (hit.transform.tag.Equals ("Terrain")) {
				Quaternion targetRotation = Quaternion.FromToRotation (transform.up, hit.normal) * myTransform.rotation;
				
				targetRotation.eulerAngles = new Vector3 (targetRotation.eulerAngles.x, targetRotation.eulerAngles.y, targetRotation.eulerAngles.z);
				
				myTransform.rotation = Quaternion.Lerp (myTransform.rotation, targetRotation, Time.deltaTime * 2);
			} else {
				myTransform.localEulerAngles = new Vector3(0, myTransform.localEulerAngles.y, 0);
			}
		}
	}

	/// <summary>
	/// Picks a sideways slot from the category and workerNum, places the helper zPosDiff behind the
	/// player in the player's local space, and drops it by raycast from yPos. For category 1,
	/// worker 2 with zPosDiff 5, the local offset is (-0.5, 0, -5). Worker numbers outside 1 to 4
	/// stay centred, and a missed ray leaves the position unchanged.
	/// </summary>
	private void PlaceAtBack(float zPosDiff, float yPos)
	{
		float xPosDiff = 0;

		if(workerCategory == 1)
		{
			switch (workerNum) 
			{
				case 1:
					xPosDiff = -0.3f;
					break;
					
				case 2:
					xPosDiff = -0.1f;
					break;
					
				case 3:
					xPosDiff = 0.1f;
					break;
					
				case 4:
					xPosDiff = 0.3f;
					break;
			}
		}
		else
		{
			switch (workerNum) 
			{
				case 1:
					xPosDiff = -0.5f;
					break;
					
				case 2:
					xPosDiff = -0.7f;
					break;
					
				case 3:
					xPosDiff = 0.5f;
					break;
					
				case 4:
					xPosDiff = 0.7f;
					break;
			}
		}

		Vector3 point = GameController.SharedController ().player.transform.TransformPoint (new Vector3 (xPosDiff, 0, -1) * zPosDiff);

		point.y = yPos;

		RaycastHit hit;

		if (Physics.Raycast (point, Vector3.down, out hit))
		{
			myTransform.position = hit.point;
		}
	}

	/// <summary>
	/// Makes the helper collectable: idle, active and shown on the mini-map. Workers start
	/// wandering, while soldiers take the path's first point through the end marker and start
	/// running.
	/// </summary>
	public void Show()
	{
		state = HelperState.kIdle;

		gameObject.SetActive (true);

		CreateMiniMapItem ();

		if(type == HelperType.kWorker)
		{
			SetupIdleMovement ();
		}
		else if (type == HelperType.kSoldier)
		{
			OnPointChanged(Vector3.one *-1, this);
			myAnimator.SetTrigger("Run");
		}
	}

	public bool IsSoliderUnlocked()
	{
		return isSoliderUnlocked;
	}

	public void FollowPlayer(KTPlayer player, bool isExternal = false)
	{
		// Queens and locked soldiers ignore the call. Passing isExternal as true restarts Run and
		// unfreezes rotation at once; otherwise both wait for the follow trigger to be left.
		if(type != HelperType.kQueen)
		{
			if(type == HelperType.kSoldier && !isSoliderUnlocked)
				return;

			this.player = player;

			state = HelperState.kFollowingPlayer;

			targetPoint = player.transform.position;

			if(isExternal)
			{
				myAnimator.SetTrigger("Run");

				myRigidbody.constraints = RigidbodyConstraints.FreezeRotation;
			}

			HideMiniMapItem();
		}
	}

	public void UnFollowPlayer()
	{
		if(type == HelperType.kSoldier && isSoliderUnlocked && state == HelperState.kFollowingPlayer)
		{
			BecomeIdle();
		}
	}

	public void GotVisible()
	{
		// Visibility changes only pause or resume wandering for active workers that are idle or
		// serving a present queen. Passing true to StopIdleMovement allows the movement to resume
		// later.
		if(state == HelperState.kIdle || (state == HelperState.kServingQueen && isQueenPresent))
		{
			if(gameObject.activeSelf && type == HelperType.kWorker)
			{
				ContinueIdleMovement ();
			}
		}
	}

	public void GotInvisible()
	{
		if(state == HelperState.kIdle || (state == HelperState.kServingQueen && isQueenPresent))
		{
			if(gameObject.activeSelf && type == HelperType.kWorker)
			{
				StopIdleMovement (true);
			}
		}
	}

	/// <summary>
	/// Needs path to be set. The first point starts the route, and later points arrive through
	/// OnPointChanged.
	/// </summary>
	public void StartMoveTowardsCave()
	{
		state = HelperState.kGoingToHome;

		myRigidbody.constraints = RigidbodyConstraints.FreezeRotation;

		myAnimator.SetTrigger("Run");

		targetPoint = path.GetFirstPoint();
	}

	/// <summary>
	/// Only workers react: they jump to workPointTransform and wander there. Setting isQueenPresent
	/// lets visibility changes apply to kServingQueen.
	/// </summary>
	public void WorkForQueen()
	{
		if(type == HelperType.kWorker)
		{
			isQueenPresent  = true;

			myTransform.position = workPointTransform.position;

			myTransform.localEulerAngles = new Vector3(0, 90, 0);

			myRigidbody.constraints = RigidbodyConstraints.FreezeRotation;

			this.SetupIdleMovement();
		}
	}

	public void BecomeIdle()
	{
		// Only soldier code ever sets isSoliderUnlocked, so the call does nothing for workers and
		// the queen.
		if(state != HelperState.kIdle && isSoliderUnlocked)
		{
			state = HelperState.kIdle;

			myAnimator.SetTrigger("Idle");

			myRigidbody.constraints = RigidbodyConstraints.FreezeAll;
		}
	}

	/// <summary>
	/// Sends an unlocked soldier that is idle or following to run at myTarget, and returns whether
	/// it had to be moved first. A soldier more than 20 units from the player with its renderer
	/// off-screen is first placed behind the player. Any other state returns false and changes
	/// nothing.
	/// </summary>
	public bool Help(float pChangeVal, Vector3 direction, Transform myTarget)
	{
		if(!isSoliderUnlocked)
			return false;

		if(state != HelperState.kIdle && state != HelperState.kFollowingPlayer)
			return false;

		myRigidbody.constraints = RigidbodyConstraints.FreezeRotation;

		pChangeVal = Mathf.Abs (pChangeVal);

		posChangeVal = pChangeVal;

		float distance = Vector3.Distance (myTransform.position, GameController.SharedController ().player.transform.position);

		bool isAdjusted = false;

		if(distance > 20)
		{
			Renderer renderer = GetComponentInChildren<Renderer> ();
			
			if(renderer && !renderer.isVisible)
			{
				isAdjusted = true;

				PlaceAtBack(GameController.SharedController ().enemyGenerator.placementDifference, GameController.SharedController ().player.transform.position.y + 5);
			}
		}

		targetEnemyDirection = direction;

		targetEnemyTransform = myTarget;

		myAnimator.SetTrigger("Run");

		state = HelperState.kRunning;

		isHelping = true;

		return isAdjusted;
	}

	public void ReturnBack()
	{
		// Only soldiers that were sent out by Help go idle here.
		if(isHelping)
		{
			isHelping = false;

			BecomeIdle ();
		}
	}

	/// <summary>
	/// Grants a fixed 400 coins to both saved currency and game data, refills the queen's health,
	/// and plays Eat.
	/// </summary>
	public void FeedQueen()
	{
		GameController.SharedController ().uiController.RefillQueenHealth ();

		GameController.SharedController ().soundManager.PlayQueenFedSound ();

		const int coins = 400;

		Controller.UpdateCurrency (coins);
		
		GameController.SharedController().UpdateData(coins, Constants.EnemyType.kEnemyNone, Constants.ExtraType.kExtraNone);

		GameController.SharedController ().ShowMessage ("Fed the Queen", 3);

		myAnimator.SetTrigger("Eat");
	}

	public bool IsHelping
	{
		get{return isHelping;}
	}
}
