/*
 * Drives one companion character through a state machine held in `state`. It starts Free, is
 * unlocked by touching the player, then follows the player, runs at an enemy target when `Help` is
 * called, attacks, and later follows again or goes idle. `Update` tilts the body to the slope and
 * eases the model's height; `FixedUpdate` sets rigidbody velocity for the current state. Collision
 * and trigger callbacks stop and restart following so members queue behind each other. Unlock,
 * friend and killed flags are read from and written to `Controller` keyed by `familyNumber`, and
 * event handlers are subscribed 0.25 s after `Start` and removed in `OnDestroy`.
 */
using UnityEngine;

public class FamilyMember : MonoBehaviour
{
    /// <summary>
    /// Child object whose local Y is eased toward targetModelYPos every frame; its Animator
    /// receives every animation trigger set here.
    /// </summary>
    public GameObject model;
    public AudioSource speakSource;
    /// <summary>
    /// Each renderer gets its material from characterEditor.mats in UpdateTexture, and its material
    /// at tatooMatIndex gets the tattoo texture in UpdateTatoo.
    /// </summary>
    public SkinnedMeshRenderer[] meshRenderers;
    /// <summary>
    /// Key for every Controller persistence call; values 1 to 4 also pick the sideways offset in
    /// the three placement methods, and any other value gives offset zero.
    /// </summary>
    public int familyNumber;
    /// <summary>
    /// Multiplied by Time.fixedDeltaTime to form velocity; doubled during high speed and cut to 60%
    /// right after unlock until the first stop.
    /// </summary>
    public float speed;
    public float normalModelYPos;
    /// <summary>
    /// Seconds after GoBackHome during which steering toward home is skipped; zero or less turns
    /// the window off.
    /// </summary>
    public float ignoreDirectionDelay;
    /// <summary>
    /// When false, Help returns false at once and the member never runs at targets.
    /// </summary>
    public bool isHelpful;

    /// <summary>
    /// Model local Y used while running; applied only when canFly is true.
    /// </summary>
    public float flyingModelYPos = 1.5f;
    public bool canFly = true;

    public GameObject miniMapGraphicPrefab;
    public Sprite miniMapIcon;

    /// <summary>
    /// Index into each renderer's materials array whose main texture is replaced by the tattoo.
    /// </summary>
    public int tatooMatIndex = 1;

    [HideInInspector]
    public FamilyMember dependendFamilyMember;

    private Transform myTransform;
    private Transform targetTransform;
    private Rigidbody myRigidBody;
    private Collider myCollider;

    private Constants.FamilyMemberState state;
    /// <summary>
    /// Saved only on first entry into ChangingDirection and restored by CheckInFront once the way
    /// ahead is clear.
    /// </summary>
    private Constants.FamilyMemberState prevState;
    private bool canHelp;
    private bool isGrounded;
    /// <summary>
    /// True from Help until ReturnBack; ReturnBack does nothing unless it is set.
    /// </summary>
    private bool isHelping;
    /// <summary>
    /// One-shot flag set by Help so the Attacking branch schedules ReturnBack once per attack.
    /// </summary>
    private bool canReturnBack;
    private bool isDead;
    private bool isIgnoringDirection;
    private bool isStartingSpeedReduced;
    /// <summary>
    /// While either flag is set, the WorkerFollowCollider triggers do not stop or restart
    /// following.
    /// </summary>
    private bool isGivingBirth;
    private bool isHowling;

    /// <summary>
    /// Accumulated while not grounded and reset on terrain or water contact; GetMoveDownValue reads
    /// it.
    /// </summary>
    private float inAirTime;
    /// <summary>
    /// Distance along the target's offset direction, always positive, used to place the run
    /// destination.
    /// </summary>
    private float posChangeVal;
    /// <summary>
    /// Local Y the model eases toward; it stays at the default 0 when canFly is false.
    /// </summary>
    private float targetModelYPos;
    /// <summary>
    /// Local direction offset from the target when set by Help; FollowPlayer stores the player's
    /// world position here instead.
    /// </summary>
    private Vector3 targetDirection;

    private Renderer childRenderer;

    private Animator modelAnimator;

    /// <summary>
    /// Speed saved by OnHighSpeedStart and put back by OnHighSpeedEnd.
    /// </summary>
    private float lastSpeed;
    /// <summary>
    /// Speed before the 60% cut in Unlock, restored by the first StopWhileFollowing afterward.
    /// </summary>
    private float normalSpeed;

    private bl_MiniMapItem mapItem;

    /// <summary>
    /// Update counter; RotateOnSlope casts only when it is a multiple of 5, so starting at 1 makes
    /// the first cast happen on the fifth frame.
    /// </summary>
    int raycastCount = 1;
    /// <summary>
    /// Seconds spent pressed against a frozen family member within 5 units; past 1 second this
    /// member stops.
    /// </summary>
    float collisionStayCount;

    // Use this for initialization
    void Start()
    {
        myTransform = transform;
        myRigidBody = GetComponent<Rigidbody>();

        modelAnimator = model.GetComponent<Animator>();
        myCollider = GetComponent<Collider>();

        // State starts Free, and BecomeIdle acts only when state is neither Free nor Dead, so the
        // BecomeIdle calls below leave state, trigger and constraints as they are.
        state = Constants.FamilyMemberState.kFamilyMemberFree;
        SetGroundedPos();

        // Three cases: already a friend, so it is placed with the player and registered; unlocked
        // but not yet befriended, so it gets a minimap icon to be found; locked, so it cannot
        // help.
        if (Controller.IsFamilyMemberUnlocked(familyNumber) && Controller.IsFamilyFriend(familyNumber))
        {
            // -5 puts it 5 units behind the player, shifted sideways by familyNumber, dropped by a
            // terrain-layer ray cast from 5 units above the player's height.
            PlaceAtBack(-5.0f, GameController.SharedController().player.transform.position.y + 5.0f);
            // Copies only the player's yaw so the member faces the same way, keeping its own pitch
            // and roll.
            myTransform.eulerAngles = new Vector3(myTransform.eulerAngles.x, GameController.SharedController().player.transform.localEulerAngles.y, myTransform.eulerAngles.z);

            canHelp = true;

            BecomeIdle(false, true);
            // Restores the persisted killed flag; while isDead is true FixedUpdate returns at once
            // and no velocity is set.
            isDead = Controller.IsFamilyMemberKilled(familyNumber);
            if (isDead == true)
            {
                modelAnimator.SetTrigger("Dead");
            }

            // Removes any minimap item component 0.25 s later.
            Invoke("HideMapIcon", 0.25f);

            // Unlock adds newly befriended members to this same list.
            GameController.SharedController().player.familyMembers.Add(this);
        }
        else if (Controller.IsFamilyMemberUnlocked(familyNumber))
        {
            CreateMiniMapItem();
        }
        else
        {
            canHelp = false;
            BecomeIdle(false, false);
        }

        isGrounded = true;
        isHelping = false;
        canReturnBack = false;

        // Help checks this renderer's visibility before teleporting a far member.
        childRenderer = GetComponentInChildren<Renderer>();

        if (speakSource)
        {
            // Starts at the stored SFX value; HandleAdjustVolume keeps it in step afterward.
            speakSource.volume = Controller.GetSFXValue();
        }

        // These three run 0.25 s later; OnDestroy removes the same handlers, and removing a
        // handler that was never added is harmless for C# events.
        Invoke("RegisterForVolumeEvents", 0.25f);
        Invoke("UpdateTexture", 0.25f);
        Invoke("UpdateTatoo", 0.25f);

    }

    void OnDestroy()
    {
        UnRegisterForEvents();
    }

    private void CheckForMiniQuestCompletionAtStart()
    {
        // Destroying the object also runs OnDestroy and its unsubscription.
        Destroy(gameObject);
    }

    private void RegisterForVolumeEvents()
    {
        GameController.SharedController().soundManager.AdjustVolume += HandleAdjustVolume;
        GameController.SharedController().player.onHighSpeedStart += OnHighSpeedStart;
        GameController.SharedController().player.onHighSpeedEnd += OnHighSpeedEnd;
    }

    private void UnRegisterForEvents()
    {
        GameController.SharedController().soundManager.AdjustVolume -= HandleAdjustVolume;
        GameController.SharedController().player.onHighSpeedStart -= OnHighSpeedStart;
        GameController.SharedController().player.onHighSpeedEnd -= OnHighSpeedEnd;
    }

    private void HandleAdjustVolume(float volume)
    {
        if (speakSource)
        {
            speakSource.volume = volume;
        }
    }

    private void OnHighSpeedStart()
    {
        // Saves the current speed and doubles it, e.g. 300 becomes 600 and OnHighSpeedEnd puts
        // back 300.
        lastSpeed = speed;
        speed *= 2.0f;
    }

    private void OnHighSpeedEnd()
    {
        speed = lastSpeed;
    }

    void Update()
    {
        RotateOnSlope();
        UpdateAirTime();
        // Each frame closes a share of the gap to targetModelYPos equal to deltaTime × 10, e.g.
        // about one sixth at 60 fps, so the model rises or lands smoothly.
        model.transform.localPosition = Vector3.Lerp(model.transform.localPosition, new Vector3(model.transform.localPosition.x, targetModelYPos, model.transform.localPosition.z), Time.deltaTime * 10.0f);

        if (state == Constants.FamilyMemberState.kFamilyMemberFollow)
        {
            // Facing the player here, combined with the forward velocity set in the Follow branch
            // of FixedUpdate, is what moves a follower toward the player.
            myTransform.LookAt(GameController.SharedController().player.transform.position);
        }
    }

    private void StartAttacking()
    {
        // Zeroes velocity, faces the target and halts the enemy before entering Attacking;
        // SetStateAndAnim then keeps Attacking until a forced change.
        myRigidBody.velocity = Vector3.zero;
        myTransform.LookAt(targetTransform);
        targetTransform.GetComponent<Enemy>().Stop();
        SetStateAndAnim(Constants.FamilyMemberState.kFamilyMemberAttacking);
        modelAnimator.SetTrigger("Attack");
        SetGroundedPos();
    }

    void FixedUpdate()
    {

        if (isDead == true)
        {
            return;
        }

        if (state == Constants.FamilyMemberState.kFamilyMemberRunning)
        {
            Vector3 newVelocity = Vector3.zero;
            // Destination is the target's position plus its local (x, y, 1) offset turned into
            // world space and scaled by posChangeVal, e.g. offset (0.5, 0) and posChangeVal 4 give
            // a point 2 units to the target's right and 4 ahead.
            Vector3 targetPos = targetTransform.position + targetTransform.TransformDirection(new Vector3(targetDirection.x, targetDirection.y, 1.0f)) * posChangeVal;

            float attackDistance = 5.0f;

            float distance = Vector3.Distance(targetPos, myTransform.position);
            // Within 5 units it attacks, within 10 it runs at 75% speed, otherwise full speed.
            if (distance < attackDistance)
            {
                StartAttacking();
            }
            else
            {
                Vector3 newDir = Vector3.Normalize(targetPos - myTransform.position);
                // Flattening Y limits steering to yaw, and Slerp by 5 × fixedDeltaTime turns
                // gradually rather than snapping.
                newDir.y = 0.0f;
                myTransform.forward = Vector3.Slerp(myTransform.forward, newDir, Time.fixedDeltaTime * 5.0f);
                if (distance < 10.0f)
                {
                    // E.g. speed 500 with a 0.02 s step gives 10 units/s, or 7.5 within 10 units
                    // of the destination.
                    newVelocity = myTransform.forward * speed * 0.75f * Time.fixedDeltaTime;
                }
                else
                {
                    newVelocity = myTransform.forward * speed * Time.fixedDeltaTime;
                }

                // Keeps the rigidbody's own vertical velocity so gravity and falling still work.
                newVelocity.y = myRigidBody.velocity.y;
                myRigidBody.velocity = newVelocity;
            }
        }
        else if (state == Constants.FamilyMemberState.kFamilyMemberAttacking)
        {
            // Schedules ReturnBack 6 s after the attack starts; CancelInvoke drops any earlier
            // pending call so only one is pending.
            if (canReturnBack == true)
            {
                canReturnBack = false;

                CancelInvoke("ReturnBack");
                Invoke("ReturnBack", 6.0f);
            }
            myRigidBody.velocity = Vector3.zero;
            // A target that is inactive or dead forces idle, because an unforced change cannot
            // leave Attacking.
            if (
                (targetTransform.gameObject.activeSelf == false) ||
                (targetTransform.GetComponent<Enemy>().State == Constants.EnemyState.kEnemyDead))
            {
                BecomeIdle(true);
            }
        }
        else if (state == Constants.FamilyMemberState.kFamilyMemberRunningBack)
        {

            Vector3 newVelocity = Vector3.zero;
            // Running back heads to the player's homeTransform and goes idle within 2 units.
            Vector3 targetPos = GameController.SharedController().player.homeTransform.position;

            float arriveDistance = 2.0f;

            float myDistance = Vector3.Distance(targetPos, myTransform.position);
            if (myDistance < arriveDistance)
            {
                BecomeIdle();
            }
            else
            {
                // During the ignore window the member keeps its current heading and only moves
                // forward.
                if (isIgnoringDirection == false)
                {
                    Vector3 newDir = Vector3.Normalize(targetPos - myTransform.position);
                    newDir.y = 0.0f;
                    myTransform.forward = Vector3.Slerp(myTransform.forward, newDir, Time.fixedDeltaTime * 5.0f);
                }
                newVelocity = myTransform.forward * speed * Time.fixedDeltaTime;

                newVelocity.y = myRigidBody.velocity.y;
                myRigidBody.velocity = newVelocity;
            }
        }
        else if (state == Constants.FamilyMemberState.kFamilyMemberChangingDirection)
        {
            // This state only watches the target; the sideways step itself is done by
            // ChangeDirection.
            if (targetTransform)
            {
                if (targetTransform.gameObject.activeSelf == false)
                {
                    BecomeIdle(true);
                }
                else
                {
                    bool isTargetDead = targetTransform.GetComponent<Enemy>().IsHealthZero;
                    if (isTargetDead == true)
                    {
                        BecomeIdle(true);
                    }
                }

            }
        }
        else if (state == Constants.FamilyMemberState.kFamilyMemberFollow)
        {
            Vector3 newVelocity = Vector3.zero;
            // Heading comes from the LookAt in Update, so this only pushes along forward while
            // keeping vertical velocity.
            newVelocity = myTransform.forward * speed * Time.fixedDeltaTime;

            newVelocity.y = myRigidBody.velocity.y;
            myRigidBody.velocity = newVelocity;
        }
    }

    void OnCollisionEnter(Collision other)
    {
        if (other.transform.CompareTag("Player"))
        {
            // Touching the player is how a free member gets unlocked.
            Unlock();
        }
        else if (other.gameObject.CompareTag("Terrain") || other.gameObject.CompareTag("Water"))
        {
            // Any terrain or water contact counts as grounded and resets the airborne timer.
            isGrounded = true;
            inAirTime = 0.0f;
        }
        else
        {
            Enemy enemy = other.gameObject.GetComponent<Enemy>();
            if (enemy)
            {
                if (state == Constants.FamilyMemberState.kFamilyMemberRunning)
                {
                    // Starts attacking only when the collided enemy has exactly the target's
                    // position and rotation, i.e. it is the target.
                    if (targetTransform.position == other.transform.position && targetTransform.eulerAngles == other.transform.eulerAngles)
                    {
                        StartAttacking();
                    }
                }
            }
        }
    }

    void OnCollisionStay(Collision other)
    {
        if (other.transform.CompareTag("Family"))
        {
            // Applies only while this member moves (rotation frozen, position free) and the other
            // is fully frozen, i.e. stopped.
            if (myRigidBody.constraints == RigidbodyConstraints.FreezeRotation &&
                other.gameObject.GetComponent<Rigidbody>().constraints == RigidbodyConstraints.FreezeAll)
            {
                float myDistance = Vector3.Distance(myTransform.position, other.transform.position);
                if (myDistance < 5.0f)
                {
                    // After more than 1 s of contact within 5 units, this member stops too and
                    // registers itself with the stopped one, so restarting that one restarts this
                    // one.
                    if (collisionStayCount > 1.0f)
                    {

                        StopWhileFollowing();
                        collisionStayCount = 0.0f;

                        other.gameObject.GetComponent<FamilyMember>().dependendFamilyMember = this;
                    }
                    else
                    {
                        // Inside a physics callback Time.deltaTime equals the fixed step, so this
                        // counts physics time.
                        collisionStayCount += Time.deltaTime;
                    }

                }
                else
                {
                    collisionStayCount = 0.0f;
                }
            }
        }
    }

    void OnCollisionExit(Collision other)
    {
        if (other.gameObject.CompareTag("Terrain") || other.gameObject.CompareTag("Water"))
        {
            // Leaving terrain or water starts the airborne timer in UpdateAirTime.
            isGrounded = false;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Entering the player's follow zone stops a following member unless it is giving birth or
        // howling.
        if (other.transform.CompareTag("WorkerFollowCollider") && state == Constants.FamilyMemberState.kFamilyMemberFollow && isGivingBirth == false && isHowling == false)
        {
            StopWhileFollowing();
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.transform.CompareTag("WorkerFollowCollider") && state == Constants.FamilyMemberState.kFamilyMemberFollow && isGivingBirth == false && isHowling == false)
        {
            // Leaving the zone restarts movement, and the dependant chain with it, and clears the
            // contact timer.
            StartAgainWhileFollowing();
            collisionStayCount = 0.0f;
        }
    }

    void OnTriggerStay(Collider other)
    {
        // Repeats the stop each physics step so a member still inside after a restart stops again.
        if (other.transform.CompareTag("WorkerFollowCollider") && state == Constants.FamilyMemberState.kFamilyMemberFollow && isGivingBirth == false && isHowling == false)
        {
            StopWhileFollowing();
        }
    }

    private void StopWhileFollowing()
    {
        // This trigger fires on every call; the block below runs only on the first call, while the
        // body is not yet fully frozen.
        modelAnimator.SetTrigger("Idle");

        if (myRigidBody.constraints != RigidbodyConstraints.FreezeAll)
        {
            myRigidBody.velocity = Vector3.zero;
            // FreezeAll pins the body in place even though the Follow branch in FixedUpdate keeps
            // setting velocity.
            myRigidBody.constraints = RigidbodyConstraints.FreezeAll;

            RaycastHit hit;
            // Snaps to the ground found by a terrain-layer ray cast from 2 units above, only if it
            // hits terrain or water.
            if (Physics.Raycast(myTransform.position + new Vector3(0.0f, 2.0f, 0.0f), Vector3.down, out hit, Mathf.Infinity, GameController.SharedController().player.terrainLayer))
            {
                if (hit.transform.tag.Equals("Terrain") || hit.transform.tag.Equals("Water"))
                {
                    myTransform.position = hit.point;
                }
            }

            modelAnimator.SetTrigger("Idle");
            SetGroundedPos();

            // Ends the post-unlock slow start, e.g. 240 back to 400.
            if (isStartingSpeedReduced == true)
            {
                isStartingSpeedReduced = false;
                speed = normalSpeed;
            }

        }
    }

    public void StartAgainWhileFollowing()
    {
        // Frees position again while keeping rotation frozen, so the Follow branch can move the
        // body.
        myRigidBody.constraints = RigidbodyConstraints.FreezeRotation;
        modelAnimator.SetTrigger("Run");
        SetFlyingPos();

        // Restarts the member queued behind this one, which in turn restarts its own, then clears
        // the link.
        if (dependendFamilyMember != null)
        {
            dependendFamilyMember.StartAgainWhileFollowing();
            dependendFamilyMember = null;
        }
    }

    private void SetFlyingPos()
    {
        if (canFly == true)
        {
            targetModelYPos = flyingModelYPos;
        }
    }

    private void SetGroundedPos()
    {
        if (canFly == true)
        {
            targetModelYPos = normalModelYPos;
        }
    }

    private void CheckInFront()
    {
        RaycastHit hit;

        // Casts from a quarter of the collider's height below its center, forward for 2 units.
        float heightChange = -myCollider.bounds.extents.y / 2.0f;

        bool hasHit = Physics.Raycast(new Vector3(myCollider.bounds.center.x, myCollider.bounds.center.y + heightChange, myCollider.bounds.center.z), transform.forward, out hit, 2.0f);

        if (hasHit == true)
        {
            if (hit.transform.GetComponent<Enemy>() == true || hit.transform.CompareTag("Tree"))
            {
                // Ignores hits on this member's own object.
                if (hit.transform.gameObject != this.gameObject)
                {
                    if (hit.transform.GetComponent<Enemy>())
                    {
                        if (hit.transform.GetComponent<Enemy>().State != Constants.EnemyState.kEnemyDead)
                        {
                            // A live enemy or a tree ahead makes the member step sideways.
                            ChangeDirection(hit);
                        }
                        else
                        {
                            // A dead enemy ahead means there is nothing to dodge, so the state
                            // saved before dodging comes back with its animation and model height.
                            state = prevState;
                            if (state == Constants.FamilyMemberState.kFamilyMemberFree)
                            {
                                SetStateAndAnim(state);
                                modelAnimator.SetTrigger("Idle");
                                SetGroundedPos();
                            }
                            else if (state == Constants.FamilyMemberState.kFamilyMemberAttacking)
                            {
                                SetStateAndAnim(state);
                                modelAnimator.SetTrigger("Attack");
                                SetGroundedPos();
                            }

                            // Then, if the real target is gone or dead, the member goes idle.
                            if (targetTransform.gameObject.activeSelf == false)
                            {
                                BecomeIdle(true);
                            }
                            else
                            {
                                bool isTargetDead = targetTransform.GetComponent<Enemy>().IsHealthZero;
                                if (isTargetDead == true)
                                {
                                    BecomeIdle(true);
                                }
                            }
                        }
                    }
                    else
                    {
                        ChangeDirection(hit);
                    }
                }
            }
        }
        else
        {
            // Nothing ahead ends the dodge and puts back the saved state.
            if (state == Constants.FamilyMemberState.kFamilyMemberChangingDirection)
            {
                state = prevState;
            }
            else if (targetTransform)
            {
                if (targetTransform.gameObject.activeSelf == false)
                {
                    BecomeIdle(true);
                }
                else
                {
                    bool isTargetDead = targetTransform.GetComponent<Enemy>().IsHealthZero;
                    if (isTargetDead == true)
                    {
                        BecomeIdle(true);
                    }
                }
            }
        }

    }

    private void ChangeDirection(RaycastHit hit)
    {
        // Saving prevState only on first entry keeps the state from before the dodge across
        // repeated calls.
        if (state != Constants.FamilyMemberState.kFamilyMemberChangingDirection)
        {
            prevState = state;
            state = Constants.FamilyMemberState.kFamilyMemberChangingDirection;
        }

        Vector3 hitPosition = myTransform.InverseTransformPoint(hit.transform.position);
        Vector3 changeDirection = Vector3.zero;
        // A positive local X means the obstacle is to the right, so the step goes left, and the
        // other way round.
        if (hitPosition.x > 0.0f)
        {
            changeDirection = -myTransform.right;
        }
        else
        {
            changeDirection = myTransform.right;
        }

        // Moves a share of one unit each call, e.g. deltaTime 1/60 gives about 0.083 units.
        myTransform.position = Vector3.Lerp(myTransform.position, myTransform.position + changeDirection, Time.deltaTime * 5.0f);
    }

    private void GoBackHome()
    {
        // Frees position before switching to RunningBack so velocity can move the body.
        myRigidBody.constraints = RigidbodyConstraints.FreezeRotation;
        myRigidBody.velocity = Vector3.zero;
        if (ignoreDirectionDelay > 0.0f)
        {
            isIgnoringDirection = true;
            Invoke("StopIgnoringDirection", ignoreDirectionDelay);
        }
        SetStateAndAnim(Constants.FamilyMemberState.kFamilyMemberRunningBack);
        modelAnimator.SetTrigger("Run");
        SetFlyingPos();
        HideMapIcon();
    }

    private void StopIgnoringDirection()
    {
        isIgnoringDirection = false;
    }

    public void HideMapIcon()
    {
        // Removes both the cached item and any other bl_MiniMapItem on the object.
        if (mapItem != null)
        {
            mapItem.DestroyItem(true);
            Destroy(mapItem);
        }

        if (GetComponent<bl_MiniMapItem>() != null)
        {
            GetComponent<bl_MiniMapItem>().DestroyItem(true);
            Destroy(GetComponent<bl_MiniMapItem>());
        }
    }

    private void CreateMiniMapItem()
    {
        // Without both a prefab and an icon no minimap item is created.
        if (miniMapGraphicPrefab != null && miniMapIcon != null)
        {
            mapItem = gameObject.AddComponent<bl_MiniMapItem>();

            mapItem.GraphicPrefab = miniMapGraphicPrefab;
            mapItem.Icon = miniMapIcon;
            mapItem.Size = 10.0f;
            mapItem.OffScreen = false;
            mapItem.isInteractable = false;
            mapItem.BorderOffScreen = 0.01f;
            mapItem.OffScreenSize = 10.0f;
            mapItem.m_Effect = ItemEffect.None;
        }
    }

    private float GetMoveDownValue()
    {
        // Returns -1 normally and -5 once airborne for more than 0.25 s, e.g. 0.3 s in the air
        // gives -5.
        float moveDownValue = -1.0f;
        if (inAirTime > 0.25f)
        {
            moveDownValue = -5.0f;
        }
        return moveDownValue;
    }

    private void UpdateAirTime()
    {
        if (!isGrounded)
        {
            inAirTime += Time.deltaTime;
        }
    }

    private void BecomeIdleAfterDelay()
    {
        modelAnimator.SetTrigger("Idle");
    }

    public void BecomeIdle(bool isForced = false, bool isStart = false)
    {
        // Free and Dead members are left as they are; isForced lets an attacking member become
        // Idle.
        if (state != Constants.FamilyMemberState.kFamilyMemberFree && state != Constants.FamilyMemberState.kFamilyMemberDead)
        {
            SetStateAndAnim(Constants.FamilyMemberState.kFamilyMemberIdle, isForced);
            modelAnimator.SetTrigger("Idle");
            SetGroundedPos();

            // Freezing everything pins the idle member; a second Idle trigger follows 0.25 s
            // later.
            myRigidBody.constraints = RigidbodyConstraints.FreezeAll;

            Invoke("BecomeIdleAfterDelay", 0.25f);
        }
    }

    public void Unlock()
    {
        if ((state == Constants.FamilyMemberState.kFamilyMemberFree) || (state == Constants.FamilyMemberState.kFamilyMemberFree))
        {
            // Befriending happens once: a member that can already help or is a stored friend is
            // skipped.
            if (canHelp == false && Controller.IsFamilyFriend(familyNumber) == false)
            {
                canHelp = true;
                UnlockOnly();

                normalSpeed = speed;
                // Starts at 60% speed, e.g. 400 becomes 240, until the first StopWhileFollowing
                // restores normalSpeed.
                speed = speed * 0.6f;
                isStartingSpeedReduced = true;

                GameController.SharedController().player.familyMembers.Add(this);
                FollowPlayer();
                Controller.MakeFamilyFriend(familyNumber);
                // Stops 0.2 s after it starts following.
                Invoke("StopWhileFollowing", 0.2f);
                HideMapIcon();
            }
        }
    }

    public void UnlockOnly()
    {
        // Controller reports whether this unlock completed the set, which shows the tip.
        bool areAllFound = Controller.UnlockFamilyMember(familyNumber);
        if (areAllFound == true)
        {
            GameController.SharedController().ShowTipText("All Family Members Found!", 3.0f);
        }
        CheckForQuestCompletion();
    }

    private void CheckForQuestCompletion()
    {
    }

    private void RotateOnSlope()
    {
        // Casts down only every fifth frame, for the full collider height, against the terrain
        // layer.
        if ((raycastCount % 5) == 0)
        {
            RaycastHit hit;

            Ray ray = new Ray(myCollider.bounds.center, Vector3.down);

            if (Physics.Raycast(ray, out hit, (myCollider.bounds.extents.y * 2.0f), (int)GameController.SharedController().player.terrainLayer) == true)
            {
                if (hit.transform.tag.Equals("Terrain") || hit.transform.tag.Equals("Water"))
                {
                    // Rotates the body so its up axis matches the ground normal, easing at 2 ×
                    // deltaTime.
                    Quaternion targetRotation = Quaternion.FromToRotation(transform.up, hit.normal) * myTransform.rotation;
                    targetRotation.eulerAngles = new Vector3(targetRotation.eulerAngles.x, targetRotation.eulerAngles.y, targetRotation.eulerAngles.z);
                    myTransform.rotation = Quaternion.Lerp(myTransform.rotation, targetRotation, Time.deltaTime * 2.0f);
                }
                else
                {
                    // Off terrain or water, or with no hit, the body is set upright and keeps only
                    // its yaw.
                    myTransform.localEulerAngles = new Vector3(0.0f, myTransform.localEulerAngles.y, 0.0f);
                }
            }
            else
            {
                myTransform.localEulerAngles = new Vector3(0.0f, myTransform.localEulerAngles.y, 0.0f);
            }
        }
        raycastCount += 1;
    }

    private void SetStateAndAnim(Constants.FamilyMemberState newState, bool isForcing = false)
    {
        // Dead is never left; Attacking is left only when forced; the same state is a no-op. E.g.
        // Attacking with an unforced Idle stays Attacking, forced becomes Idle. No animation is
        // set here.
        if (((state != newState) && (state != Constants.FamilyMemberState.kFamilyMemberDead) && (state != Constants.FamilyMemberState.kFamilyMemberAttacking)) ||
            (isForcing && (state != Constants.FamilyMemberState.kFamilyMemberDead)))
        {
            state = newState;
        }
    }

    private void KillMate()
    {
        // Unsubscribes first so the handler does not run again, then persists the death.
        UnRegisterDelegate();

        isDead = true;

        modelAnimator.SetTrigger("Dead");

        Controller.KillFamilyMember(familyNumber);

    }

    private void UnRegisterDelegate()
    {
        // A new delegate for the same method compares equal, so this removes the one
        // RegisterDelegate added.
        GameController.SharedController().MateKilled -= new GameController.MateDelegate(KillMate);
    }

    private void SetHelpingPosition()
    {
        float posDiff = 0.0f;

        // Sideways offsets −0.3 to 0.3 give each numbered member its own slot behind the player.
        switch (familyNumber)
        {
            case 1:
                posDiff = -0.3f;
                break;
            case 2:
                posDiff = -0.1f;
                break;
            case 3:
                posDiff = 0.1f;
                break;
            case 4:
                posDiff = 0.3f;
                break;
            default:
                break;
        }

        // Local point (offset, 0, −1) scaled by half of placementDifference, e.g. 20 gives (−3, 0,
        // −10) for member 1, turned into world space by the player's transform.
        Vector3 targetPosition = GameController.SharedController().player.transform.TransformPoint(new Vector3(posDiff, 0.0f, -1.0f) * GameController.SharedController().enemyGenerator.placementDifference * 0.5f);
        targetPosition.y = 200.0f;

        RaycastHit hit;
        // Casts down from Y 200 with no layer mask; on a miss the position does not change.
        if (Physics.Raycast(targetPosition, Vector3.down, out hit))
        {
            myTransform.position = hit.point;
        }
    }

    private void PlaceAtBack(float zPosDiff, float yPos)
    {
        float posDiff = 0.0f;

        switch (familyNumber)
        {
            case 4:
                posDiff = -2.0f;
                break;
            case 3:
                posDiff = -4.0f;
                break;
            case 2:
                posDiff = 2.0f;
                break;
            case 1:
                posDiff = 3.0f;
                break;
            default:
                break;
        }

        Transform playerTransform = GameController.SharedController().player.transform;

        // Negative zPosDiff places the member behind the player, positive in front; posDiff shifts
        // it sideways.
        Vector3 targetPosition = playerTransform.position + playerTransform.forward * zPosDiff + playerTransform.right * posDiff;
        targetPosition.y = yPos;

        RaycastHit hit;
        // Only the terrain layer can be hit; on a miss the member stays where it was.
        if (Physics.Raycast(targetPosition, Vector3.down, out hit, Mathf.Infinity, (int)GameController.SharedController().player.terrainLayer))
        {
            myTransform.position = hit.point;
        }
    }

    private void PlaceInFront(float zPosDiff, float yPos)
    {
        float posDiff = 0.0f;

        switch (familyNumber)
        {
            case 1:
                posDiff = -1.0f;
                break;
            case 2:
                posDiff = -4.0f;
                break;
            case 3:
                posDiff = 2.0f;
                break;
            case 4:
                posDiff = 4.0f;
                break;
            default:
                break;
        }

        Transform playerTransform = GameController.SharedController().player.transform;

        Vector3 targetPosition = playerTransform.position + playerTransform.forward * zPosDiff + playerTransform.right * posDiff;
        targetPosition.y = yPos;

        RaycastHit hit;
        // Unlike PlaceAtBack, this ray has no layer mask, so any collider below can be the landing
        // point.
        if (Physics.Raycast(targetPosition, Vector3.down, out hit))
        {
            myTransform.position = hit.point;
        }
    }

    public void FollowPlayer()
    {
        if (state != Constants.FamilyMemberState.kFamilyMemberDead && state != Constants.FamilyMemberState.kFamilyMemberFollow)
        {
            // Assigns state directly rather than through SetStateAndAnim, so this also leaves
            // Attacking, though never Dead.
            state = Constants.FamilyMemberState.kFamilyMemberFollow;
            targetDirection = GameController.SharedController().player.transform.position;

            // Fills in cached references when they are still null, so this works even if called
            // before Start.
            if (myTransform == null)
            {
                myTransform = transform;
            }
            if (modelAnimator == null)
            {
                modelAnimator = model.GetComponent<Animator>();
            }
            if (myRigidBody == null)
            {
                myRigidBody = GetComponent<Rigidbody>();
            }
            if (myCollider == null)
            {
                myCollider = GetComponent<Collider>();
            }

            float myDistance = Vector3.Distance(myTransform.position, targetDirection);
            // A member more than 20 units away and not visible is moved ahead of the player by a
            // fifth of placementDifference, dropped from 500 above.
            if (myDistance > 20.0f)
            {
                Renderer myRenderer = GetComponentInChildren<Renderer>();
                if (myRenderer)
                {
                    if (myRenderer.isVisible == false)
                    {
                        PlaceAtBack(GameController.SharedController().enemyGenerator.placementDifference / 5.0f, GameController.SharedController().player.transform.position.y + 500.0f);
                    }
                }
            }

            modelAnimator.SetTrigger("Run");

            // Frees position so the Follow branch of FixedUpdate can move it.
            myRigidBody.constraints = RigidbodyConstraints.FreezeRotation;
        }
    }

    public void Hunt()
    {
    }

    public void Stay()
    {
        BecomeIdle();
    }

    public bool CanHelp
    {
        get
        {
            return canHelp;
        }
    }

    public void ReturnBack()
    {
        // Only a member still helping goes back to following; it is scheduled 6 s after an attack
        // starts.
        if (isHelping == true)
        {
            isHelping = false;
            FollowPlayer();
        }
    }

    /// <summary>
    /// Returns true only when the member was teleported near the player; every other case,
    /// including refusal, returns false.
    /// </summary>
    public bool Help(float pChangeVal, Vector3 direction, Transform myTarget)
    {
        if (isHelpful == false)
        {
            return false;
        }

        bool isRepositioned = false;
        if (canHelp == true)
        {
            // Only Free, RunningBack or Follow members take the order; idle and attacking ones
            // ignore it.
            if (state == Constants.FamilyMemberState.kFamilyMemberFree || state == Constants.FamilyMemberState.kFamilyMemberRunningBack || state == Constants.FamilyMemberState.kFamilyMemberFollow)
            {
                myRigidBody.constraints = RigidbodyConstraints.FreezeRotation;
                // The sign is dropped, so the offset always points in the given direction.
                pChangeVal = Mathf.Abs(pChangeVal);

                posChangeVal = pChangeVal;

                float myDistance = Vector3.Distance(myTransform.position, GameController.SharedController().player.transform.position);
                // A helper more than 20 units away that its renderer shows as not visible is
                // teleported behind the player before running.
                if (myDistance > 20.0f)
                {
                    if (childRenderer)
                    {
                        if (childRenderer.isVisible == false)
                        {

                            isRepositioned = true;
                            SetHelpingPosition();

                        }
                    }
                }

                targetDirection = direction;
                targetTransform = myTarget;
                SetStateAndAnim(Constants.FamilyMemberState.kFamilyMemberRunning);
                modelAnimator.SetTrigger("Run");
                SetFlyingPos();
                isHelping = true;
                // Lets the Attacking branch schedule ReturnBack once.
                canReturnBack = true;
            }
        }
        return isRepositioned;
    }

    public void ApplyDamage()
    {
    }

    public void RegisterDelegate()
    {
        // Removing first keeps repeated calls from adding the handler twice.
        UnRegisterDelegate();
        GameController.SharedController().MateKilled += KillMate;
    }

    public void UpdateTexture()
    {
        int textureIndex = Controller.GetTextureIndex(familyNumber);
        for (int i = 0; i < meshRenderers.Length; i++)
        {
            // The stored index picks from characterEditor.mats, and every renderer in
            // meshRenderers gets the same material.
            meshRenderers[i].material = GameController.SharedController().characterEditor.mats[textureIndex];
        }
    }

    public void UpdateTatoo()
    {
        int tatooIndex = Controller.GetTatooIndex(familyNumber);
        for (int i = 0; i < meshRenderers.Length; i++)
        {
            // Replaces only the main texture of the material at tatooMatIndex on each renderer.
            meshRenderers[i].materials[tatooMatIndex].mainTexture = GameController.SharedController().characterEditor.tatooTextures[tatooIndex];
        }
    }

    public void PlaceInfrontOfPlayer()
    {
        if (Controller.IsFamilyMemberUnlocked(familyNumber) == true && Controller.IsFamilyFriend(familyNumber) == true)
        {
            // Only befriended members are placed: 2 units ahead of the player, dropped from 15
            // units above.
            PlaceInFront(2.0f, GameController.SharedController().player.transform.position.y + 15.0f);
            if (familyNumber == 1)
            {
                // Member 1 is handed to a FamilyBirth component, and disabling this behaviour
                // stops its Update and FixedUpdate.
                isGivingBirth = true;
                myTransform.LookAt(GameController.SharedController().player.transform);
                FamilyBirth birth = gameObject.AddComponent<FamilyBirth>();
                birth.Init(modelAnimator, myRigidBody);
                enabled = false;
            }
        }
    }

    public void StopBirth()
    {
        isGivingBirth = false;
    }

    public void Howl()
    {
        // While giving birth, howl requests are ignored.
        if (isGivingBirth == true)
        {
            return;
        }
        isHowling = true;
        modelAnimator.SetTrigger("Howl");
    }

    public void StopHowling()
    {
        // Ignored while giving birth, matching Howl.
        if (isGivingBirth == true)
        {
            return;
        }
        isHowling = false;
        modelAnimator.SetTrigger("Idle");
    }

    public bool IsHelping
    {
        get
        {
            return isHelping;
        }
    }

    public bool CanBeAttacked()
    {
        // Locked members and dead ones cannot be attacked.
        return ((Controller.IsFamilyMemberUnlocked(familyNumber) == true) && (isDead == false));

    }
}
