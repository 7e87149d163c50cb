/*
 * Drives one player character each frame: it reads input, turns it into a velocity on the shared
 * TopdownPhysics delta, and moves the transform by it. Update runs a fixed pipeline: cutscene and
 * pause exits, a separate mecha branch, height update, SetMovement, input, wind added by
 * ApplyWind, collision, stamina, integration into myPosition, then RecoverFromWind removing the
 * wind push before the position is written back. Dozens of public bool flags are the shared state
 * that gates movement, firing and wind. Smaller routines cover firing, auto-aim targeting, riding
 * the spinner and timing a fish bite.
 */
using System.Collections.Generic;
using UnityEngine;
using XInputDotNetPure;
using FMOD.Studio;

using FMODUnity;
using DG.Tweening;
using System.Linq;
using UnityEngine.Rendering;

[RequireComponent(typeof(PlayerInfo))]
[RequireComponent(typeof(TopdownPhysics))]
[RequireComponent(typeof(BasicCharacterAnimations))]
public partial class BasicCharacterController : MonoBehaviour
{

    /// <summary>
    /// Can be set in the inspector; if left empty, GetDependencies fetches it and turns on pushing
    /// other objects.
    /// </summary>
    public TopdownPhysics myPhysics;
    [HideInInspector]
    public BasicCharacterAnimations myAnimations;
    [HideInInspector]
    public PlayerInfo myInfo;
    /// <summary>
    /// While set and on the ground (height 0), SetMovement caps speedModifier at 0.7.
    /// </summary>
    public bool deathRisk = false;
    private int currentJumps;
    /// <summary>
    /// Movement input direction. SetMovement turns it into a target velocity of axis * speed *
    /// speedModifier. Vector3.zero means no input, which lowers gamepad acceleration and stops
    /// running.
    /// </summary>
    public Vector3 axis;
    [HideInInspector]
    public Vector3 myPosition;
    [HideInInspector]
    public Vector3 myDirection;
    [HideInInspector]
    public Transform myTransform;

    public bool dashing = false;
    public HoldableObject myHoldingObject;
    public bool holdingObject = false;
    public bool nearNPC = false;
    public bool nearMinorNPC = false;
    public bool turning = false;
    public bool attacking = false;
    public bool meeleAttacking = false;
    public bool bouncingBack = false;
    public bool gotHit = false;
    /// <summary>
    /// Cleared on every OnEnable.
    /// </summary>
    public bool invencible = false;
    public bool dead = false;

    //state
    public bool jumping;
    public bool running;
    public bool climbing;
    public int vinesNearby;

    /// <summary>
    /// While set, Update runs the mecha update and returns before any walking physics.
    /// </summary>
    public bool ridingMecha;
    public bool carryingRaquel;
    public MechaController currentMecha;
    /// <summary>
    /// Stays null unless MobileControllersManager exists when GetDependencies runs.
    /// </summary>
    private GenericAnalogStick fireAnalogStick;
    [HideInInspector]
    public Vector3 shadowOriginalPos, spriteOriginalPos, colliderOriginalPos;

    private TrailController currentTrail;
    private bool iAmAtFactoryExterior;
    private float originalSpeed;
    /// <summary>
    /// Snapshots of delta taken in ApplyWind before and after the wind push. RecoverFromWind
    /// compares them to take the push back out.
    /// </summary>
    private Vector3 deltaBeforeWind, deltaBeforeWindCollision;
    public bool characterCutscene;
    /// <summary>
    /// -1 for left wind, 1 for right; any other direction keeps the last value.
    /// </summary>
    private float windDirection;

    public bool ice;

    private float deltaYBeforeCollision;
    private int spinnerHitWallCombo;
    private float lastSpinnerHitWallTime;
    Collider2D[] spinnerRailsDetected;
    [HideInInspector]
    public bool spinnerGrinding;

    private float flipTime;
    private Vector3 currentRailDirection;
    /// <summary>
    /// StopRidingSpinner checks the last entry to see whether the player is parented to that rail.
    /// </summary>
    private List<Collider2D> previousSpinnerRails;

    public ParticleSystem spinnerSparks, grindParticles;

    private float setRailTime;

    private Vector3 lastHorizontalPosition;

    [HideInInspector]
    public bool startedRunWithDoubleTap;

    private float lastSmokeTime;

    private bool fireIsPressed;

    private float lastTapTime;
    public float lastTimePressedRun;

    public bool perfectReloadDuringCutscene;

    public bool usingShovel;
    public bool endingShovel;
    public bool flipXBeforeShovel;

    public bool fishing;
    bool endFishingAnimation;

    private bool flipCharacterDuringFish;

    private string fishingAnimationDirection;
    private bool detectedFishingSpot;
    Vector3 fishSpotPosition;
    private FishSpot currentFishSpot;
    public bool endingFishing;
    private ElevatedGround detectedFishingGround;
    private string previousItem;
    private int itemTries;
    private float fishTime;
    private int fishLevel;

    [HideInInspector]
    public bool liftingObject;
    [HideInInspector]
    public bool throwingObject;
    private bool placingObjectOnGround;
    public bool beginGuarding;
    public bool parryActive;
    public bool guarding;
    private int guardId;
    public GameObject parryCollider;

    public EnemyHitBox lastParryHitBox;
    private bool pressingAxis;
    private float lastAxisPressTime;
    private Vector2 lastAxisPress;

    public int dashIndex = 0;

    public bool usingJetpack;
    public bool coyoteJumping;

    public bool justLeftJetpack;
    public ParticleSystem jetpackSmoke1, jetpackSmoke2, jetpackTrail;

    [HideInInspector]
    public bool climbingDash;
    [HideInInspector]
    public bool wallKicked;
    [HideInInspector]
    public bool upwardDash;
    [HideInInspector]
    public bool upwardAttack;
    [HideInInspector]
    public bool canDoUpwardAttack;
    public bool wallJumping;
    bool justJumped, smallJump;
    [HideInInspector]
    public bool afterJump;

    [HideInInspector]
    public bool ridingSpinner;
    /// <summary>
    /// FMOD instance for the ride sound; it is released both in OnDisable and in StopRidingSpinner.
    /// </summary>
    private FMOD.Studio.EventInstance spinnerRidingEvent;
    public ParticleSystem spinnerEffects;
    public GameObject enemySpawnParticlesPrefab;
    private float lastTimeWaterSkip;
    public bool spinnerAttacking;
    public int numberOfWaterSkips;
    /// <summary>
    /// Set by SpinnerAttackFail together with lastSpinnerAttackFail.
    /// </summary>
    private SortingObject spinnerAttackFailTarget;
    private float lastSpinnerAttackFail;
    public GameObject spinnerShrinkPrefab;

    public bool justLeftSpinner;
    [HideInInspector]
    public bool jumpedWhileRiddingSpinner;

    public bool justDidAPerfectParry;

    private SortingObject currentProjectile;
    /// <summary>
    /// Normalized aim direction set by UpdateFireDirection; the arm pivot is rotated to match it.
    /// </summary>
    public Vector3 fireDirection;

    /// <summary>
    /// Half-width of the auto-aim cone in degrees; Start sets it to 30, whatever the inspector
    /// holds.
    /// </summary>
    public float autoAimMaxAngle;

    public GameObject autoAimReticle;
    /// <summary>
    /// Nearest target chosen by ChangeAutoAimLockedTarget; UpdateFireDirection aims at it while it
    /// is active.
    /// </summary>
    public SortingObject autoAimLockedTarget;
    public SortingObject autoAimUnlockedTarget;
    public bool autoAimTogglePressed;
    private float lastTimeAutoAimLock;
    public SortingObject autoAimSelectedTarget;

    private Vector3 newFireDirection;

    private RaycastHit2D autoAimRayHit;

    private bool autoAimHitEnemy;

    private Coroutine currentSwordCoroutine;

    private bool forceJumpAttack;
    private float lastTimePressedShuriken;
    private float lastTimeFired;

    public GameObject hookshotAim;
    public RaycastHit2D currentWallHit;
    int infiniteLoopPrevention;
    /// <summary>
    /// Initial heightDelta for a jump made while riding the spinner.
    /// </summary>
    public float jumpHeight;
    Coroutine landingCoroutineInst;
    /// <summary>
    /// While set, SetMovement leaves delta alone and wind does not apply.
    /// </summary>
    bool landing;

    public bool fallingIntoHole;
    private bool spiked;

    private bool recoveringFromFall;
    [HideInInspector]
    public Vector3 safePosition;
    [HideInInspector]
    public Vector3 previousSafePosition;

    [HideInInspector]
    public float safeHeight;

    /// <summary>
    /// Uses unscaled time and is set before the pause check, so it keeps advancing during a paused
    /// cutscene.
    /// </summary>
    private float lastTimeInCutscene;

    public bool companionTime;
    float companionActivationTime;
    int currentActiveCompanion;
    public ObjectPool companionClickPool;

    private Coroutine currentBounceBackCoroutine;
    public DG.Tweening.Tween deltaTween;

    //parameters
    public BasicCharacterCollider myCharacterCollider;
    public bool attackFail;
    [HideInInspector]
    public float lastAttackFailTime;
    public bool freeze, burn, thunder;
    private float freezeCountdown;
    private int lastHitDamage;
    private int voiceSoundId, previousVoiceId;
    public Transform lastHitObject;

    public GameObject deathParticles;
    private Coroutine bounceBackHitCoroutine;

    public GameObject deathOverlay;
    public bool deathAnimation;
    public SortingObject myBlood;
    public static bool playingDeathCutscene;


    public GameObject teleportationParticles;

    public bool teleporting;

    public float staminaRechargeDelay;
    public bool staminaDrained;
    [HideInInspector]
    public float lastStaminaUsageTime, lastStaminaRechargeTime;
    public bool playedStaminaDrainedSound;

    //attacks
    private DisableAfter meeleAttackColliderDuration;
    public BoxCollider2D meeleAttackCollider;
    private int comboIndex = 0;
    private float lastAttackTime;
    public bool attackingWithAxe;
    public bool jumpAttacking;
    public bool jumpAttackingFinish;
    public float jumpAttackingFinishTime;
    public bool hitSomething;
    private Vector3 jumpAttackingDirection;
    public EventInstance lastAttackSound;
    public bool meleeCharging;
    private KeyCode lastMeeleWeaponButton;
    public bool spinAttacking;
    [HideInInspector]
    public bool chargingWithAxe;
    private EventInstance chargeFlashingSoundInstance;

    public int shurikensThrow;
    public ParticleSystem magnetParticlesForward, magnetParticlesBackward;

    /// <summary>
    /// Inspector references that FindReplacePools swaps for same-named pools held by
    /// ObjectPoolManager.
    /// </summary>
    public ObjectPool blaster1Pool, flamePool, granadePool;
    private int fireIndex;
    private float lastGunFireTime;
    private float lastProjectileSound;
    /// <summary>
    /// Start turns on both slow-walk flags, so healing and reloading slow the player by default.
    /// </summary>
    public bool reloadPressed,slowWalkDuringReload,slowWalkDuringHeal,duringReload;
    private EventInstance reloadSoundInstance;

    public bool hookshotMovement;
    [HideInInspector]
    public bool pullingEnemyWithHookshot;
    public bool hookshotFiring;
    [HideInInspector]
    public Vector2 hookshottedWallNormal;
    EnemyController enemyToBeReactivated;
    public bool hookshotClimbing;

    //Raycast hits
    RaycastHit2D tempWallHit1;
    RaycastHit2D tempWallHit2;
    RaycastHit2D tempWallHit3;
    RaycastHit2D tempEnemyHit1;
    RaycastHit2D tempEnemyHit2;
    RaycastHit2D tempEnemyHit3;
    RaycastHit2D tempEnemyHit4;
    RaycastHit2D tempEnemyHit5;
    float shortestRayDistance;
    private ElevatedGroundGenerator currentWallHitElevatedGroundGenerator;

    private ElevatedGround currentWallHitElevatedGround;

    private float hookshotAimYRotation;
    private float hookshotAimZRotation;

    private DG.Tweening.Tween hookshotDisableTween;

    private Vector3 previousPosition;

    private EnemyHitBox currentEnemyHitBox;

    public bool healingBegin;
    public bool healingEnding;
    public bool healing;
    private Coroutine healingCoroutine;

    public bool staminaChargeEffect;
    private Coroutine staminaChargeCoroutine;

    public float staminaChargeTime;
    public GameObject cellphoneRingEffect;
    private GameObject currentRingEffect;



    [HideInInspector]
    //Water Stuff
    public bool insideWater;
    /// <summary>
    /// Parameterless callback type for the EnteredWater and ExitWater hooks.
    /// </summary>
    public delegate void WaterDelegate();
    public WaterDelegate EnteredWater, ExitWater;

    [HideInInspector]
    public GameObject sploshParticles;

    private float climbStartedTime;
    [HideInInspector]
    public bool climbingTransition;
    public Vine currentVine;
    Collider2D[] vineList;
    float maxVineY;
    float maxVineX;
    float minVineY;
    float minVineX;
    bool currentVineConnectedToTop;
    bool climbingLadder;
    [HideInInspector]
    float climbingDownTime;
    bool climbingQuit;
    public ParticleSystem climbParticles;
    bool climbMovementRegistred;
    BoxCollider2D hookshotTargetWall;
    private float lastTimeClimbSoundPlayed;

    //Mech
    private float ridingMechaStartTime;
    public float endedRidingMechaTime;

    /// <summary>
    /// Virtual so subclasses can extend it; component references must exist before Start and
    /// OnEnable read them.
    /// </summary>
    public virtual void Awake()
    {
        GetDependencies();
    }

    public void GetDependencies()
    {
        // An inspector-assigned physics component is kept as it is, and its pushing setting is
        // left unchanged.
        if (myPhysics == null)
        {
            myPhysics = GetComponent<TopdownPhysics>();
            myPhysics.canPushOtherObjects = true;
        }

        myAnimations = GetComponent<BasicCharacterAnimations>();
        myInfo = GetComponent<PlayerInfo>();
        myTransform = transform;

        if (MobileControllersManager.instance != null)
        {
            fireAnalogStick = MobileControllersManager.instance.fireAnalogStick;
        }

        // Taken before anything offsets these parts, so they can later be restored to their rest
        // positions.
        spriteOriginalPos = myAnimations.myAnimator.transform.localPosition;
        shadowOriginalPos = myAnimations.myAnimator.myReflex.transform.parent.localPosition;
        colliderOriginalPos = myPhysics.myCollider.offset;
        // RestoreOriginalSpeed returns speed to this value after temporary changes.
        originalSpeed = speed;
        myDirection = Vector3.right;
        // This subscription is removed in OnDisable and added again in OnEnable.
        myPhysics.landedDelegate += Landing;
    }


    // Use this for initialization
    public void Start()
    {
        // Substring match, so any scene name containing the text counts.
        if (MapManager.instance.playerRoom.sceneName.Contains("FactoryExterior"))
        {
            iAmAtFactoryExterior = true;
        }
        LifeBarsManager.instance.weaponHUDList[myInfo.playerNum].CheckWeaponHUDForFirstTime();

        //garantees the player starts with at least some ammo of each
        myInfo.RefillAllBullets();
        slowWalkDuringHeal = true;
        slowWalkDuringReload = true;
        // Overrides any inspector value for the auto-aim cone.
        autoAimMaxAngle = 30;

        // Runs in Start so ObjectPoolManager's pools are looked up here rather than in Awake.
        FindReplacePools();
    }

    /// <summary>
    /// For each managed pool whose GameObject name matches one of the three inspector pools, that
    /// reference is replaced. If several pools match, the last one wins; with no match the
    /// inspector reference stays.
    /// </summary>
    public void FindReplacePools()
    {
        foreach (ObjectPool pool in ObjectPoolManager.instance.myPools)
        {
            if (pool.gameObject.name == blaster1Pool.gameObject.name)
            {
                blaster1Pool = pool;
            }
            if (pool.gameObject.name == flamePool.gameObject.name)
            {
                flamePool = pool;
            }

            if (pool.gameObject.name == granadePool.gameObject.name)
            {
                granadePool = pool;
            }
        }
    }

    public void RestoreOriginalSpeed()
    {
        speed = originalSpeed;
    }

    public Vector3 GetCharacterFootPosition()
    {
        return myPhysics.GetCharacterFootPosition();
    }

    public Vector3 GetCharacterGroundPosition()
    {
        return myPhysics.GetCharacterGroundPosition();
    }

    /// <summary>
    /// Re-adds this character as a camera target and resubscribes Landing. OnDisable undoes both.
    /// </summary>
    private void OnEnable()
    {
        invencible = false;
        MakePlayerVisible();
        // Removing before adding keeps exactly one Landing subscription, even though
        // GetDependencies already added one in Awake.
        myPhysics.landedDelegate -= Landing;
        myPhysics.landedDelegate += Landing;

        // The Contains check stops the animator transform from being added to the camera targets
        // twice.
        if (CameraSystem.instance != null && !CameraSystem.instance.targetsList.Contains(myAnimations.myAnimator.transform))
        {
            CameraSystem.instance.targetsList.Add(myAnimations.myAnimator.transform);
        }
    }

    /// <summary>
    /// Undoes OnEnable's camera target and Landing subscription, releases the spinner sound, and
    /// stops every status effect.
    /// </summary>
    private void OnDisable()
    {
        if (CameraSystem.instance != null)
        {
            CameraSystem.instance.targetsList.Remove(myAnimations.myAnimator.transform);
        }
        myPhysics.landedDelegate -= Landing;
        // Released here because the instance is not released anywhere else while the object is
        // disabled.
        spinnerRidingEvent.release();
        StopAllStatus(true, true, true, true);
    }



    // Update is called once per frame
    public virtual void Update()
    {
        if (PlayerInfo.cutscene)
        {
            lastTimeInCutscene = Time.unscaledTime;
        }
        // While paused nothing moves, though lastTimeInCutscene above still updates.
        if (gameTime.paused)
        {

            return;
        }

        if (characterCutscene)
        {
            return;
        }

        if (ridingMecha)
        {
            // Menu input is read only outside cutscenes, while the mecha update itself still runs.
            if (!PlayerInfo.cutscene)
            {
                GetMenuInputs();
            }
            RidingMechaUpdate();
            UpdateFireDirection();

            if (reloadPressed)
            {
                ReloadPressedCutscene();

            }


            return;
        }
        else
        {
            if (PlayerInfo.cutscene)
            {

                // During a cutscene, a reload press or a visible reload bar is settled as a
                // perfect reload. The perfectReloadDuringCutscene flag keeps this from repeating
                // each frame.
                if (reloadPressed || (LifeBarsManager.instance != null && LifeBarsManager.instance.weaponHUDList[myInfo.playerNum].reloadBar.gameObject.activeSelf))
                {
                    if (!perfectReloadDuringCutscene)
                    {
                        Debug.Log("Recarregou = " + LifeBarsManager.instance.weaponHUDList[myInfo.playerNum].reloadBar.gameObject.activeSelf.ToString());
                        reloadSoundInstance.setParameterValue("perfectReload", 1);
                        perfectReloadDuringCutscene = true;
                        reloadPressed = false;
                    }
                }
            }
        }


        myAnimations.SpriteTrail();


        // Height delta is applied here only outside hookshot movement. During a hookshot climb the
        // sprites are instead placed at the current height.
        if (!hookshotMovement && !hookshotClimbing)
        {
            myPhysics.SetHeightDelta(false);
        }
        if (hookshotClimbing)
        {
            myPhysics.SetSpritesAtHeight();
        }

        myPosition = myTransform.position;

        // Hookshot movement drives delta itself, so normal movement is skipped.
        if (!hookshotMovement)
        {
            SetMovement();
        }

        // A dead character keeps moving from its remaining delta but reads no dash or other input.
        if (!dead)
        {
            GetDashInput();
            GetInputs();
        }

        // Wind is added after input and before DetectCollision, so collision sees the pushed
        // velocity.
        ApplyWind();
        if (!hookshotMovement)
        {
            DetectCollision();
        }
        ChangeStatus();

        StaminaRecharge();

        RollJumpAttackFix();


        // Integrates velocity. For example, delta (8, 0) with a game delta time of 0.016 moves the
        // character 0.128 units right.
        myPosition += myPhysics.delta * gameTime.deltaTime;





        // Runs after integration, so this frame's move includes the wind while the next frame
        // starts from the pre-wind delta.
        RecoverFromWind();

        myTransform.position = myPosition;
        // Auto-aim runs only for non-keyboard input. Keyboard players always have the lock and
        // reticle cleared below.
        if (ShouldUseAutoAim() && GlobalInputManager.instance.inputData.GetInputProfile(myInfo.playerNum).myInputType != InputType.Keyboard)
        {
            UpdateFireDirection();
            ChangeAutoAimLockedTarget();
        }
        else if (autoAimReticle.gameObject.activeInHierarchy)
        {
            autoAimReticle.SetActive(false);
        }
        if (GlobalInputManager.instance.inputData.GetInputProfile(myInfo.playerNum).myInputType == InputType.Keyboard)
        {
            DeactivateAutoAim();
        }
    }


    /// <summary>
    /// Pushes delta.x by windDirection * windStrength * Time.deltaTime. For example, strength 60 at
    /// a frame time of 0.02 with right wind adds 1.2. With strength 0 nothing happens and the
    /// snapshots are not refreshed.
    /// </summary>
    public void ApplyWind()
    {
        if (!AffectedByWind())
        {
            return;
        }
        if (LevelController.instance.windStrength != 0)
        {
            if (LevelController.instance.windDirection == AxisDirections.LEFT)
            {
                windDirection = -1;
            }
            if (LevelController.instance.windDirection == AxisDirections.RIGHT)
            {
                windDirection = 1;
            }
            // Both snapshots are needed: RecoverFromWind uses the second to detect whether
            // collision changed delta.x and the first to restore it.
            deltaBeforeWind = myPhysics.delta;
            myPhysics.delta.x += windDirection * LevelController.instance.windStrength * Time.deltaTime;
            deltaBeforeWindCollision = myPhysics.delta;
        }
    }

    /// <summary>
    /// Wind is skipped in every state listed below, including grounded characters with Zsize of 1
    /// or less. In all other states it applies.
    /// </summary>
    public bool AffectedByWind()
    {


        if (usingShovel)
        {
            return false;
        }
        if (fallingIntoHole)
        {
            return false;
        }
        if (recoveringFromFall)
        {
            return false;
        }
        if (landing)
        {
            return false;
        }
        if (myPhysics.Zsize <= 1 && myPhysics.grounded)
        {
            return false;
        }
        if (smallJump)
        {
            return false;
        }

        if (PlayerInfo.cutscene)
        {
            return false;
        }
        if (hookshotClimbing)
        {
            return false;
        }

        if (climbing)
        {
            return false;
        }
        if (hookshotMovement)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Takes the wind push back out after integration. If collision left delta.x unchanged, the
    /// pre-wind value is restored, e.g. 5 becomes 6.2 with wind, then returns to 5, so wind never
    /// builds up over frames.
    /// </summary>
    public void RecoverFromWind()
    {
        if (!AffectedByWind())
        {
            return;
        }
        if (LevelController.instance.windStrength != 0)
        {
            // Collision zeroed horizontal speed against a wall while the player is not
            // wall-kicking.
            if (myPhysics.delta.x == 0 &&
                !wallKicked &&
                myPhysics.currentWall != null)
            {
                // When input points the same way as the wall normal, i.e. away from the wall, the
                // player gets 10 units of speed along the normal. Otherwise delta.x stays zero.
                if (myPhysics.currentWallNormal.x == Mathf.Sign(axis.x) && axis.x != 0)
                {
                    myPhysics.delta.x = myPhysics.currentWallNormal.x * 10;
                }
                else
                {
                    return;
                }
            }
            else
            {
                if (myPhysics.delta.x == deltaBeforeWindCollision.x)
                {
                    myPhysics.delta.x = deltaBeforeWind.x;
                }
            }
        }
    }

    /// <summary>
    /// While jump-attacking in the air with jumping unavailable, the speed is held at exactly 11
    /// along the current direction. A zero delta stays zero.
    /// </summary>
    public void RollJumpAttackFix()
    {
        if (jumpAttacking && !myInfo.canJump && !myPhysics.grounded)
        {
            myPhysics.delta = myPhysics.delta.normalized * 11;
        }

    }

    /// <summary>
    /// Builds speedModifier and acceleration, then eases delta toward the target velocity with
    /// MoveTowards. Some later cases assign speedModifier outright and discard earlier multipliers
    /// (Raquel, stamina, healing, charging, falling); the chip and buff bonuses then multiply on
    /// top.
    /// </summary>
    public virtual void SetMovement()
    {
        // Pushing is off by default each frame and re-enabled below only while input is held.
        myPhysics.canPushOtherObjects = false;
        // Each of these states drives delta itself or holds still, so its current value is left
        // untouched.
        if (hookshotMovement || gotHit || bouncingBack || dashing || companionTime || meeleAttacking || landing || liftingObject || throwingObject || guarding || beginGuarding || fallingIntoHole)
        {
            return;
        }
        // Fishing and digging pin the character in place by zeroing velocity every frame.
        if (fishing || usingShovel)
        {
            myPhysics.delta = Vector3.zero;
            return;
        }
        if (climbing)
        {
            ClimbMovement();
            return;
        }
        else
        {
            // During the climb transition, input is forced straight up.
            if (climbingTransition)
            {
                axis = Vector3.up;
            }
        }
        float speedModifier = 1;

        // While height is changing (a jump or fall), ground speed doubles, or rises 1.5x on
        // diagonals; this does not apply when holding an object or on the jetpack.
        if (myPhysics.heightDelta != 0 && !holdingObject && !usingJetpack)
        {
            speedModifier = 2;
            if (axis.x != 0 && axis.y != 0)
            {
                speedModifier = 1.5f;
            }

        }

        // Running applies only at height 0. It drains 1.5 stamina per second unless a RunnerChip
        // is equipped, and stops on empty stamina or no input.
        if (running && myPhysics.height == 0)
        {
            speedModifier *= 1.5f;
            if (PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("RunnerChip", myInfo.playerNum) == 0)
            {
                DrainStamina(gameTime.deltaTime * 1.5f, false);
            }
            if (staminaDrained)
            {
                running = false;
            }

            if (axis == Vector3.zero)
            {
                running = false;
            }
        }

        // The jetpack has its own steering, eased at 33 per second toward 8 * speedModifier. For
        // example, on the ground that gives 8 * 0.9 = 7.2. It returns early, skipping every
        // modifier below.
        if (usingJetpack)
        {
            speedModifier *= .9f;
            myPhysics.delta.x = Mathf.MoveTowards(myPhysics.delta.x, axis.x * 8f * speedModifier, 33f * gameTime.deltaTime);
            myPhysics.delta.y = Mathf.MoveTowards(myPhysics.delta.y, axis.y * 8f * speedModifier, 33f * gameTime.deltaTime);
            if (axis != Vector3.zero)
            {
                myDirection = axis.normalized;
            }
            return;
        }

        if (ridingSpinner)
        {
            DrainStamina(gameTime.deltaTime, false);
        }

        if (afterJump)
        {
            speedModifier *= 1.5f;
        }
        // On ice at global height 0, low acceleration (15 with input, 7 without) makes the
        // character slide. Speed is raised 1.3x except after a jump.
        if (ice && myPhysics.globalHeight == 0)
        {
            if (axis != Vector3.zero)
            {
                acceleration = 15;
            }
            else
            {
                acceleration = 7;
            }
            if (afterJump)
            {
                speedModifier *= 1f;
            }
            else
            {
                speedModifier *= 1.3f;
            }
        }
        else
        {

            // Strafing without wind uses low acceleration (35 for keyboard, 30 for gamepad) so
            // direction changes feel heavier.
            if (myAnimations.PlayerStrifing() && LevelController.instance.windStrength == 0)
            {
                if (GlobalInputManager.instance.inputData.GetInputProfile(myInfo.playerNum).myInputType == InputType.Keyboard)
                {
                    acceleration = 35;
                }
                else
                {
                    acceleration = 30;
                }
            }
            else
            {
                if (GlobalInputManager.instance.inputData.GetInputProfile(myInfo.playerNum).myInputType == InputType.Keyboard)
                {
                    acceleration = 128;
                }
                else
                {
                    // Gamepad players with no input and no wind decelerate at 35 instead of 128,
                    // so releasing the stick eases to a stop.
                    if (axis != Vector3.zero || LevelController.instance.windStrength != 0)
                    {
                        acceleration = 128;
                    }
                    else
                    {
                        acceleration = 35;
                    }
                }
            }
        }
        if (carryingRaquel)
        {
            speedModifier = .85f;
        }


        // These replace rather than multiply, and only on the ground: 0.7 at death risk, otherwise
        // 0.5 when stamina is drained.
        if (staminaDrained || deathRisk)
        {
            if (myPhysics.height == 0)
            {
                if (deathRisk)
                {
                    speedModifier = .7f;
                }
                else
                {
                    speedModifier = .5f;
                }
            }
        }

        if (healing)
        {
            if (duringReload)
            {
                if (slowWalkDuringReload)
                {
                    speedModifier = .6f;
                    running = false;
                }
            }
            else
            {
                if (slowWalkDuringHeal)
                {
                    speedModifier = .3f;
                    running = false;
                }
            }
        }

        if (meleeCharging)
        {
            speedModifier = .3f;
        }

        // Falling (heightDelta below zero) outside dashes, kicks and jump attacks halves speed. It
        // also cancels healing, unless the player has just left the spinner.
        if (myPhysics.heightDelta < 0 && !dashing && !upwardDash && !wallKicked && !jumpAttacking && !holdingObject)
        {
            speedModifier = 0.5f;
            if (healing && !justLeftSpinner)
            {
                StopAllStatus(true, true, true, true);
                healing = false;
                duringReload = false;
                myAnimations.upperBodyAnimationPlaying = false;
            }

        }

        // The bonuses stack multiplicatively on the ground outside cutscenes. For example, two
        // SpeedChipA give 1.5, and a speed buff makes that 1.875.
        if (!PlayerInfo.cutscene)
        {
            if (myPhysics.grounded && PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("SpeedChipA", myInfo.playerNum) > 0)
            {
                speedModifier *= 1f + (0.25f * PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("SpeedChipA", myInfo.playerNum));
            }

            if (myPhysics.grounded && PseudoSingleton<Helpers>.instance.PlayerHaveBuff(PlayerBuffTypes.Speed, myInfo.playerNum))
            {
                speedModifier *= 1.25f;
            }

            if (myPhysics.grounded && PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("GlitchChip", myInfo.playerNum) > 0)
            {
                speedModifier *= 1.25f;
            }
        }
        // MoveTowards limits each frame's change to acceleration * deltaTime. For example, at 128
        // and 0.016 s, delta.x rises by at most 2.048 per frame toward its target.
        if (!ridingSpinner)
        {
            myPhysics.delta.x = Mathf.MoveTowards(myPhysics.delta.x, axis.x * speed * speedModifier, acceleration * gameTime.deltaTime);
            myPhysics.delta.y = Mathf.MoveTowards(myPhysics.delta.y, axis.y * speed * speedModifier, acceleration * gameTime.deltaTime);


        }

        turning = false;

        // Pushing a pushable object is allowed only when the 8-way input direction equals the
        // 4-way direction of that object's last push. With no pushable nearby, diagonal input
        // never pushes.
        if (axis != Vector3.zero)
        {
            myDirection = axis.normalized;

            if (myPhysics.currentPushableObject != null)
            {
                myPhysics.canPushOtherObjects = true;
                AxisDirections direction = Helpers.Get8AxisDirection(axis.normalized);
                running = false;

                if (direction != PseudoSingleton<Helpers>.instance.Get4AxisDirection(myPhysics.currentPushableObject.myPushablePhysics.lastPushDirection.normalized))
                {
                    myPhysics.canPushOtherObjects = false;
                }
                else
                {
                    myPhysics.canPushOtherObjects = true;
                }


            }
            else
            {
                if (PseudoSingleton<Helpers>.instance.isDiagonal(axis))
                {
                    myPhysics.canPushOtherObjects = false;
                }
                else
                {
                    myPhysics.canPushOtherObjects = true;
                }
            }
        }

        // A riding spinner moves along myDirection regardless of speed: 18 units, or 12 in
        // cutscenes, eased at 22 per second. This applies unless the spinner is grinding at global
        // height 0.5 or lower.
        if (ridingSpinner)
        {
            if (!spinnerGrinding || myPhysics.globalHeight > .5f)
            {
                if (PlayerInfo.cutscene)
                {
                    myPhysics.delta.x = Mathf.MoveTowards(myPhysics.delta.x, myDirection.x * 12, 22f * gameTime.deltaTime);
                    myPhysics.delta.y = Mathf.MoveTowards(myPhysics.delta.y, myDirection.y * 12, 22f * gameTime.deltaTime);
                }
                else
                {
                    myPhysics.delta.x = Mathf.MoveTowards(myPhysics.delta.x, myDirection.x * 18, 22f * gameTime.deltaTime);
                    myPhysics.delta.y = Mathf.MoveTowards(myPhysics.delta.y, myDirection.y * 18, 22f * gameTime.deltaTime);
                }
                myPhysics.canPushOtherObjects = false;
            }
        }
    }

    /// <summary>
    /// One press of a weapon button: starts the fire routine for it, restarting one still running.
    /// </summary>
    public void Fire()
    {
        // The string form is needed so StopCoroutine by name can find a coroutine that was started
        // by name.
        StopCoroutine("FireCoroutine");
        StartCoroutine("FireCoroutine");
    }

    /// <summary>
    /// Whether the player is free to use a weapon or start an action: alive, not in a cutscene,
    /// dialogue or popup, and not busy climbing, healing, riding or using a tool. ignoreAttacking
    /// lets an attack under way pass; ignoreHolding lets a held object pass.
    /// </summary>
    public bool CanFire(bool ignoreAttacking = false, bool ignoreHolding = false)
    {
        if (dead || deathAnimation || freeze || PlayerInfo.cutscene || characterCutscene || teleporting)
            return false;
        // The dialogue and popup singletons may be absent; they block firing only when present.
        if (PseudoSingleton<DialogueSystem>.instance != null && PseudoSingleton<DialogueSystem>.instance.inDialogueMode)
            return false;
        if (PseudoSingleton<PopupManager>.instance != null && PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
            return false;
        if (!ignoreAttacking && (attacking || meeleAttacking || spinAttacking))
            return false;
        if (!ignoreHolding && (holdingObject || liftingObject || throwingObject))
            return false;
        return !(healing || climbing || usingShovel || fishing || ridingMecha || carryingRaquel || hookshotMovement);
    }

    /// <summary>
    /// A press of weapon slot 0 or 1 counts when the slot holds a weapon and the player may attack.
    /// </summary>
    public bool ValidWeaponPress(int weaponSlot)
    {
        // An item named "Null" counts as an empty slot. An attack already under way does not block
        // the press, but holding an object does.
        return myInfo.GetWeaponAtIndex(weaponSlot) != null && myInfo.GetWeaponAtIndex(weaponSlot).itemName != "Null" && CanFire(true, false);
    }

    /// <summary>
    /// A melee swing is still under way.
    /// </summary>
    public bool JustDidAMeleeAttack()
    {
        return meeleAttacking || jumpAttacking || attackingWithAxe;
    }

    /// <summary>
    /// Points fireDirection, and the arm with it, at the locked auto-aim target, else along the
    /// aim stick, else along the walking direction.
    /// </summary>
    public void UpdateFireDirection()
    {
        // An inactive locked target is ignored, and aim falls back to the stick or walking
        // direction.
        if (autoAimLockedTarget != null && autoAimLockedTarget.gameObject.activeInHierarchy)
        {
            fireDirection = (autoAimLockedTarget.transform.position - myTransform.position).normalized;
        }
        else
        {
            Vector3 sideAxis = GlobalInputManager.instance.inputData.GetInputProfile(myInfo.playerNum).GetSideAxis();
            // Stick deflection of half or less is ignored. If myDirection is also zero,
            // fireDirection keeps its previous value.
            if (sideAxis.magnitude > 0.5f)
                fireDirection = sideAxis.normalized;
            else if (myDirection != Vector3.zero)
                fireDirection = myDirection;
        }
        // The arm angle is the Atan2 of the aim in degrees, e.g. aim (0, 1) gives 90 and (-1, 0)
        // gives 180.
        myAnimations.armPivot.eulerAngles = Vector3.forward * Mathf.Atan2(fireDirection.y, fireDirection.x) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Auto-aim is on in the player's input profile and a gun is held.
    /// </summary>
    public bool ShouldUseAutoAim()
    {
        return GlobalInputManager.instance.inputData.GetInputProfile(myInfo.playerNum).autoAim && myInfo.GetCurrentWeaponClass() == EquipmentClass.Gun;
    }

    /// <summary>
    /// Locks the nearest active auto-aim target within autoAimMaxAngle of the walking direction
    /// and puts the reticle on it; with none in reach the lock is cleared.
    /// </summary>
    public void ChangeAutoAimLockedTarget()
    {
        // The cone is measured from myDirection, not from the aim stick. For example, with targets
        // 4 and 6 units away both inside 30 degrees, the 4-unit one is locked; at equal distance
        // the first one found stays.
        SortingObject bestTarget = null;
        float bestDistance = float.MaxValue;
        foreach (SortingObject target in PseudoSingleton<LevelController>.instance.autoAimTargets)
        {
            if (target == null || !target.gameObject.activeInHierarchy)
                continue;
            Vector3 delta = target.transform.position - myTransform.position;
            if (Vector3.Angle(myDirection, delta) > autoAimMaxAngle || delta.magnitude >= bestDistance)
                continue;
            bestTarget = target;
            bestDistance = delta.magnitude;
        }
        autoAimLockedTarget = bestTarget;
        autoAimReticle.SetActive(bestTarget != null);
        if (bestTarget != null)
            autoAimReticle.transform.position = bestTarget.transform.position;
    }

    public void DeactivateAutoAim()
    {
        autoAimLockedTarget = null;
        autoAimSelectedTarget = null;
        if (autoAimReticle.activeSelf)
            autoAimReticle.SetActive(false);
    }

    /// <summary>
    /// A hop on the spinner. leaving marks the small hop that throws the player off, before
    /// StopRidingSpinner; otherwise it is a jump made while riding.
    /// </summary>
    public void JumpWhileRidingSpinner(bool leaving)
    {
        // Marks a riding jump only. The leaving hop clears the flag.
        jumpedWhileRiddingSpinner = !leaving;
        myPhysics.grounded = false;
        myPhysics.gravity = 70f;
        // Gravity is set to 70 for the hop. Its initial upward speed is 10 when leaving,
        // jumpHeight otherwise.
        myPhysics.heightDelta = leaving ? 10f : jumpHeight;
        spinnerEffects.Stop();
        // Tells the ride sound the spinner is off the ground.
        spinnerRidingEvent.setParameterValue("ground", 0f);
    }

    /// <summary>
    /// Undoes StartRidingSpinner: the ride loop, its sound and effects stop, the melee collider
    /// goes back to switching itself off, and the player leaves any rail.
    /// </summary>
    public void StopRidingSpinner()
    {
        ridingSpinner = false;
        spinnerGrinding = false;
        spinnerAttacking = false;
        // Stopping by name only works if the ride routine was started by name.
        StopCoroutine("RidingSpinnerCoroutine");
        spinnerRidingEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        // Released after stop so the fade-out can finish before the instance is freed.
        spinnerRidingEvent.release();
        spinnerEffects.Stop();
        // Re-enables the collider's self-disabling timer, then switches the collider off.
        meeleAttackCollider.GetComponent<DisableAfter>().enabled = true;
        meeleAttackCollider.gameObject.SetActive(false);
        // The player is unparented only when parented to the most recent rail; any other parent is
        // kept.
        if (previousSpinnerRails != null && previousSpinnerRails.Count > 0 && transform.parent == previousSpinnerRails[previousSpinnerRails.Count - 1].transform)
            transform.parent = null;
        myAnimations.ResetAnimations();
    }

    /// <summary>
    /// A dash of the spinner along the walking direction; the spinner's collider does the damage.
    /// </summary>
    public void SpinnerAttack()
    {
        // No new attack starts while one runs or while stamina is drained.
        if (spinnerAttacking || staminaDrained)
            return;
        StartCoroutine(SpinnerAttackCoroutine());
    }

    System.Collections.IEnumerator SpinnerAttackCoroutine()
    {
        spinnerAttacking = true;
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.spinnerWallHitSound);
        // A burst of 20 units along myDirection for 0.3 s of game time, after which the flag
        // clears.
        myPhysics.delta = myDirection * 20f;
        yield return gameTime.WaitForSeconds(0.3f);
        spinnerAttacking = false;
    }

    /// <summary>
    /// The spinner struck something it cannot break: the player bounces back away from it.
    /// </summary>
    public void SpinnerAttackFail(SortingObject bounceBackOrigin)
    {
        // The origin and time are recorded for later use. A null origin stops the attack without
        // any bounce.
        spinnerAttackFailTarget = bounceBackOrigin;
        lastSpinnerAttackFail = Time.time;
        spinnerAttacking = false;
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.spinnerWallHitSound);
        if (bounceBackOrigin != null)
            myPhysics.delta = (myTransform.position - bounceBackOrigin.transform.position).normalized * 10f;
    }

    /// <summary>
    /// The bite while fishing: after 1 to 3 s the fish bites. Pressing interact within 0.25 s of
    /// the bite is perfect (2), within 0.6 s good (1); a press before the bite or none in time is a
    /// miss (-1). Setting endFishingAnimation hands the result to the fishing routine.
    /// </summary>
    System.Collections.IEnumerator DetectFishCycle()
    {
        // Worked timing: with a bite at t = 2, a press at 2.1 scores 2, at 2.4 scores 1, and no
        // press by 2.6 scores -1. Times here use scaled Time.time.
        fishLevel = 0;
        float biteTime = Time.time + UnityEngine.Random.Range(1f, 3f);
        KeyCode interactKey = GlobalInputManager.instance.inputData.GetInputProfile(myInfo.playerNum).interact;
        while (Time.time < biteTime)
        {
            if (ButtonSystem.GetKeyDown(interactKey))
            {
                fishLevel = -1;
                endFishingAnimation = true;
                yield break;
            }
            yield return null;
        }
        // A short weak vibration is the player's cue that the bite has started.
        PseudoSingleton<GlobalInputManager>.instance.WeakVibration(myInfo.playerNum, 0.1f);
        while (Time.time < biteTime + 0.6f)
        {
            if (ButtonSystem.GetKeyDown(interactKey))
            {
                fishLevel = Time.time < biteTime + 0.25f ? 2 : 1;
                endFishingAnimation = true;
                yield break;
            }
            yield return null;
        }
        fishLevel = -1;
        endFishingAnimation = true;
    }
}
