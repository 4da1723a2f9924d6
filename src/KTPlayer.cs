/*
 * Drives the player character: Move turns joystick input into a state, a rigidbody velocity and
 * animator parameters, and the collision and trigger handlers react to tagged water, roofs, lava,
 * pickups and edible targets. Update applies turning, high-fly height, model-height easing and the
 * idle fallback each frame, while FixedUpdate pushes the rigidbody from the same state field, so
 * SetState and Move decide what every other path may do. Jump, attack, drink, magic, high fly,
 * death and respawn only raise public Action events and leave the work to subscribers. Eating and
 * carrying share eatingEnemy, eatingObject, eatingMushroom and isPickingUpFood with the UI
 * buttons, so PrepareEatEnemy, the trigger handlers, EatComplete, PickedUpFood and DroppedFood
 * must keep those references and their event subscriptions in step. Audio sources are added to the
 * GameObject at Start and follow the sound manager's volume events.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class KTPlayer : MonoBehaviour
{
    /// <summary>
    /// Raised by Die with the killer id it was given; this class does no death handling of its own.
    /// </summary>
    public System.Action<int> onDeath;
    public System.Action onHighSpeedStart;
    public System.Action onHighSpeedEnd;
    public System.Action onJump;
    public System.Action onAttack;
    /// <summary>
    /// Receives the playEatSound flag passed to StartDrink.
    /// </summary>
    public System.Action<bool> onStartDrink;
    public System.Action onEndDrink;
    public System.Action onMagicInvincible;
    public System.Action onMagicFireball;
    public System.Action onMagicLightening;
    public System.Action onMagicFrostBall;
    public System.Action onMagicHealth;
    public System.Action onMagicPoison;
    public System.Action onMagicPlasma;
    public System.Action onMagicSuper;
    public System.Action onStartFeetBurn;
    public System.Action onEndFeetBurn;
    public System.Action onStartHighFly;
    public System.Action onEndHighFly;
    public System.Action onOnlineRespawn;
    public float attackRadius = 5f;
    /// <summary>
    /// Radius shared by CheckForNearbyEnemies, as a plain distance test, and CallFamilyMembers, as
    /// an overlap sphere around the collider centre.
    /// </summary>
    public float sphereRadius;
    /// <summary>
    /// Start overwrites this with the model's local y, so the inspector value is replaced before
    /// SetupInitialItems first uses it.
    /// </summary>
    public float groundedModelYPos = 0.04f;
    public float flyingModelYPos;
    public float attackModelYPos = 0.5f;
    public float deathModelYPos;
    /// <summary>
    /// Model local height targeted by SetGroundedPos while on water with canSwim set.
    /// </summary>
    public float swimmingYPos;
    /// <summary>
    /// World height floor that Update enforces only while isOnWater is true.
    /// </summary>
    public float minYPos;
    public bool canFly;
    public bool canChangeModelPosForSwim;
    public bool canSwim;
    public bool changeSwimPosForCub;
    public bool canChangeModelPosOnDeath;
    public bool canHighFly;
    public float highFlyingYAddPos = 45f;
    public bool canFlyOnWalk;
    /// <summary>
    /// Fixed volume for the running and flying loop; volume changes only switch it between this
    /// value and zero.
    /// </summary>
    public float runningVolume = 0.2f;
    public GameObject model;    

    public LayerMask terrainLayer;
    public LayerMask enemyLayer;
    public LayerMask onlineEnemyLayer;

    AudioClip[] startingClip;
    AudioClip[] callClips;
    AudioClip[] attackingClip;
    AudioClip[] randomSoundClip;
    AudioClip runningClip;
    AudioClip deathClip;
    AudioClip jumpClip;
    AudioClip flyingClip;    
    AudioClip swimmingClip;
    AudioClip eatingClip;
    AudioClip foodPickUpClip;
    AudioClip foodDropClip;
    AudioClip fireClip;
    public MagicBall fireballPrefab;
    public MagicBall iceballPrefab;
    public Transform throwHandTransform;
    public RagdollSwitcher ragdollSwitcher;
    public Transform homeTransform;
    public Transform faceTransform;
    public Renderer[] myRenderer;
    /// <summary>
    /// Slot in each renderer's materials array whose main texture UpdateTatoo replaces.
    /// </summary>
    public int tatooMatIndex = 1;
    public GameObject effectHitTarget;
    [HideInInspector]
    public List<FamilyMember> familyMembers = new List<FamilyMember>();
    public Transform foodPickupLocation;
    public Transform foodDropLocation;
    public PlayerSpawnPoint[] spawnPoints;

    private Transform myTransform;
    private Rigidbody myRigidBody;
    /// <summary>
    /// Single state value read by Update, DoPhysics, Look and most actions; SetState guards
    /// changes, but Move and OnCollisionEnter assign it directly and so skip those guards.
    /// </summary>
    private Constants.PlayerState state;
    /// <summary>
    /// Joystick vector: x turns the body in Update, y is the forward speed DoPhysics applies,
    /// possibly doubled by Move during a double run.
    /// </summary>
    private Vector2 movingVec;
    private Vector3 startingPos;
    private Vector3 startingAngles;
    /// <summary>
    /// Move ignores all input until CameraRotationComplete sets this.
    /// </summary>
    private bool isCameraRotationComplete;
    [HideInInspector]
    public bool isOnWater;
    [HideInInspector]
    public bool isHighFlying;
    [HideInInspector]
    public bool isInAir;
    [HideInInspector]
    public bool isInvincible;
    private bool isDoubleRun;
    [HideInInspector]
    public bool isDrinking;
    private bool isEating;
    private bool isHowling;
    /// <summary>
    /// Set with highFlyingRoofPosY when a roof is hit during a high fly, so Update holds that
    /// height instead of climbing to highFlyingYPos.
    /// </summary>
    private bool isStoppedByRoof;
    /// <summary>
    /// True while food is carried; it stops trigger exits from releasing the carried reference and
    /// makes OnTriggerEnter ignore new mushrooms.
    /// </summary>
    private bool isPickingUpFood;
    [HideInInspector]
    public bool isControllable = true;
    [HideInInspector]
    public bool isSecondAttack;
    [HideInInspector]
    public float targetModelYPos;
    [HideInInspector]
    public int damageValue;
    private float myScale;
    [HideInInspector]
    public float highFlyingYPos;
    /// <summary>
    /// Height at which a roof stopped a high fly; -1 marks that no roof is in contact.
    /// </summary>
    private float highFlyingRoofPosY = -1f;

    /// <summary>
    /// Enemy the player turns to face in Look; only one at a time, claimed with MakeLookAt and
    /// released with StopLookAt.
    /// </summary>
    private Enemy rotationTargetEnemy;

    private AudioSource attackSource;
    private AudioSource runningSource;
    private AudioSource startingSource;
    private AudioSource jumpSource;
    private AudioSource eatingSource;
    private AudioSource foodPickDropSource;
    private AudioSource fireSource;    
    private Collider myCollider;
    private Animator modelAnimator;

    [HideInInspector]
    public Water water;
    private bool isCub;
    private bool canLimitEnemyArea;

    [HideInInspector]
    public Enemy eatingEnemy;
    Mushroom eatingMushroom;
    GameObject eatingObject;

    public bool canEditBaby;
    [HideInInspector]
    public Cub cub;
    [HideInInspector]
    public Material normalMat;
    public Material invincibilityMat;
    public GameObject breathFireObj;
    public ShootParticleEffect plasmaEffectPrefab;
    public ShootParticleEffect poisonEffectPrefab;
    public ShootParticleEffect superEffectTransform;

    /// <summary>
    /// Loads every clip once, before Start builds audio sources from them.
    /// </summary>
    void Awake()
    {
        // Clips are ordered by the number left after removing the prefix from each name, so
        // Player-Start3 sorts as 3 and int.Parse throws if a clip in the folder carries any other
        // text in its name.
        startingClip = Resources.LoadAll<AudioClip>("Sounds/Start").OrderBy(t => int.Parse(t.name.Replace("Player-Start", string.Empty))).ToArray();
        callClips = Resources.LoadAll<AudioClip>("Sounds/Call").OrderBy(t => int.Parse(t.name.Replace("Player-Call-Sound_", string.Empty))).ToArray();
        attackingClip = Resources.LoadAll<AudioClip>("Sounds/Attack").OrderBy(t => int.Parse(t.name.Replace("Player-Attack", string.Empty))).ToArray();
        randomSoundClip = Resources.LoadAll<AudioClip>("Sounds/Start").OrderBy(t => int.Parse(t.name.Replace("Player-Start", string.Empty))).ToArray();
        runningClip = Resources.Load<AudioClip>("Sounds/PlayerRunning");
        deathClip = Resources.Load<AudioClip>("Sounds/Player-Death");
        jumpClip = Resources.Load<AudioClip>("Sounds/Player-Jump");
        flyingClip = Resources.Load<AudioClip>("Sounds/Player-Flying");
        swimmingClip = Resources.Load<AudioClip>("Sounds/Player-Swim");
        eatingClip = Resources.Load<AudioClip>("Sounds/Player-Eat-Sound");
        foodPickUpClip = Resources.Load<AudioClip>("Sounds/Player-Food-Pickup");
        foodDropClip = Resources.Load<AudioClip>("Sounds/Player-Food-Drop");
        fireClip = Resources.Load<AudioClip>("Sounds/Player-Fire-Sound");
    }

    void Start()
    {
        // The animator lives on the child model, not on this object, so every animation call in
        // the class goes through model.
        modelAnimator = model.GetComponent<Animator>();
        if (ragdollSwitcher)
        {
            ragdollSwitcher.EnableRagdoll(false);
        }
        // Runs after a 0.2 s delay; SetHomeMiniMapObj has an empty body.
        Invoke("SetHomeMiniMapObj", 0.2f);
        // myTransform is cached before SetStartingPosition and SetupInitialItems, which both move
        // or scale through it.
        myTransform = transform;

        myRigidBody = GetComponent<Rigidbody>();
        isCameraRotationComplete = false;
        SetupAudioSources();
        UpdateDamageValue();
        // The attack value from Controller is capped at 200; a stored 250 becomes 200, while 150
        // is kept.
        if (damageValue > 200)
        {
            damageValue = 200;
        }
        
        myCollider = GetComponent<Collider>();
        // Captures the model's authored height as the grounded target before SetupInitialItems
        // calls SetGroundedPos with it.
        groundedModelYPos = model.transform.localPosition.y;
        
        // Subscribes to volume changes after a 0.25 s delay; OnDestroy removes the same handler.
        Invoke("RegisterForVolumeEvents", 0.25f);
        if (!isCub)
        {
            SetStartingPosition();
        }

        SetupInitialItems();

        // Camera follow speed grows with player size: scale 1.1 gives speed 4.4, the 1.25 cap
        // gives 5.
        Camera.main.GetComponent<CameraLookAt>().SetSpeed(myScale * 4f);
        
    }

    /// <summary>
    /// Resets per-life state, records the current pose as the home pose that
    /// MovePlayerToHomePosition restores, and sizes the player from the stored level.
    /// </summary>
    public void SetupInitialItems()
    {
        state = Constants.PlayerState.kPlayerIdle;
        movingVec = Vector2.zero;
        startingPos = myTransform.position;
        startingAngles = myTransform.eulerAngles;
        rotationTargetEnemy = null;
        IncreaseDrag();
        // Passing false means the grounded target is set only for characters that can fly, swim or
        // change model height, as SetGroundedPos allows.
        SetGroundedPos(false);

        int level = Controller.GetLevel();
        // Scale grows by 0.0125 per level above 1 and is capped at 1.25: level 1 gives 1, level 9
        // gives 1.1, level 21 and above give 1.25.
        myScale = 1f + ((level - 1) * 0.0125f);
        if (myScale > 1.25f)
        {
            myScale = 1.25f;
        }
        myTransform.localScale = Vector3.one * myScale;
        
    }

    void OnDestroy()
    {        
        UnRegisterForVolumeEvents();
    }

    void RegisterForVolumeEvents()
    {
        GameController.SharedController().soundManager.AdjustVolume += HandleAdjustVolume;
    }

    void UnRegisterForVolumeEvents()
    {
        GameController.SharedController().soundManager.AdjustVolume -= HandleAdjustVolume;
    }
    

    void SetHomeMiniMapObj()
    {
    }

    /// <summary>
    /// Offline only: picks a random GameController spawn point, then drops onto terrain with a ray
    /// cast down from 10 units above it; if the ray misses, the spawn point's own position is kept.
    /// </summary>
    void SetStartingPosition()
    {
        if (Controller.gameModeType == GameModeType.kOffline)
        {
            // Random.Range with int bounds excludes the upper bound, so every index is a valid
            // spawn point.
            int ind = UnityEngine.Random.Range(0, GameController.SharedController().spawnPoints.Length);
            Transform t = GameController.SharedController().spawnPoints[ind].transform;
            myTransform.position = t.position;

            RaycastHit hit;
            if (Physics.Raycast(myTransform.position + new Vector3(0f, 10f, 0f), Vector3.down, out hit, Mathf.Infinity, terrainLayer.value))
            {
                myTransform.position = hit.point;
            }
        }
    }

    /// <summary>
    /// Applies a new sound-effect volume to each source that exists; the null checks matter because
    /// startingSource is only created once SetupStartingSound has run.
    /// </summary>
    void HandleAdjustVolume(float volume)
    {
        if (attackSource)
        {
            attackSource.volume = volume;
        }

        if (startingSource)
        {
            startingSource.volume = volume;
        }

        // The running loop is never scaled by the volume: any nonzero volume sets it to
        // runningVolume, zero mutes it.
        if (runningSource)
        {
            if (volume == 0f)
            {
                runningSource.volume = 0f;
            }
            else
            {
                runningSource.volume = runningVolume;
            }
        }

        if (eatingSource)
        {
            eatingSource.volume = volume;
        }

        if (foodPickDropSource)
        {
            foodPickDropSource.volume = volume;
        }

        if (jumpSource)
        {
            jumpSource.volume = volume;
        }

        if (fireSource)
        {
            fireSource.volume = volume;
        }
    }

    void Update()
    {
        if (isControllable)
        {
            if (state == Constants.PlayerState.kPlayerRunning || state == Constants.PlayerState.kPlayerWalking)
            {
                // Turns movingVec.x times 2 degrees per second; x = 30 turns the body 60 degrees
                // per second.
                myTransform.Rotate(0, movingVec.x * Time.deltaTime * 2, 0);
                if (state == Constants.PlayerState.kPlayerRunning)
                {
                    if (isHighFlying)
                    {
                        // While running during a high fly, height eases toward highFlyingYPos, or
                        // toward the roof height if a roof stopped the climb; a Lerp factor of
                        // deltaTime closes that fraction of the gap each frame.
                        float posY = highFlyingYPos;
                        if (isStoppedByRoof)
                        {
                            posY = highFlyingRoofPosY;
                        }
                        myTransform.localPosition = Vector3.Lerp(myTransform.localPosition, new Vector3(myTransform.localPosition.x, posY, myTransform.localPosition.z), Time.deltaTime);
                    }
                }
            }
            
            Look();

            RotateOnSlope();
        }

        // Only characters whose model height can change ease toward targetModelYPos, at rate 10;
        // for others the model keeps its local position.
        if (canFly || canChangeModelPosForSwim || (isCub && changeSwimPosForCub))
        {
            model.transform.localPosition = Vector3.Lerp(model.transform.localPosition, new Vector3(model.transform.localPosition.x, targetModelYPos, model.transform.localPosition.z), Time.deltaTime * 10f);            
        }

        if (state != Constants.PlayerState.kPlayerDead)
        {
            if (isControllable)
            {
                // Animator speed parameters are only fed while controllable, so an uncontrolled
                // player keeps the last values.
                modelAnimator.SetFloat("SpeedY", movingVec.y);
                modelAnimator.SetFloat("SpeedX", movingVec.x);
            }            
                        
            if (canSwim)
            {
                if (modelAnimator.GetBool("IsInWater") != isOnWater)
                {
                    modelAnimator.SetBool("IsInWater", isOnWater);
                }
            }

            // Stick values within [0, 1) on both axes count as no input and drop to idle, unless
            // jumping or breathing fire; a negative x or y keeps the current state, and SetState's
            // guards still apply.
            if (movingVec.y < 1f && movingVec.x < 1f && movingVec.y >= 0f && movingVec.x >= 0f && state != Constants.PlayerState.kPlayerJumping && state != Constants.PlayerState.kBreathFire)
            {
                SetState(Constants.PlayerState.kPlayerIdle);
            }
        }

        Vector3 pos = myTransform.position;
        // Clamps the body to minYPos only while on water, so the player cannot sink below the
        // surface level.
        if (pos.y < minYPos && isOnWater)
        {
            myTransform.position = new Vector3(myTransform.position.x, minYPos, myTransform.position.z);
        }
    }

    void FixedUpdate()
    {
        DoPhysics();        
    }

    /// <summary>
    /// Landing on Terrain or Water ends jumps and in-air states before the water-specific handling
    /// below runs.
    /// </summary>
    void OnCollisionEnter(Collision other)
    {
        if (other.gameObject.CompareTag("Terrain") || other.gameObject.CompareTag("Water"))
        {
            // JumpingDown simply returns to idle; Jumping also drops the JumpComplete subscription
            // so it cannot fire after landing, then forces idle with its animation.
            if (state == Constants.PlayerState.kPlayerJumpingDown)
            {
                state = Constants.PlayerState.kPlayerIdle;
            }
            else if (state == Constants.PlayerState.kPlayerJumping)
            {
                model.GetComponent<PlayerModel>().onJumpComplete -= JumpComplete;
                state = Constants.PlayerState.kPlayerIdle;
                modelAnimator.SetTrigger("Idle");
                BecomeIdle(true);
            }            

            // A high-fly-capable player who touches ground while in the air but not high flying is
            // landed and forced idle.
            if (isInAir)
            {
                if (!isHighFlying && canHighFly)
                {
                    isInAir = false;
                    modelAnimator.SetBool("IsInAir", false);
                    modelAnimator.SetTrigger("Idle");
                    BecomeIdle(true);
                }                
            }

            // Water contact switches to swimming height, keeps the Water component if the collider
            // has one, and shows the drink button only for the local player, offline or owning the
            // photon view.
            if (other.gameObject.CompareTag("Water"))
            {
                isOnWater = true;
                SetGroundedPos();

                if (other.gameObject.GetComponent<Water>())
                {
                    water = other.gameObject.GetComponent<Water>();
                }
                bool showDrinkButton = true;
                if (Controller.gameModeType == GameModeType.kOffline)
                {
                    GameController.SharedController().uiController.ShowDrinkButton(showDrinkButton);
                }
                else if (GetComponent<NetworkCharacter>().photonView.isMine)
                {
                    GameController.SharedController().uiController.ShowDrinkButton(showDrinkButton);
                }
            }            
        }
        else if (other.gameObject.CompareTag("SpecialEffect"))
        {
            // SpecialEffect hits cost 10 health when alive and not invincible, and only while
            // Constants.canAttack allows attacks.
            if (state != Constants.PlayerState.kPlayerDead && !isInvincible)
            {
                if (Constants.canAttack)
                {
                    ApplyDamage(10);
                }
            }
        }
        else if (other.gameObject.CompareTag("Roof"))
        {
            // A roof touched during a high fly freezes the target height at the current local y,
            // which Update then holds.
            if (isInAir && isHighFlying && canHighFly)
            {
                highFlyingRoofPosY = myTransform.localPosition.y;
                isStoppedByRoof = true;
            }
        }
        else if (other.gameObject.CompareTag("Nymph"))
        {
            other.gameObject.GetComponent<Nymph>().PickUp();
        }
        else if (other.gameObject.CompareTag("Lava"))
        {
            if (onStartFeetBurn != null)
            {
                onStartFeetBurn();
            }
        }
    }

    void OnCollisionExit(Collision other)
    {
        if (other.gameObject.CompareTag("Water"))
        {
            // Leaving water hides the drink button for the local player, forgets the Water and
            // restores the grounded height.
            bool showDrinkButton = false;
            if (Controller.gameModeType == GameModeType.kOffline)
            {
                GameController.SharedController().uiController.ShowDrinkButton(showDrinkButton);
            }
            else if (GetComponent<NetworkCharacter>().photonView.isMine)
            {
                GameController.SharedController().uiController.ShowDrinkButton(showDrinkButton);
            }
            isOnWater = false;
            water = null;
            SetGroundedPos();
        }
        else if (other.gameObject.CompareTag("Roof"))
        {
            // The roof cap is cleared only while still in the air; leaving a roof on the ground
            // keeps the earlier values.
            if (isInAir && canHighFly)
            {
                isStoppedByRoof = false;
                highFlyingRoofPosY = -1f;
            }
        }
        else if (other.gameObject.CompareTag("Lava"))
        {
            if (onEndFeetBurn != null)
            {
                onEndFeetBurn();
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("CaveEnter"))
        {
            // Cave triggers tell the enemy generator whether the player is inside a cave.
            GameController.SharedController().enemyGenerator.IsInCave = true;
        }
        else if (other.CompareTag("CaveExit"))
        {
            GameController.SharedController().enemyGenerator.IsInCave = false;
        }
        else if (other.CompareTag("WiseCat"))
        {
            other.gameObject.GetComponent<WiseObject>().PresentTip();
        }
        else if (other.CompareTag("Book"))
        {
            other.gameObject.GetComponent<Book>().PickUp();
        }
        else if (other.CompareTag("OtherMagicItem"))
        {
            other.gameObject.GetComponent<OtherMagicItem>().PickUp();
        }        
        else if (other.CompareTag("EatEnemy") && other.gameObject.GetComponent<EnemyEatTransform>() && eatingObject == null
            && eatingEnemy == null)
        {
            PrepareEatEnemy(other.GetComponent<Enemy>());
        }
        else if (other.gameObject.CompareTag("Mushroom"))
        {
            // A Mushroom-tagged food object is claimed only when not carrying food, only by the
            // local player and only if nothing is already being eaten; subscribing to onFoodEaten
            // lets consumption from elsewhere clear eatingObject.
            if (!isPickingUpFood)
            {
                if (Controller.gameModeType == GameModeType.kOffline
                    || (Controller.gameModeType == GameModeType.kOnline && GetComponent<NetworkCharacter>().photonView.isMine))
                {
                    if (eatingObject == null && eatingEnemy == null)
                    {
                        eatingObject = other.gameObject;
                        eatingObject.GetComponent<Food>().onFoodEaten += OnFoodEaten;
                        GameController.SharedController().uiController.ShowEatButton(true);
                        GameController.SharedController().uiController.ShowPickUpButton(true);
                        GameController.SharedController().uiController.ShowDropDownButton(false);
                        if (Controller.gameModeType == GameModeType.kOnline)
                        {
                            // Online, ownership of the claimed food is requested so this player
                            // can act on it.
                            eatingObject.GetComponent<Food>().RequestOwnership();
                        }
                    }
                }
            }
        }
        else if (other.CompareTag("EnemyArea"))
        {
            // Only a non-cub player with canLimitEnemyArea turns enemy placement on and off
            // through these area triggers.
            if (canLimitEnemyArea && !isCub)
            {
                GameController.SharedController().enemyGenerator.CanPlaceEnemies = true;
            }
        }
        else if (other.CompareTag("Chest"))
        {
            other.GetComponent<Chest>().PickUp();
        }
        else if (other.CompareTag("Gem"))
        {
            other.GetComponent<Gem>().PickUp();
        }
        else if (other.CompareTag("Bonfire"))
        {
            other.GetComponent<Bonfire>().TouchBoneFire();
        }
        else if (other.CompareTag("SurpriseObject"))
        {
            other.GetComponent<SurpriseObject>().Collect();
        }
    }

    void OnTriggerExit(Collider other)
    {               
        if (other.CompareTag("EatEnemy") && other.gameObject.GetComponent<EnemyEatTransform>())
        {
            if (Controller.gameModeType == GameModeType.kOffline
                || (Controller.gameModeType == GameModeType.kOnline && GetComponent<NetworkCharacter>().photonView.isMine))
            {
                var enemy = other.GetComponent<Enemy>();
                // With isComplete false, EatComplete only hides the eat and pickup buttons and
                // clears eatingMushroom; nothing is eaten.
                EatComplete(false, enemy);
                // The held enemy survives the exit while carried, and is released only when it is
                // the enemy whose trigger was left.
                if (eatingEnemy != null && !isPickingUpFood)
                {
                    if (eatingEnemy == enemy)
                    {
                        eatingEnemy.onRemoveFromScene -= OnRemoveEatingEnemyFromScene;
                        eatingEnemy = null;
                    }
                }

                GameController.SharedController().uiController.ShowEatButton(false);
                GameController.SharedController().uiController.ShowPickUpButton(false);
            }
        }

        if (other.CompareTag("EnemyArea"))
        {
            if (canLimitEnemyArea && !isCub)
            {
                GameController.SharedController().enemyGenerator.CanPlaceEnemies = false;
            }
        }

        if (other.gameObject.CompareTag("Mushroom"))
        {
            // A carried food object keeps its reference when its trigger is left; otherwise it is
            // unsubscribed and released.
            if (eatingObject != null)
            {
                if (!isPickingUpFood)
                {
                    if (eatingObject != null)
                    {
                        eatingObject.GetComponent<Food>().onFoodEaten -= OnFoodEaten;
                    }

                    eatingObject = null;
                    GameController.SharedController().uiController.ShowEatButton(false);
                    GameController.SharedController().uiController.ShowPickUpButton(false);
                }                
            }
        }
    }

    /// <summary>
    /// Retries every physics step, so an edible enemy already inside the trigger is claimed as soon
    /// as the previous one is released.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("EatEnemy") && other.gameObject.GetComponent<EnemyEatTransform>()
            && eatingObject == null && eatingEnemy == null)
        {
            PrepareEatEnemy(other.GetComponent<Enemy>());
        }
    }

    /// <summary>
    /// Matches the removed enemy to the held one by equal position; on a match the local player
    /// hides the eat UI, releases the enemy eat, unsubscribes, marks the enemy edible again and
    /// clears the reference.
    /// </summary>
    void OnRemoveEatingEnemyFromScene(Enemy enemy)
    {
        if (enemy.transform.position == eatingEnemy.transform.position)
        {
            if (Controller.gameModeType == GameModeType.kOffline
                || (Controller.gameModeType == GameModeType.kOnline && GetComponent<NetworkCharacter>().photonView.isMine))
            {
                GameController.SharedController().uiController.ShowEatButton(false);
                GameController.SharedController().uiController.ShowPickUpButton(false);
                GameController.SharedController().uiController.EnemyEatReleased();
                eatingEnemy.onRemoveFromScene -= OnRemoveEatingEnemyFromScene;
                SetEatingEnemyBeEaten(true);
                eatingEnemy = null;
            }
        }
    }

    /// <summary>
    /// Handler for Food.onFoodEaten: unsubscribes and clears eatingObject, which is why the null
    /// checks in Eat, EatComplete and DroppedFood can skip their own unsubscribe.
    /// </summary>
    void OnFoodEaten()
    {
        if (eatingObject != null)
        {
            eatingObject.GetComponent<Food>().onFoodEaten -= OnFoodEaten;
        }
        eatingObject = null;
        GameController.SharedController().uiController.ShowEatButton(false);
        GameController.SharedController().uiController.ShowPickUpButton(false);
        GameController.SharedController().uiController.ShowDropDownButton(false);
    }

    /// <summary>
    /// Returns true whenever eatingEnemy was null on entry, whether or not this enemy was taken,
    /// and false only when one is already held. Online the enemy is taken only by the owning player
    /// and only if CanBeEaten allows; offline the pickup button is shown too.
    /// </summary>
    public bool PrepareEatEnemy(Enemy enemy)
    {
        if (eatingEnemy == null)
        {
            if (Controller.gameModeType == GameModeType.kOffline 
                || (Controller.gameModeType == GameModeType.kOnline && GetComponent<NetworkCharacter>().photonView.isMine
                && enemy.GetComponent<EnemyEatTransform>().CanBeEaten()))
            {
                eatingEnemy = enemy;
                eatingEnemy.onRemoveFromScene += OnRemoveEatingEnemyFromScene;

                GameController.SharedController().uiController.ShowEatButton(true);
                if (Controller.gameModeType == GameModeType.kOffline)
                {
                    GameController.SharedController().uiController.ShowPickUpButton(true);
                    GameController.SharedController().uiController.ShowDropDownButton(false);
                }                
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// The first mushroom wins; later calls are ignored until EatComplete clears eatingMushroom.
    /// The eat button shows only for the local player.
    /// </summary>
    public void PrepareToEat(Mushroom mushroom)
    {
        if (eatingMushroom == null)
        {
            eatingMushroom = mushroom;
            if (Controller.gameModeType == GameModeType.kOffline
                || (Controller.gameModeType == GameModeType.kOnline && GetComponent<NetworkCharacter>().photonView.isMine))
            {
                GameController.SharedController().uiController.ShowEatButton(true);
                GameController.SharedController().uiController.ShowPickUpButton(false);
                GameController.SharedController().uiController.ShowDropDownButton(false);
            }            
        }
    }

    /// <summary>
    /// Online only: tells other players whether the held enemy may be eaten; it is set false while
    /// carried and true once dropped or removed.
    /// </summary>
    public void SetEatingEnemyBeEaten(bool canBeEaten)
    {
        if (eatingEnemy != null && Controller.gameModeType == GameModeType.kOnline)
        {
            eatingEnemy.GetComponent<EnemyEatTransform>().SetCanBeEaten(canBeEaten);
        }
    }

    /// <summary>
    /// Asks the held enemy's NetworkEnemy, if it has one, to check and request ownership.
    /// </summary>
    public void CheckForOwnershipForOnlineGame()
    {
        if (eatingEnemy != null)
        {
            if (eatingEnemy.GetComponent<NetworkEnemy>())
            {
                eatingEnemy.GetComponent<NetworkEnemy>().CheckAndRequestOwnership();                
            }
        }
    }

    /// <summary>
    /// Builds the looping eating and running sources and the one-shot attack, food, jump and fire
    /// sources; callClips must not be empty. startingSource is created later by SetupStartingSound.
    /// </summary>
    void SetupAudioSources()
    {
        float sfxVal = Controller.GetSFXValue();

        attackSource = GetAudioSource(callClips[0], sfxVal);
        eatingSource = GetAudioSource(eatingClip, sfxVal, true);
        foodPickDropSource = GetAudioSource(foodDropClip, sfxVal);

        // A muted setting gives a silent running loop; any other value starts it at runningVolume
        // rather than the effect volume.
        if (sfxVal == 0f)
        {
            runningSource = GetAudioSource(runningClip, 0f, true);
        }
        else
        {
            runningSource = GetAudioSource(runningClip, runningVolume, true);
        }
        jumpSource = GetAudioSource(jumpClip, sfxVal);
        fireSource = GetAudioSource(fireClip, sfxVal);
    }

    void PlayStartingSource()
    {
        // Controller picks the clip index given the clip count.
        startingSource.clip = startingClip[Controller.GetStartClipIndex(startingClip.Length)];
        startingSource.volume = Controller.GetSFXValue();
        startingSource.Play();
    }

    void PlayRandomSound()
    {
        startingSource.clip = randomSoundClip[Controller.GetStartClipIndex(randomSoundClip.Length)];
        startingSource.volume = Controller.GetSFXValue();
        startingSource.Play();
    }

    /// <summary>
    /// Coroutine: after half a second creates startingSource, plays a start clip, then plays a
    /// random clip every 30 s through InvokeRepeating.
    /// </summary>
    public IEnumerator SetupStartingSound()
    {
        yield return new WaitForSeconds(0.5f);

        startingSource = GetAudioSource(startingClip[0], Controller.GetSFXValue());
        PlayStartingSource();

        InvokeRepeating("PlayRandomSound", 30f, 30f);
    }

    /// <summary>
    /// Each call adds a new AudioSource component to this object with linear rolloff;
    /// PlayDeathSound destroys its own source after the clip, the others live with the object.
    /// </summary>
    AudioSource GetAudioSource(AudioClip clip, float volume, bool loop = false)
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
    /// Picks swim height when on water with canSwim, unless forced, and grounded height otherwise;
    /// characters with none of the flags keep their target unless forced. On water with canSwim,
    /// SetGroundedPos() gives swimmingYPos while SetGroundedPos(true) gives groundedModelYPos.
    /// </summary>
    public void SetGroundedPos(bool isForcedGround = false)
    {
        if (canFly || canChangeModelPosForSwim || canSwim || isForcedGround || (isCub && changeSwimPosForCub))
        {
            if (isOnWater && !isForcedGround && canSwim)
            {
                targetModelYPos = swimmingYPos;
            }
            else
            {
                targetModelYPos = groundedModelYPos;
            }
        }
    }

    /// <summary>
    /// No effect unless canFly is set.
    /// </summary>
    public void SetFlyingPos()
    {
        if (canFly)
        {
            targetModelYPos = flyingModelYPos;
        }
    }

    /// <summary>
    /// No effect unless canFly is set.
    /// </summary>
    public void SetAttackingPos()
    {
        if (canFly)
        {
            targetModelYPos = attackModelYPos;
        }
    }

    /// <summary>
    /// In the air only the InAir trigger fires and the state is left as it is; otherwise walking is
    /// requested. Only canFlyOnWalk characters get the flying loop and flying height while walking.
    /// </summary>
    void Walk()
    {                
        DecreaseDrag();
        
        if (isInAir)
        {
            modelAnimator.SetTrigger("InAir");            
        }
        else if (isOnWater && canSwim)
        {
            SetState(Constants.PlayerState.kPlayerWalking);            
        }
        else
        {
            SetState(Constants.PlayerState.kPlayerWalking);            
        }

        PlayRunningSound(canFlyOnWalk);

        if (canFlyOnWalk)
        {
            SetFlyingPos();
        }
        else
        {
            SetGroundedPos();
        }
    }

    /// <summary>
    /// A swimmer on water is kept walking; otherwise running is requested, passing isForced to
    /// SetState. The flying loop always plays, and the model height changes only if the state
    /// really is Running: flying for forward input, grounded otherwise.
    /// </summary>
    void Run(bool isForced = false)
    {        
        DecreaseDrag();

        if (isOnWater && canSwim)
        {
            SetState(Constants.PlayerState.kPlayerWalking);          
        }        
        else
        {
            SetState(Constants.PlayerState.kPlayerRunning, isForced);
        }

        PlayRunningSound(true);

        if (state == Constants.PlayerState.kPlayerRunning)
        {
            if (movingVec.y > 0f)
            {
                SetFlyingPos();
            }
            else
            {
                SetGroundedPos();
            }
        }
    }

    /// <summary>
    /// Changes are refused while jumping up, jumping down, attacking or dead, and a repeat of the
    /// current state is ignored; isForcing overrides every case but dead. From Attacking,
    /// SetState(Idle) does nothing while SetState(Idle, true) succeeds. Any accepted change stops a
    /// howl, and going idle also stops the running loop.
    /// </summary>
    public void SetState(Constants.PlayerState newState, bool isForcing = false)
    {
        if ((state != newState && state != Constants.PlayerState.kPlayerJumpingUp 
            && state != Constants.PlayerState.kPlayerJumpingDown 
            && state != Constants.PlayerState.kPlayerAttacking
            && state != Constants.PlayerState.kPlayerDead) || (isForcing && state != Constants.PlayerState.kPlayerDead))
        {
            state = newState;

            if (newState == Constants.PlayerState.kPlayerIdle)
            {
                StopRunningSound();
            }

            StopHowl();
        }
    }

    public void PlayJumpSound()
    {
        jumpSource.Play();
    }

    public void PlayAttackSound()
    {
        // Controller chooses which call clip plays on the attack source.
        attackSource.clip = callClips[Controller.GetCallSoundIndex()];
        attackSource.Play();
    }
    
    /// <summary>
    /// While walking or running, the velocity is replaced each physics step: horizontal from the
    /// facing direction times movingVec.y, vertical kept from the rigidbody so gravity still acts.
    /// A howl or loss of control leaves the velocity alone.
    /// </summary>
    void DoPhysics()
    {
        if (state == Constants.PlayerState.kPlayerWalking || state == Constants.PlayerState.kPlayerRunning)
        {
            if (!isHowling && isControllable)
            {
                Vector3 forwardVector = transform.TransformDirection(Vector3.forward);
                Vector3 velocityChange = forwardVector * movingVec.y;
                velocityChange.y = myRigidBody.velocity.y;
                myRigidBody.velocity = velocityChange;
            }            
        }
        else if (state == Constants.PlayerState.kPlayerJumpingUp)
        {
            // The force scales with the step time; at a 0.02 s fixed step the upward push is 600
            // per step and the downward push 1000.
            myRigidBody.AddForce(Vector3.up * Time.deltaTime * 30000);
        }

        if (state == Constants.PlayerState.kPlayerJumpingDown)
        {
            myRigidBody.AddForce(Vector3.down * Time.deltaTime * 50000);
        }

        // In the air but not high flying, a high-fly-capable body gets a constant upward force of
        // 300 each step.
        if (!isHighFlying)
        {
            if (isInAir)
            {
                if (canHighFly)
                {
                    myRigidBody.AddForce(Vector3.up * 300f);
                }                
            }
        }
    }

    /// <summary>
    /// Waits, then unless dead resumes running with force during a high fly, or otherwise goes idle
    /// with the given forcing flag.
    /// </summary>
    public IEnumerator GoToIdle(float delay, bool isForcing=false)
    {
        yield return new WaitForSeconds(delay);
        
        if (state != Constants.PlayerState.kPlayerDead)
        {
            if (isHighFlying)
            {
                Run(true);
            }
            else
            {
                BecomeIdle(isForcing);
            }
        }
    }

    /// <summary>
    /// Started by name in TakeDamage so that StopCoroutine by name can cancel one still pending.
    /// </summary>
    IEnumerator GoToIdleForced(float delay)
    {
        yield return new WaitForSeconds(delay);

        if (state != Constants.PlayerState.kPlayerDead)
        {
            BecomeIdle(true);
        }
    }

    public void IncreaseDrag()
    {
    }

    public void DecreaseDrag()
    {
    }

    /// <summary>
    /// Casts down from the collider centre for twice its half height; a Terrain-tagged hit eases
    /// the body toward the ground normal at rate 2, any other hit or a miss snaps pitch and roll to
    /// zero and keeps yaw.
    /// </summary>
    void RotateOnSlope()
    {
        RaycastHit slopeHit;
        var bounds = myCollider.bounds;
        Ray rayHitGround = new Ray(bounds.center, Vector3.down);
        if (Physics.Raycast(rayHitGround, out slopeHit, myCollider.bounds.extents.y * 2f, (int)terrainLayer))
        {
            if (slopeHit.transform.tag.Equals("Terrain"))
            {
                // FromToRotation from the current up to the surface normal, applied on top of the
                // current rotation, tilts the body onto the slope while keeping its heading.
                Quaternion rotation = Quaternion.FromToRotation(transform.up, slopeHit.normal);
                rotation = rotation * myTransform.rotation;
                rotation.eulerAngles = new Vector3(rotation.eulerAngles.x, rotation.eulerAngles.y, rotation.eulerAngles.z);
                myTransform.rotation = Quaternion.Lerp(myTransform.rotation, rotation, Time.deltaTime * 2f);
            }
            else
            {
                myTransform.localEulerAngles = new Vector3(0f, myTransform.localEulerAngles.y, 0f);
            }
        }
        else
        {
            myTransform.localEulerAngles = new Vector3(0f, myTransform.localEulerAngles.y, 0f);
        }
    }

    /// <summary>
    /// Only when idle, hurt or attacking, and only with the target within 20 units: yaw eases
    /// toward the enemy at rate 5, while pitch and roll are kept so slope tilt is not undone.
    /// </summary>
    void Look()
    {
        if (state == Constants.PlayerState.kPlayerIdle || state == Constants.PlayerState.kPlayerTakingDamage 
            || state == Constants.PlayerState.kPlayerAttacking)
        {
            if (rotationTargetEnemy != null)
            {                
                float dist = Vector3.Distance(rotationTargetEnemy.transform.position, myTransform.position);
                if (dist < 20f)
                {
                    Quaternion rotation = Quaternion.LookRotation(rotationTargetEnemy.transform.position - myTransform.position);
                    rotation.eulerAngles = new Vector3(myTransform.eulerAngles.x, rotation.eulerAngles.y, myTransform.eulerAngles.z);
                    myTransform.rotation = Quaternion.Slerp(myTransform.rotation, rotation, Time.deltaTime * 5f);
                }
            }
        }
    }

    /// <summary>
    /// Swaps the loop between running and flying clips, stopping it and resetting its volume only
    /// when the clip changes, then starts it if silent, so calling this every Move does not restart
    /// the loop.
    /// </summary>
    public void PlayRunningSound(bool isFlying)
    {       
        if (isFlying)
        {
            if (runningSource.clip == runningClip)
            {                
                runningSource.Stop();
                if (Controller.GetSFXValue() == 0f)
                {
                    runningSource.volume = 0f;
                }
                else
                {
                    runningSource.volume = runningVolume;
                }
                runningSource.clip = flyingClip;
            }            
        }
        else
        {
            if (runningSource.clip == flyingClip)
            {
                runningSource.Stop();
                if (Controller.GetSFXValue() == 0f)
                {
                    runningSource.volume = 0f;
                }
                else
                {
                    runningSource.volume = runningVolume;
                }
                runningSource.clip = runningClip;
            }
        }        

        if (!runningSource.isPlaying)
        {
            runningSource.Play();
        }
    }

    public void StopRunningSound()
    {
        if (runningSource)
        {
            if (runningSource.isPlaying)
            {
                runningSource.Stop();
            }            
        }
    }

    void SendBackFamilyMembers()
    {
        for (int i = 0; i < familyMembers.Count; i++)
        {
            // Destroyed members compare as null in Unity and are skipped.
            if (familyMembers[i])
            {
                familyMembers[i].BecomeIdle(false, false);
            }
        }
    }

    public Constants.PlayerState State
    {
        get { return state; }
    }

    /// <summary>
    /// Claims the look target only when none is set; returns true only on that claim, and false
    /// whether another or the same enemy already holds it.
    /// </summary>
    public bool MakeLookAt(Enemy enemy)
    {
        if (rotationTargetEnemy == null)
        {
            rotationTargetEnemy = enemy;
            return true;
        }
        else if (rotationTargetEnemy != enemy)
        {
            return false;
        }
        return false;
    }

    /// <summary>
    /// Releases the target only when the caller is the current one, so one enemy cannot clear
    /// another's claim.
    /// </summary>
    public void StopLookAt(Enemy enemy)
    {
        if (rotationTargetEnemy != null)
        {
            if (rotationTargetEnemy == enemy)
            {
                rotationTargetEnemy = null;
            }
        }
    }

    /// <summary>
    /// Always hides the eat and pickup buttons. When complete, consumes the held enemy first, else
    /// the mushroom, else the food object, then refills hunger and plays the eaten sound even if
    /// nothing was held. Last, eatingMushroom is cleared when no mushroom was named or the named
    /// one is the held one.
    /// </summary>
    public void EatComplete(bool isComplete = false, Enemy enemy = null, Mushroom mushroom = null)
    {
        GameController.SharedController().uiController.ShowEatButton(false);
        GameController.SharedController().uiController.ShowPickUpButton(false);

        if (isComplete)
        {
            if (eatingEnemy != null)
            {
                eatingEnemy.CheckForEatQuestCompletion();
                // The enemy is checked for eat quests before Remove, which raises its removal
                // through the enemy's own code.
                eatingEnemy.Remove(true);
            }
            else if (eatingMushroom != null)
            {
                eatingMushroom.Eat();
            }
            else if (eatingObject != null)
            {
                eatingObject.gameObject.SetActive(false);
                eatingObject.GetComponent<Food>().EatFood();
                // OnFoodEaten has already let go of the object, so this unsubscribe is skipped.
                if (eatingObject != null)
                {
                    eatingObject.GetComponent<Food>().onFoodEaten -= OnFoodEaten;
                }
                eatingObject = null;
                StopEatSource();
            }
            GameController.SharedController().uiController.RefillHunger();

            GameController.SharedController().soundManager.PlayFoodEatenSound();
        }

        if ((eatingMushroom == mushroom && mushroom != null) || mushroom == null)
        {
            eatingMushroom = null;
        }
    }

    /// <summary>
    /// Input is ignored until the camera rotation completes, and while attacking, jumping or dead.
    /// The forward value is doubled during a double run only while the stamina bar still depletes:
    /// y = 3 becomes 6 and runs instead of walking.
    /// </summary>
    public void Move(Vector2 movingVal)
    {
        if (isCameraRotationComplete && state != Constants.PlayerState.kPlayerAttacking 
            && state != Constants.PlayerState.kPlayerJumping 
            && state != Constants.PlayerState.kPlayerDead)
        {
            movingVec = movingVal;

            float multiplier = 1f;
            if (isDoubleRun)
            {
                if (GameController.SharedController().uiController.DepleteStaminaBar())
                {
                    multiplier = 2f;
                }
            }

            movingVec.y = movingVec.y * multiplier;

            // The state is assigned directly, skipping SetState's guards, and then reclassified: 0
            // < y < 4 walks, while anything else, including 0 or negative y, counts as running.
            state = Constants.PlayerState.kPlayerIdle;
            // Any input ends drinking or eating before movement starts.
            if (isDrinking)
            {
                EndDrink();
            }
            else if (isEating)
            {
                EndEat();
                // to handle direct enemy eats (without pressing the eat button)
                GameController.SharedController().uiController.EnemyEatReleased();
            }

            if (movingVec.y < 4f && movingVec.y > 0f)
            {
                state = Constants.PlayerState.kPlayerWalking;
            }
            else
            {
                state = Constants.PlayerState.kPlayerRunning;
            }
            
            // A howl holds the player idle without calling BecomeIdle, so the howl keeps playing.
            if (isHowling)
            {                
                state = Constants.PlayerState.kPlayerIdle;
            }
            else if (state == Constants.PlayerState.kPlayerWalking)
            {
                Walk();
            }
            else if (state == Constants.PlayerState.kPlayerRunning)
            {
                Run();
            }
            else if (state != Constants.PlayerState.kPlayerDead)
            {
                BecomeIdle();
            }
        }        
    }

    /// <summary>
    /// Stops the running loop and restores grounded or swim height even when SetState refuses the
    /// change.
    /// </summary>
    public void BecomeIdle(bool isForcing=false)
    {
        if (isInAir)
        {
            modelAnimator.SetTrigger("InAir");
        }
        SetState(Constants.PlayerState.kPlayerIdle, isForcing);
        StopRunningSound();
        IncreaseDrag();
        SetGroundedPos();
    }
    
    /// <summary>
    /// Subscribers perform the jump; zeroing the input stops DoPhysics from driving the body
    /// forward meanwhile.
    /// </summary>
    public void Jump()
    {
        if (onJump != null)
        {
            onJump();
        }

        if (isControllable)
        {
            movingVec = Vector2.zero;
        }
    }

    /// <summary>
    /// Handler for the model's onJumpComplete: unsubscribes itself, then forces idle after a
    /// near-zero delay through GoToIdle.
    /// </summary>
    public void JumpComplete()
    {
        model.GetComponent<PlayerModel>().onJumpComplete -= JumpComplete;
        StartCoroutine(GoToIdle(0.001f, true));
    }

    /// <summary>
    /// Subscribers perform the attack; the input is zeroed as for a jump.
    /// </summary>
    public void Attack()
    {
        if (onAttack != null)
        {
            onAttack();
        }
        if (isControllable)
        {
            movingVec = Vector2.zero;
        }
    }
    
    /// <summary>
    /// Handler for the model's onAttackComplete: unsubscribes itself and forces idle, which
    /// SetState otherwise refuses while attacking.
    /// </summary>
    public void AttackComplete()
    {
        model.GetComponent<PlayerModel>().onAttackComplete -= AttackComplete;
        StartCoroutine(GoToIdle(0.001f, true));
    }

    public void Die(int killingId)
    {
        if (onDeath != null)
        {
            onDeath(killingId);
        }
    }

    /// <summary>
    /// Uses a temporary source that is destroyed once the clip length has passed.
    /// </summary>
    public void PlayDeathSound()
    {
        AudioSource source = GetAudioSource(deathClip, Controller.GetSFXValue());
        source.Play();
        Destroy(source, source.clip.length);
    }

    /// <summary>
    /// Only with a ragdoll switcher: removes the rigidbody and the model's box collider and
    /// disables the body collider and animator, leaving the body's motion to the ragdoll.
    /// </summary>
    public void EnableRagdoll()
    {
        if (ragdollSwitcher)
        {
            Destroy(myRigidBody);
            myCollider.enabled = false;

            modelAnimator.enabled = false;
            Destroy(model.GetComponent<BoxCollider>());
            ragdollSwitcher.EnableRagdoll(true);
        }
    }

    public float GetXJoystickValue()
    {
        return movingVec.x;
    }

    /// <summary>
    /// Forward input scaled by the speed factor from Controller.
    /// </summary>
    public float Speed
    {
        get { return movingVec.y * Controller.GetSpeed(); }
    }

    public int DamageValue
    {
        get { return damageValue; }
    }

    public bool CanBeFollowed
    {
        get { return false; }
    }

    public bool IsCub
    {
        get { return isCub; }
    }

    public bool IsCameraRotationComplete
    {
        get { return isCameraRotationComplete; }
    }

    public bool CanTakeDamage()
    {
        if (state == Constants.PlayerState.kPlayerDead)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Disables the call button when no provoked enemy is within sphereRadius; it never enables it,
    /// which CheckForEnablingCallButton does when family members exist.
    /// </summary>
    public void CheckForNearbyEnemies()
    {
        Enemy[] enemies = GameController.SharedController().enemyGenerator.GetProvokedEnemies();
        bool isEnemyNearby = false;
        for (int i = 0; i < enemies.Length; i++)
        {
            float dist = Vector3.Distance(myTransform.position, enemies[i].transform.position);
            if (dist < sphereRadius)
            {
                isEnemyNearby = true;
                break;
            }
        }
        if (!isEnemyNearby)
        {
            GameController.SharedController().uiController.DisableCallButton();
        }
    }

    public void CheckForEnablingCallButton()
    {
        if (familyMembers.Count > 0)
        {
            GameController.SharedController().uiController.EnableCallButton();
        }
    }

    /// <summary>
    /// Health drops only when not invincible and either global attacks are allowed or the hit came
    /// from another player; the hurt reaction still plays when showTakeDamage is set. Returns the
    /// UI's dead result, false when no damage was applied.
    /// </summary>
    public bool ApplyDamage(int damage, bool isMultiplayerAttack = false, bool showTakeDamage = true)
    {
        bool isDead = false;
        if (!isInvincible)
        {
            if (Constants.canAttack || isMultiplayerAttack)
            {
                isDead = GameController.SharedController().uiController.ReduceHealth(damage);
            }
        }
        
        if (showTakeDamage)
        {
            TakeDamage();
        }

        return isDead;
    }

    /// <summary>
    /// Only from idle and not invincible: forces TakingDamage, cancels any pending forced idle,
    /// plays GotHit and schedules forced idle after the length of the layer-0 animator state
    /// current at this call plus 0.05 s.
    /// </summary>
    public void TakeDamage()
    {
        if (state == Constants.PlayerState.kPlayerIdle)
        {
            if (!isInvincible)
            {
                SetState(Constants.PlayerState.kPlayerTakingDamage, true);
                StopRunningSound();
                IncreaseDrag();
                SetGroundedPos();
                StopCoroutine("GoToIdleForced");
                modelAnimator.SetTrigger("GotHit");
                float timeDelay = modelAnimator.GetCurrentAnimatorStateInfo(0).length;
                StartCoroutine("GoToIdleForced", timeDelay + 0.05f);
            }
        }
    }

    public void CameraRotationComplete()
    {
        isCameraRotationComplete = true;
    }

    public void ThrowFireball()
    {
        if (onMagicFireball != null)
        {
            onMagicFireball();
        }
    }

    public void ApplyInvincibility()
    {
        if (onMagicInvincible != null)
        {
            onMagicInvincible();
        }
    }

    public void ThrowIceBall()
    {
        if (onMagicFrostBall != null)
        {
            onMagicFrostBall();
        }
    }

    public void ApplyThunderbolt()
    {
        if (onMagicLightening != null)
        {
            onMagicLightening();
        }
    }

    public void ApplyHealth()
    {
        if (onMagicHealth != null)
        {
            onMagicHealth();
        }
    }

    public void ApplyPoison()
    {
        if (onMagicPoison != null)
        {
            onMagicPoison();
        }
    }

    public void ApplyPlasma()
    {
        if (onMagicPlasma != null)
        {
            onMagicPlasma();
        }
    }

    public void ApplySuper()
    {
        if (onMagicSuper != null)
        {
            onMagicSuper();
        }
    }

    void TurnOffInvincibility()
    {
        isInvincible = false;
        // Restores normalMat on the first renderer only.
        myRenderer[0].material = normalMat;
    }

    /// <summary>
    /// Returns NoEnemy when dead or when no live, visible enemy lies within sphereRadius of the
    /// collider centre; otherwise sends each family member toward the nearest such enemy.
    /// </summary>
    public Constants.HelpState CallFamilyMembers()
    {
        if (state == Constants.PlayerState.kPlayerDead)
        {
            return Constants.HelpState.kHelpNoEnemy;
        }

        Constants.HelpState returnVal = Constants.HelpState.kHelpNoEnemy;

        Enemy closestEnemy = null;
        // -1 marks that no enemy has been measured yet, so the first live, visible one always
        // becomes the closest.
        float closestDist = -1f;

        Collider[] colliders = Physics.OverlapSphere(GetComponent<Collider>().bounds.center, sphereRadius, enemyLayer.value);
        for (int c = 0; c < colliders.Length; c++)
        {
            if (colliders[c].gameObject.GetComponent<Enemy>())
            {
                Enemy myEnemy = colliders[c].gameObject.GetComponent<Enemy>();
                float dist = Vector3.Distance(myTransform.position, myEnemy.transform.position);
                if (myEnemy.State != Constants.EnemyState.kEnemyDead && myEnemy.IsVisible)
                {
                    if (closestDist == -1f || dist < closestDist)
                    {
                        closestDist = dist;
                        closestEnemy = myEnemy;
                    }
                }
            }
        }

        if (closestEnemy != null)
        {
            returnVal = Constants.HelpState.kHelpOn;

            // The first four members get left, forward, right and back offsets; a fifth or later
            // member keeps the default zero offset.
            Vector3[] offsets = new Vector3[familyMembers.Count];
            if (offsets.Length > 0)
            {
                offsets[0] = Vector3.left;
            }
            if (offsets.Length > 1)
            {
                offsets[1] = Vector3.forward;
            }
            if (offsets.Length > 2)
            {
                offsets[2] = Vector3.right;
            }
            if (offsets.Length > 3)
            {
                offsets[3] = Vector3.back;
            }
            
            int notMovedCount = 0;
            bool isAnyoneHelping = false;
            for (int x = 0; x < familyMembers.Count; x++)
            {
                bool wasMovedToPlayer = familyMembers[x].Help(1f, offsets[x], closestEnemy.transform);
                if (!wasMovedToPlayer)
                {
                    notMovedCount++;
                }

                if (familyMembers[x].IsHelping)
                {
                    isAnyoneHelping = true;
                }
            }
            // The result is NoFamily only when every member refused to move and none is helping,
            // and HelpOn otherwise; with an empty family, 0 not moved equals a count of 0, so
            // NoFamily is returned.
            if (isAnyoneHelping)
            {
                returnVal = Constants.HelpState.kHelpOn;
            }
            else if (notMovedCount == familyMembers.Count)
            {
                returnVal = Constants.HelpState.kHelpNoFamily;
            }
            else
            {
                returnVal = Constants.HelpState.kHelpOn;
            }
        }        

        return returnVal;
    }

    /// <summary>
    /// Only sets the flag and notifies; stamina is spent per Move call while the flag is set.
    /// </summary>
    public void StartDoubleRun()
    {
        isDoubleRun = true;
        if (onHighSpeedStart != null)
        {
            onHighSpeedStart();
        }
    }

    public void EndDoubleRun()
    {
        isDoubleRun = false;
        if (onHighSpeedEnd != null)
        {
            onHighSpeedEnd();
        }
    }
    
    public void StartDrink(bool playEatSound)
    {
        if (onStartDrink != null)
        {
            onStartDrink(playEatSound);
        }
    }

    public void EndDrink()
    {
        if (onEndDrink != null)
        {
            onEndDrink();
        }
    }

    /// <summary>
    /// isEating is set even when not idle, but the eat animation and sound start only from idle.
    /// </summary>
    public void StartEat()
    {
        if (!isEating)
        {
            isEating = true;
            
            if (state == Constants.PlayerState.kPlayerIdle)
            {
                modelAnimator.SetTrigger("Eat");

                PlayEatSource();
            }
        }
    }

    /// <summary>
    /// Move calls this on any input; the Idle trigger and sound stop happen only when idle.
    /// </summary>
    public void EndEat()
    {
        if (isEating)
        {
            isEating = false;
            
            if (state == Constants.PlayerState.kPlayerIdle)
            {
                modelAnimator.SetTrigger("Idle");
                StopEatSource();
            }
        }
    }

    /// <summary>
    /// Consumes the food object only when idle: hides it, tells Food it was eaten, unsubscribes if
    /// OnFoodEaten has not already cleared the reference, and refills hunger. With no food held, it
    /// just hides the three buttons.
    /// </summary>
    public void Eat(bool playSound = true)
    {
        if (state == Constants.PlayerState.kPlayerIdle && eatingObject != null)
        {
            eatingObject.gameObject.SetActive(false);
            eatingObject.GetComponent<Food>().EatFood();
            if (eatingObject != null)
            {
                eatingObject.GetComponent<Food>().onFoodEaten -= OnFoodEaten;
            }
            eatingObject = null;

            if (playSound)
            {
                PlayEatSource();
            }
            GameController.SharedController().uiController.RefillHunger();
        }
        else if (eatingObject == null)
        {
            GameController.SharedController().uiController.ShowEatButton(false);
            GameController.SharedController().uiController.ShowPickUpButton(false);
            GameController.SharedController().uiController.ShowDropDownButton(false);
        }
    }
    
    /// <summary>
    /// Only with isCallingFamily does the model's onHowlComplete end the howl; otherwise it lasts
    /// until StopHowl, StopHowling or an accepted SetState.
    /// </summary>
    public void Howl(bool isCallingFamily=false)
    {
        if (state != Constants.PlayerState.kPlayerDead)
        {
            isHowling = true;
            modelAnimator.SetTrigger("Howl");

            if (isCallingFamily)
            {
                model.GetComponent<PlayerModel>().onHowlComplete += StopHowl;
            }
        }        
    }

    /// <summary>
    /// Guarded by isHowling, so the unsubscribe and the Idle trigger happen once per howl.
    /// </summary>
    void StopHowl()
    {
        if (isHowling)
        {
            model.GetComponent<PlayerModel>().onHowlComplete -= StopHowl;
            isHowling = false;
            modelAnimator.SetTrigger("Idle");
        }        
    }

    /// <summary>
    /// Clears the flag and triggers Idle only when asked; a later onHowlComplete then finds
    /// isHowling false and does nothing.
    /// </summary>
    public void StopHowling(bool goToIdle=false)
    {
        isHowling = false;
        if (goToIdle)
        {
            modelAnimator.SetTrigger("Idle");
        }        
    }

    public void MakeFamilyMembersHowl()
    {
        foreach (FamilyMember member in familyMembers)
        {
            member.Howl();
        }
    }
    
    public void StopFamilyMembersHowl()
    {
        foreach (FamilyMember member in familyMembers)
        {
            member.StopHowling();
        }
    }

    /// <summary>
    /// Assigns the same editor material to every renderer; index must lie within
    /// characterEditor.mats.
    /// </summary>
    public void UpdateMaterial(int index=0)
    {
        for (int i = 0; i < myRenderer.Length; i++)
        {
            myRenderer[i].material = GameController.SharedController().characterEditor.mats[index];
        }
    }

    public void UpdateTatoo(int index=0)
    {
        Texture tex = GameController.SharedController().characterEditor.tatooTextures[index];
        for (int i = 0; i < myRenderer.Length; i++)
        {
            // Renderer.materials returns this renderer's own material instances, so only this
            // player's copies get the tattoo texture.
            myRenderer[i].materials[tatooMatIndex].mainTexture = tex;
        }
    }

    public void UpdateDamageValue()
    {
        damageValue = Controller.GetAttack();
    }

    /// <summary>
    /// A held enemy takes precedence over a food object. The enemy is moved by its
    /// EnemyEatTransform to the pickup point and, online, marked not edible by others; a food
    /// object is moved there and parented to the pickup point's parent so it travels with the
    /// player. Otherwise the three buttons are hidden.
    /// </summary>
    public void PickedUpFood()
    {
        if (state != Constants.PlayerState.kPlayerDead && eatingEnemy != null)
        {
            if (Controller.gameModeType == GameModeType.kOffline || 
                (Controller.gameModeType == GameModeType.kOnline && GetComponent<NetworkCharacter>().photonView.isMine))
            {
                // Setting this keeps trigger exits from releasing the carried reference until
                // DroppedFood clears it.
                isPickingUpFood = true;
                eatingEnemy.GetComponent<EnemyEatTransform>().SetPickUpPosition(foodPickupLocation);
                SetEatingEnemyBeEaten(false);
                eatingEnemy.GetComponent<Food>().Pick();
                foodPickDropSource.clip = foodPickUpClip;
                foodPickDropSource.Play();
            }
        }
        else if (state != Constants.PlayerState.kPlayerDead && eatingObject != null)
        {
            isPickingUpFood = true;
            eatingObject.transform.position = foodPickupLocation.position;
            eatingObject.transform.SetParent(foodPickupLocation.parent);
            eatingObject.GetComponent<Food>().Pick();
            foodPickDropSource.clip = foodPickUpClip;
            foodPickDropSource.Play();
        }
        else if (eatingObject == null || eatingEnemy == null)
        {
            GameController.SharedController().uiController.ShowEatButton(false);
            GameController.SharedController().uiController.ShowPickUpButton(false);
            GameController.SharedController().uiController.ShowDropDownButton(false);
        }
    }

    /// <summary>
    /// Places the carried item at the drop point and reparents it to the player root's parent so it
    /// stays behind. Otherwise the three buttons are hidden.
    /// </summary>
    public void DroppedFood()
    {
        if (state != Constants.PlayerState.kPlayerDead && eatingEnemy != null)
        {
            isPickingUpFood = false;
            eatingEnemy.transform.position = foodDropLocation.position;
            eatingEnemy.transform.parent = myTransform.root.parent;
            eatingEnemy.GetComponent<Food>().Drop();
            SetEatingEnemyBeEaten(true);

            RaycastHit hit;
            // A dropped enemy is snapped 0.1 above the terrain hit of a ray cast down from 5 units
            // above it, made edible again and released; a food object gets no such snap.
            if (Physics.Raycast(eatingEnemy.transform.position + new Vector3(0f, 5f, 0f), Vector3.down, out hit, Mathf.Infinity, terrainLayer.value))
            {
                eatingEnemy.transform.position = hit.point + new Vector3(0f, 0.1f, 0f);
            }

            eatingEnemy.onRemoveFromScene -= OnRemoveEatingEnemyFromScene;
            eatingEnemy = null;
            foodPickDropSource.clip = foodDropClip;
            foodPickDropSource.Play();
        }
        else if (state != Constants.PlayerState.kPlayerDead && eatingObject != null)
        {
            isPickingUpFood = false;
            eatingObject.transform.position = foodDropLocation.position;
            eatingObject.transform.parent = myTransform.root.parent;
            eatingObject.GetComponent<Food>().Drop();
            if (eatingObject != null)
            {
                eatingObject.GetComponent<Food>().onFoodEaten -= OnFoodEaten;
            }
            eatingObject = null;
            foodPickDropSource.clip = foodDropClip;
            foodPickDropSource.Play();
        }
        else if (eatingObject == null || eatingEnemy == null)
        {
            GameController.SharedController().uiController.ShowEatButton(false);
            GameController.SharedController().uiController.ShowPickUpButton(false);
            GameController.SharedController().uiController.ShowDropDownButton(false);
        }
    }

    public void StartHighFly()
    {
        if (onStartHighFly != null)
        {
            onStartHighFly();
        }
    }

    public void EndHighFly()
    {
        if (onEndHighFly != null)
        {
            onEndHighFly();
        }
    }

    /// <summary>
    /// Returns to the pose SetupInitialItems recorded and places each family member in front of the
    /// player.
    /// </summary>
    public void MovePlayerToHomePosition()
    {
        myTransform.position = startingPos;
        myTransform.eulerAngles = startingAngles;
        foreach (FamilyMember member in familyMembers)
        {
            member.PlaceInfrontOfPlayer();
        }
    }

    public void JumpAndPlay()
    {
        if (state != Constants.PlayerState.kPlayerDead)
        {
            modelAnimator.SetTrigger("JumpAndPlay");
        }
    }

    public void StopJumpAndPlay()
    {
        if (state != Constants.PlayerState.kPlayerDead)
        {
            modelAnimator.SetTrigger("Idle");
        }
    }

    public void PlayEatSource()
    {
        if (Controller.gameModeType == GameModeType.kOffline || (Controller.gameModeType == GameModeType.kOnline && GetComponent<NetworkCharacter>().photonView.isMine))
        {
            eatingSource.Play();
        }
    }

    public void StopEatSource()
    {
        if (Controller.gameModeType == GameModeType.kOffline || (Controller.gameModeType == GameModeType.kOnline && GetComponent<NetworkCharacter>().photonView.isMine))
        {
            eatingSource.Stop();
        }
    }

    public void StopFireBreath()
    {
        // Hides the fire effect and silences its sound together.
        breathFireObj.SetActive(false);
        fireSource.Stop();
    }

    public void PlayFireSource()
    {
        // Stopping before Play restarts the clip from its beginning even if it was already
        // playing.
        fireSource.Stop();
        fireSource.Play();
    }

    public void OnlineRespawn()
    {
        if (onOnlineRespawn != null)
        {
            onOnlineRespawn();
        }
    }
}
