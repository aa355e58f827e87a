/*
 * Runs the player avatar during a run: per-frame movement through a CharacterController, basic
 * attack firing, relic and mobility power activation, health, invincibility and death, bullet-time
 * and time-slow scaling, and the material and animator state. Update drives the frame in a fixed
 * order. UpdateTime and FixPosition run first, and the rest stops early when the avatar is paused,
 * dead, shadow walking or stunned. Power data lives in the managers reached through
 * scr_PowerInfoManager (passive, relics, mobility, attack), so InitializeComponent in Awake must
 * run before any member that touches them. PrepareForRoom resets per-room state on Start and on
 * every later OnEnable. PrepareForPlaythrough sets starting resources, initializes powers and then
 * applies a loaded save state; the static grounded flag is shared by every instance.
 */
using LoF;
using Pathfinding;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class scr_Avatar : MonoBehaviour {
    /// <summary>
    /// Fetched from scr_GOList in InitializeComponent; used to run the death coroutine and to check
    /// whether color swaps are unlocked.
    /// </summary>
    private scr_Player _Player;
    /// <summary>
    /// The scr_UserInput singleton; supplies move and attack directions and the TargetList that
    /// mobility targeting reads and rewrites in place.
    /// </summary>
    protected scr_UserInput _InputManager;
    [System.NonSerialized]
    public CharLevel goalToUnlock;
    [System.NonSerialized]
    public CharLevel goalToUnlockSkins;
    [System.NonSerialized]
    public int goalToUnlockHard = 0;
    public CharacterEnum currentCharacter;

    /// <summary>
    /// Seconds of glide after movement input is released, scaled by the last direction's magnitude
    /// in MoveCharacter.
    /// </summary>
    public float stopingTime = 0.5f;
    [SerializeField] public GameObject levitationWings;
    [SerializeField] public GameObject levitationWings2;
    public GameObject avatarLightPrefab;
    private GameObject _AvatarLight;
    /// <summary>
    /// Cached in Awake so per-frame code avoids repeated transform lookups.
    /// </summary>
    public Transform tr { get; set; }
    public GameObject pelvis;
    [SerializeField]
    public float playerSpeed;
    /// <summary>
    /// Counts down from stopingTime times the released direction's magnitude; zero means no glide
    /// is in progress.
    /// </summary>
    private float _StopingTimer;
    /// <summary>
    /// Inspector speed captured in Start; the base that CalculateSpeed adds bonuses to and scales
    /// by slows.
    /// </summary>
    private float _OriginSpeed;
    public bool SpeedOverriden { get; set; }
    private float _Acceleration;
    private Vector3 _MoveDirection;
    private Vector3 _StopingDirection;
    private CharacterController _Controller;
    float _MobilityPowerTimer;
    /// <summary>
    /// Only blended with inertia on icy floors; elsewhere it is overwritten each frame with the
    /// target speed, and shadow walks seed it on exit.
    /// </summary>
    protected Vector3 _Velocity = Vector3.zero;
    /// <summary>
    /// Floor height from the last successful downward raycast in FixPosition; kept unchanged when
    /// the ray hits nothing.
    /// </summary>
    float _HoverY = 0f;
    protected bool _InvertedControls;
    /// <summary>
    /// Active slow ratios; GetSlow applies only the smallest one, and equal values from different
    /// sources are stored as separate entries.
    /// </summary>
    List<float> _SlowList = new List<float>();
    /// <summary>
    /// Set only by ResetMaxHealth, which keeps it at least 2 and clamps health down to it.
    /// </summary>
    public int MaxHealth { get; set; }

    public bool HeavenOrHell { get; set; }
    public bool HellOrHell { get; set; }
    /// <summary>
    /// Heal clamps this to 0..MaxHealth; LoadState assigns it directly from the save.
    /// </summary>
    public int health { get; set; }
    public int keys { get; set; }
    public int powers { get; set; }
    public int mana { get; set; }
    public int glyphKey { get; private set; }
    public bool glyphKeyFound {
        // Stays true after the key is spent, because spending moves the count into glyphKeyUsed.
        get { return glyphKey > 0 || glyphKeyUsed > 0; }
    }
    public int glyphKeyUsed { get; private set; }
    public int numberOfMobilityCharge { get; set; }
    public int numberOfRelicCharge { get; set; }
    public int bonusMobilityCharge { get; set; }
    public int bonusRelicCharge { get; set; }
    public bool relicPowerChargeInUse { get; set; }
    public bool ShadowWalkChargeInUse { get; set; }
    public bool infiniteCharge { get; set; }

    /// <summary>
    /// Charges are consumed only in combat and outside every cheat, debug and infinite-charge mode;
    /// when false, the power checks treat resources as unlimited.
    /// </summary>
    public bool UseCharge { get { return !(scr_DevManager.Instance.cheatModeAvatar || infiniteCharge || scr_DevManager.Instance.debugDontUseCharge || !IsInCombat()); } }
    /// <summary>
    /// Holds one entry per active invincibility cause; duplicates are allowed, and the avatar stays
    /// invincible until the list is empty.
    /// </summary>
    public List<invincibility> invincibilityList { get; set; }
    /// <summary>
    /// Multiplier for avatar-side timing. UpdateTime sets it to 1 during bullet time and to
    /// 1/_CurrentTimeFactor otherwise, so a 0.5 time slow gives 2 and the avatar keeps its normal
    /// pace.
    /// </summary>
    private float _ReverseTimeRatio = 1f;
    public float timeChangeSpeed;
    public float timeChangeSpeedShadowWalk;
    public float bulletTimeFactor;
    /// <summary>
    /// The eased time factor actually applied; it moves toward _TimeFactorGoal in UpdateTime.
    /// </summary>
    private float _CurrentTimeFactor = 1f;
    private float _TimeFactorGoal = 1f;
    /// <summary>
    /// Time.maximumDeltaTime captured in Awake, scaled by the current time factor on each change.
    /// </summary>
    private float _TimeMaxStepFactor;
    private bool _Hover;
    public List<GameObject> meshes = new List<GameObject>();
    private List<Renderer> _Renderers = new List<Renderer>();
    private List<Material> _BaseMaterials = new List<Material>();
    private List<Material> _TempMaterials = new List<Material>();
    public Animator animator;
    private string _AnimationCurrentState;
    private float _AnimationTimer = 0f;
    private int _SecretMaxHealthBonus = 0;
    public int startingHealth;
    public int startingMana;
    public int startingPower;
    public int startingKey;
    public int startingTutoHealth;
    public int startingTutoMana;
    public int startingTutoPower;
    public int startingTutoKey;
    public bool chooseRandomRelicAtStart;
    public bool chooseRandomPassiveAtStart;
    public bool chooseRandomMobilityAtStart;
    public bool chooseRandomAttackAtStart;
    public Material originalMat;
    public Material matInvincibleHit;
    public float invincibilityTimeOnHit;
    public Avatar_AudioParameters audioParameters;
    public float attackHeight;
    public Transform _ShootingHand;
    protected float basicAttackTimer = 0f;
    /// <summary>
    /// Its delayBetweenShot sets the cooldown that ResetBasicAttackTimer() applies after each shot.
    /// </summary>
    public BasicAttack basicAttackParam { get; set; }

    public float permBuffBasicAttackDamage { get; set; }
    public int permBuffMaxHealthBonus { get; set; }
    public int permBuffPowerBonus { get; set; }

    public MobilityParameters mobilityParameters;
    private scr_PowerInfoManager _powerInfoManager;
    /// <summary>
    /// These four properties go through _powerInfoManager, which is null until InitializeComponent
    /// has found a game manager.
    /// </summary>
    public scr_PassiveManager passive { get { return _powerInfoManager.passive; } }
    public scr_RelicManager relics { get { return _powerInfoManager.relics; } }
    public scr_MobilityManager mobility { get { return _powerInfoManager.mobility; } }
    public scr_AttackPowerManager attack { get { return _powerInfoManager.attack; } }

    public float RelicDamageRatio {
        get {
            // Adds the flat multipliers, then applies the level boost. The boost index is
            // levelIndex - 1 clamped to 0..5, so level 1 uses entry 0 and any level past 6 reuses
            // entry 5.
            return (1f + attack.relicDamage.GetDamageMultiple() + attack.crit.GetRelicBonusDamage(this) + attack.berzerk.GetRelicDamageBoost())
                * (1f + relics.relicDamageBoost[Mathf.Clamp(scr_GameManager.levelIndex - 1, 0, 5)]);
        }
    }

    private GameObject _RelicLeftHandFX;
    private GameObject _RelicRightHandFX;
    public GameObject relicMaterialisationShotDummy;
    public GameObject relicMaterialisationSummonDummy;
    public GameObject relicFXHandPrefab;
    public GameObject relicMaterialisationPrefab;
    private bool _RelicAnimStarted;
    private bool _RelicPausedOffensive;
    private bool _RelicPausedMobility;
    private avatarRelicAnimationEnum _CurrentRelicAnim;
    private float _CurrentRelicAnimSpeed;
    private float _CurrentRelicAnimTime;
    /// <summary>
    /// Set by UpdateAnimation while a Charge pose is held; the next non-Idle ChangeAnimationState
    /// call consumes it and is forced to be non-additive.
    /// </summary>
    private bool _AnyIsNotAdditive;
    public bool isMoving { get; set; }
    public bool isBasicAttacking { get; set; }
    public bool isInHardToKillMode { get { return _HardToKillEnabled; } }
    public bool SpecialPowerBlocked { get; set; }
    public bool IsInDamagingAura { get; set; }
    public bool isRessurected { get; set; }

    public enum SuddenDeath {
        AgingBubble
    }

    /// <summary>
    /// One timer per cause; initialDelay is kept so the countdown label can be shown as a fraction
    /// of the full delay.
    /// </summary>
    private class SuddenDeathTimer {
        public SuddenDeath cause;
        public float timer;

        public float initialDelay;
    }

    public GameObject toActivateInJump;
    public bool hideWingsInJump;

    //Etat de l'avatar
    public static bool grounded = true;
    /// <summary>
    /// Cleared per room in ResetOther; SetIcyFloor never sets it while levitation is active.
    /// </summary>
    private bool _OnIcyFloor;
    protected bool _IsDead;
    protected bool _IsInvincible;
    bool _IsStunned;
    bool _IsChained;
    protected bool _IsShadowWalking;
    bool _OnBulletTime;
    bool _WasOnBulletTime;
    bool _OnRelicStartup;
    bool _OnShadowWalkStartup;
    bool _Started;
    GameObject _ChainedObject;
    avatarAnimationStateEnum _CurrentAnimState;
    avatarAnimationStateEnum _PreviousFramAnimState;
    int _GluedCount;
    /// <summary>
    /// Counts overlapping sources per cause; RemoveSuddenDeath drops the timer only after every
    /// matching entry is gone.
    /// </summary>
    private List<SuddenDeath> _SuddenDeaths = new List<SuddenDeath>();
    private List<SuddenDeathTimer> _SuddenDeathTimers = new List<SuddenDeathTimer>();
    /// <summary>
    /// Debug geometry filled by RefineMobilityPowerTarget, drawn in OnDrawGizmos, and recreated at
    /// the start of each MobilityPowerUpdate.
    /// </summary>
    private List<Ray> _Rays = new List<Ray>();
    private List<Vector3> _SPos = new List<Vector3>();
    private List<Vector3> _SPos2 = new List<Vector3>();

    public GameObject slowedFXPrefab;
    protected GameObject _SlowedFX;
    public GameObject invertedControlsFX;
    private GameObject _InvertedControlsFX;
    private bool _OnMoveEvent;
    public Vector3 debuffFXOffset;

    public TeleportParameters teleportParameters;


    bool _PermanentInvertedControls = false;

    UILabel _SuddenDeathLabel;
    protected float _LastBasicAttackTime;
    /// <summary>
    /// Default empty delegates let these be invoked with no subscribers; ResetOther replaces
    /// onAvatarDamaged with a fresh empty one each room.
    /// </summary>
    public System.Action onAvatarDamaged = delegate () { };
    public System.Action onAvatarDie = delegate () { };
    public System.Action onRoomArrival = delegate () { };
    public float timerHeight = 100f;

    /// <summary>
    /// Room id of the last counted power use; -1 from SetStartingResource means none yet.
    /// </summary>
    private int _LastRoomWherePowerWasUsed;
    private bool _HardToKillEnabled;
    public float endActTeleportTimer = 1.5f;


    public List<Texture> differentTextures;
    /// <summary>
    /// Index into differentTextures of the skin currently written to originalMat.mainTexture.
    /// </summary>
    private int _StartingTexId = 0;
    private bool _SkinInitialized = false;

    /// <summary>
    /// Starts true so Update does nothing until ResetControlsCo clears it one frame after
    /// PrepareForRoom.
    /// </summary>
    private bool _OnPause = true;

    [System.NonSerialized]
    public bool canRefineMobility = true;
    private GameObject _BerzerkFXLeftHand;
    private GameObject _BerzerkFXRightHand;
    private GameObject _BerzerkFXPelvis;
    /// <summary>
    /// End point read every frame by the dynamic walk and jump coroutines; StopDynamicShadowWalk
    /// can move it mid-flight.
    /// </summary>
    Vector3 _DynamicShadowWalkEndPosition;
    /// <summary>
    /// Reset each room; stoneskin triggers on exactly the second activation.
    /// </summary>
    int _AggroZoneActivationCount;

    /// <summary>
    /// Caches the transform and the base maximumDeltaTime before any time scaling, then gathers
    /// components and singletons.
    /// </summary>
    public virtual void Awake() {
        tr = transform;
        _TimeMaxStepFactor = Time.maximumDeltaTime;
        InitializeComponent();
    }

    /// <summary>
    /// Without a game manager the component only supports editor movement, so _Started stays false
    /// and OnEnable and OnDisable do nothing.
    /// </summary>
    public virtual void Start() {
        if (!scr_GameManager.Instance) {
            return;
        }
        _Started = true;
        InitSkin();
        audioParameters.LoadAllAvatarSFX();

        // Captured here, after the inspector value is final, as the base for every later speed
        // recalculation.
        _OriginSpeed = playerSpeed;
        
        animator.SetLayerWeight(1, 1f);
        PrepareForRoom();
    }

    /// <summary>
    /// Skipped before Start has run, because Start already calls PrepareForRoom and a second call
    /// would reset twice.
    /// </summary>
    public virtual void OnEnable() {
        if (!_Started) {
            return;
        }
        if (scr_DevManager.Instance.debugTimeRatio != 1f) {
            Debug.LogWarning("WARNING - USING DEBUG TIME RATIO!");
            Time.timeScale = scr_DevManager.Instance.debugTimeRatio;
        }
        if (passive.levitation.IsActive) {
            animator.SetBool("Levitation", true);
        }
        PrepareForRoom();
    }

    /// <summary>
    /// Resets all per-room state in one pass. ResetControls comes last so that input is re-enabled
    /// only a frame later, after everything else is consistent.
    /// </summary>
    public virtual void PrepareForRoom() {
        Appear();
        scr_GOList.Instance.GetCameraScript().cursor.SetCursor(scr_Cursor.CursorType.Reset);
        ResetInvincibility();
        ResetMat();
        ResetBasicAttack();
        ResetCharges();
        ResetSpeed();
        ResetOther();
        ResetStoneSkin();
        ResetBerzerk();
        ResetSuddenDeath();
        ResetTime();
        ChangeAnimationState(avatarAnimationStateEnum.Reset);
        animator.speed = 1f;

        Vector3 toLook = tr.position + tr.forward;
        tr.RotateToward(toLook);

        ResetControls();
    }

    public void ResetControls(bool debug = false) {
        StartCoroutine(ResetControlsCo(debug));
    }

    /// <summary>
    /// Waits one frame before clearing the pause and block flags. With debug set, it first reports
    /// which state (relic wait or airborne) may have kept controls locked.
    /// </summary>
    IEnumerator ResetControlsCo(bool debug) {
        yield return null;
        if (debug) {
            if (_RelicPausedOffensive) {
                Debug.LogWarning("Controller was waiting for relic anim end");
                scr_FloatingTextManager.instance.DisplayStaticText("Controller was waiting for relic anim end");
            }
            if (!grounded) {
                Debug.LogWarning("Avatar in the air (jump or enterRoom)");
                scr_FloatingTextManager.instance.DisplayStaticText("Avatar in the air (jump or enterRoom)");
            }
        }
        SpecialPowerBlocked = false;
        _RelicPausedOffensive = false;
        _OnPause = false;
        // Forcing grounded here recovers from an interrupted jump or room entry that left the
        // avatar flagged as airborne.
        SetGrounded(true);
        _InputManager.ResetControls(debug);
        SetOnMoveEvent(false);
        mobility.mobilityAbilityStolen = false;
        relics.relicAbilityStolen = false;
    }

    /// <summary>
    /// Order matters: starting resources first, then power initialization, then TryLoadState, which
    /// overwrites resources with saved values.
    /// </summary>
    public void PrepareForPlaythrough() {
        SetStartingResource();

        InitializePowers();

        TryLoadState();

        scr_Analytic.Instance.controllerUsedThisPlaythrough = scr_UserInput.Instance.usingController;
    }

    /// <summary>
    /// Tutorial values, demo overrides or regular starting values are chosen in that priority. In
    /// the demo a zero override means keep the default, so powerOverride 0 with startingPower 3 and
    /// permBuffPowerBonus 1 gives powers 4.
    /// </summary>
    public virtual void SetStartingResource() {
        ResetGlyphKey();
        _SecretMaxHealthBonus = 0;
        bonusMobilityCharge = 0;
        bonusRelicCharge = 0;
        _LastRoomWherePowerWasUsed = -1;
        if (scr_GameManager.Instance.inTutorial != InTutorialEnum.NotInTutorial) {
            keys = startingTutoKey;
            mana = startingTutoMana;
            powers = startingTutoPower;
        }
        else if (scr_GameManager.Instance.buildType == buildTypeEnum.Demo) {
            int keyOverride = scr_GameManager.Instance.demoSettings.keyOverride;
            int manaOverride = scr_GameManager.Instance.demoSettings.manaOverride;
            int powerOverride = scr_GameManager.Instance.demoSettings.powersOverride;
            int healthOverride = scr_GameManager.Instance.demoSettings.healthOverride;

            keys = keyOverride == 0 ? startingKey : keyOverride;
            mana = manaOverride == 0 ? startingMana : manaOverride;
            powers = (powerOverride == 0 ? startingPower : powerOverride) + permBuffPowerBonus;
            // The demo health override is written back into startingHealth so that ResetMaxHealth
            // below builds MaxHealth from it.
            startingHealth = healthOverride == 0 ? startingHealth : healthOverride;
        }
        else {
            keys = startingKey;
            mana = startingMana;
            powers = startingPower + permBuffPowerBonus;
        }
        ResetMaxHealth();
        ResetHealth();
    }

    public int GetRealStaringPower() {
        return startingPower + permBuffPowerBonus;
    }

    /// <summary>
    /// Restores the power lists kept aside, rebuilds MaxHealth, and refills health; ResetHealth
    /// also clears _IsDead.
    /// </summary>
    public void Resurrect() {
        attack.ReactiveOldList();
        mobility.ReactiveOldList();
        passive.ReactiveOldList();
        ResetMaxHealth();
        ResetHealth();
        isRessurected = true;
    }

    /// <summary>
    /// Tears down power visuals and forces a pause even if _OnPause is already true, so the input
    /// manager is paused as well.
    /// </summary>
    public virtual void OnDisable() {
        if (!_Started) {
            return;
        }
        HardToKillDeactivation();
        ResetPowers();
        attack.tesla.HideDrones();
        attack.drone.HideDrones();
        passive.bonusHealthOrb.HideFX();
        passive.xpOrbExtention.HideFX();
        if (_SlowedFX) {
            Destroy(_SlowedFX);
        }
        PauseControls(true, true);
    }

    /// <summary>
    /// Retrieve all components
    /// </summary>
    void InitializeComponent() {
        _Controller = GetComponent<CharacterController>();

        if (!scr_GameManager.Instance) {
            return;
        }
        _Player = scr_GOList.Instance.GetPlayerScript();
        _InputManager = scr_UserInput.Instance;
        _powerInfoManager = scr_PowerInfoManager.instance;
        InitRenderers();
    }

    /// <summary>
    /// Initializes the passive, mobility and attack managers in that order; relics are not
    /// initialized here.
    /// </summary>
    public void InitializePowers() {
        passive.Init();
        mobility.Init();
        attack.Init();
    }

    /// <summary>
    /// Set all the variables that are used during a playthrough related to the player ability 
    /// </summary>
    public void StartGame() {
        PrepareForPlaythrough();
    }

    /// <summary>
    /// Records the stat only when swaps are unlocked and the saved index under the character name
    /// plus LastColor is not 0.
    /// </summary>
    public void SendStartPlaythroughStats() {
        if (scr_Player.Instance.IsColorSwapUnlocked(currentCharacter)) {
            int colorIndex = scr_SaveManager.instance.GetInt(currentCharacter + "LastColor", 0, false);
            if (colorIndex != 0) {
                scr_StatsManager.Instance.AddStat("PlaythroughStartedWithAlteredSkin");
            }
        }
    }

    /// <summary>
    /// Reset all the mobility and relics powers to the "on touch" state.
    /// This function exist because if the player die during a power, it could stay on infinite state.
    /// </summary>
    public void ResetPowers() {
        // An active shadow walk is ended first, so collision ignoring and invincibility from the
        // walk are removed before the managers reset.
        if (_IsShadowWalking) {
            ForceEndMobility();
        }
        CancelTouchTarget();

        ShowMaterial(true);
        Bait_ResetMat();
        ForceTimeSlowStop();

        passive.ResetAll();
        attack.ResetAll();
        relics.Reset();
    }

    protected bool CanBasicAttack() {
        // The product is the effective avatar timescale. Outside bullet time it is about the debug
        // ratio, and in bullet time it is the timeScale itself, so a bulletTimeFactor of 0.02
        // blocks attacks.
        if (Time.timeScale * GetReverseTimeRatio() < 0.05f) {
            return false;
        }
        if (_OnShadowWalkStartup) {
            return false;
        }
        if (_IsShadowWalking) {
            return false;
        }
        if (_OnRelicStartup) {
            return false;

        }
        if (_RelicPausedOffensive) {
            return false;
        }
        if (_RelicAnimStarted) {
            return false;
        }
        if (!_InputManager.CanBasicAttack()) {
            return false;
        }
        if (!grounded) {
            return false;
        }
        if (relics.relicIAmMagic.IsActive()) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// The freeze during relic or mobility targeting applies only to iOS-like behavior, or to a
    /// controller when a bullet-time aiming option is on. The &amp;&amp; binds tighter than ||, so
    /// the controller test covers only the two bullet-time options.
    /// </summary>
    bool canMove() {
        if (scr_PerformanceManager.instance.BehaveLikeIOS || (scr_UserInput.Instance.useBulletTimeOnGlyph || scr_UserInput.Instance.useBulletTimeOnShadowWalk) && scr_UserInput.Instance.usingController) {
            if (_OnRelicStartup) {
                return false;
            }
            if (_OnShadowWalkStartup)  {
                return false;
            }
        }
        if (_RelicPausedMobility) {
            return false;
        }

        if (!grounded) {
            return false;
        }
        if (_OnMoveEvent) {
            return false;
        }
        return true;
    }

    public virtual void Update() {
        // Outside a game session the avatar only responds to EditorMove test input.
        if (!(bool)scr_GameManager.Instance) {
            EditorMove();
            return;
        }
        if (_OnPause) {
            return;
        }
        // Time easing and floor snapping run even while dead, so the time scale keeps returning to
        // normal after death.
        UpdateTime();
        FixPosition();
        if (_IsDead) {
            return;
        }
        // A sudden-death kill ends this frame before inputs are read.
        if (ProcessSuddenDeath())   {
            return;
        }
        // Inputs are updated with the reverse ratio so input timing matches the avatar's pace
        // under slowed time.
        _InputManager.UpdateInputs(GetReverseTimeRatio());
        if (_IsShadowWalking) {
            return;
        }
        if (_IsStunned) {
            return;
        }
        // Relic targeting takes priority; mobility targeting is polled only when no relic is
        // awaiting a target.
        if (GetOnRelicPowerAction()) {
            relics.WaitForTarget();
        }
        else if (GetOnMobilityPowerAction()) {
            MobilityPowerUpdate();
            // MobilityPowerUpdate may start a shadow walk this frame; the walk coroutine then owns
            // the position, so normal movement is skipped.
            if (_IsShadowWalking) {
                return;
            }
        }
        UpdateBasicAttack();

        UpdateMovement();

        UpdateAnimation();

        passive.Update();
        attack.Update();
        mobility.Update();

        // Falling below y = -25 kills the avatar with avoidCheat set, so cheat mode cannot leave
        // it falling forever.
        if (tr.position.y <= -25f) {
            Die(true);
        }

        if (scr_InGamePauseButton.onPause) {
            if (Input.GetKeyDown(KeyCode.RightControl)) {
                scr_PanelManager.Instance.GetOrAddPanel("ControlsSettingsForController");
            }
        }
    }

    /// <summary>
    /// Snaps to the floor again after other scripts have moved the avatar this frame.
    /// </summary>
    protected virtual void LateUpdate() {
        FixPosition();
    }

    private void FixedUpdate() {
    }


    private void FixPosition() {
        // Mask of Ground and Hole; the & 31 keeps each shift inside a 32-bit mask.
        int mask = 1 << Layer.Ground;
        mask = mask + (1 << (Layer.Hole & 31));
        RaycastHit hit;
        // Casts from 10 units above down 20 units, so floors up to 10 units below the avatar are
        // found. With a hit at y = 0, a grounded avatar is placed at y = 0.1.
        if (Physics.Raycast(tr.position + Vector3.up * 10f, -Vector3.up, out hit, 20f, mask)) {
            _HoverY = hit.point.y;
        }
        if (grounded) {
            Vector3 pos = tr.position;
            pos.y = _HoverY + 0.1f;
            tr.position = pos;
        }
    }

    /// <summary>
    /// Counts damage taken in rooms whose config carries the HeavenOrHell modifier; does nothing
    /// without an active room.
    /// </summary>
    public void CheckForDamageInHeavenOrHell() {
        if (!scr_GOList.Instance.currentActiveRoom) {
            return;
        }
        if (!scr_GOList.Instance.currentActiveRoom.myConfig.containModifier) {
            return;
        }
        if (scr_GOList.Instance.currentActiveRoom.myConfig.modifierType == modifierTypeEnum.HeavenOrHell) {
            scr_StatsManager.Instance.AddStat("DamageInHeavenOrHell");
        }
    }

    /// <summary>
    /// Returns true when the hit should be dropped entirely: op mode, dead, zero damage,
    /// invincible, inactive, or any trap or obstacle hit while trap invulnerability is active.
    /// </summary>
    bool CanIgnoreDamage(int amount, string sourceName, scr_NmeMain source, GameObject sourceGo) {
        if (scr_DevManager.Instance.opMode) {
            return true;
        }

        // If already dead, return
        if (_IsDead) {
            return true;
        }

        // If no Damage, return
        if (amount == 0) {
            return true;
        }

        // If Invincible, return
        if (_IsInvincible) {
            return true;
        }

        if (!gameObject.activeInHierarchy) {
            return true;
        }
        if (passive.trapInvulnerability.IsActive) {
            if (sourceName == "Trap" || sourceName == "Obstacle") {
                // Trap hits inside minimumDelay of the last absorbed one are ignored with no
                // effect; otherwise the time is recorded and an effect is spawned. Both paths
                // ignore the damage.
                if (passive.trapInvulnerability.LastTime + passive.trapInvulnerability.minimumDelay > Time.time) {
                    return true;
                }
                passive.trapInvulnerability.LastTime = Time.time;
                var stunEffect = Instantiate(passive.trapInvulnerability.fxPrefab, tr.position, Quaternion.identity) as GameObject;
                if (sourceGo) {
                    stunEffect.transform.RotateToward(sourceGo.transform.position);
                }
                else {
                    // Without a source object, the effect gets a random yaw at a 90-degree pitch.
                    stunEffect.transform.localRotation = Quaternion.Euler(90, Random.Range(0f, 360f), 0);
                }
                stunEffect.transform.parent = tr;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Stoneskin absorbs one hit, breaks, and grants its own short invulnerability through
    /// StoneskinDeactivate; subclasses can add other shields.
    /// </summary>
    public virtual bool TryShieldDamage(int amount, string sourceName, scr_NmeMain source, GameObject sourceGo) {
        if (passive.stoneSkin.active) {
            LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.enchantments.stoneskinAbsorb);
            StoneskinDeactivate();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Uses the projectile's damageName as the source so stats and trap checks see it.
    /// </summary>
    public virtual bool ReceiveDamage(int amount, scr_Projectile proj) {
        return ReceiveDamage(amount, proj.damageName, null, proj.gameObject);
    }

    /// <summary>
    /// Returns false only when the hit is ignored; a shielded hit still returns true and still
    /// breaks chains and clears timed inverted controls. HellOrHell adds its extra damage before
    /// the ignore checks, so 1 damage with extraDamage 1 becomes 2.
    /// </summary>
    public virtual bool ReceiveDamage(int amount, string sourceName = "Unknown", scr_NmeMain source = null, GameObject sourceGo = null) {
        if (HellOrHell) {
            amount += scr_ChallengeData.instance.extraDamage;
        }
        if (CanIgnoreDamage(amount, sourceName, source, sourceGo)) {
            return false;
        }
        if (!TryShieldDamage(amount, sourceName, source, sourceGo)) {
            onAvatarDamaged();
            scr_ScoreManager.instance.PlayerHit();
            // Heal with a negative amount may call Die, which sets _IsDead; the check below relies
            // on that.
            Heal(-amount);
            scr_Vigneting._VI.StartHitVignet();
            switch (currentCharacter) {
            case CharacterEnum.BigMo:
                LoF_AudioUtilities.PlaySFX(audioParameters.hurt_BigMo);
                break;
            case CharacterEnum.Mukai:
            case CharacterEnum.Rasimov:
            default:
                LoF_AudioUtilities.PlaySFX(audioParameters.hurt);
                break;
            }
            SendDamageStats(amount, sourceName, source, sourceGo);

            // If Dead
            if (_IsDead) {
                if (!string.IsNullOrEmpty(sourceName) && sourceName != "Unknown") {
                    scr_StatsManager.Instance.AddStat("AvatarKilledBy_" + sourceName);
                }
                return true;
            }
            // The hit shader is skipped while hard-to-kill has its own shader active.
            if (!isInHardToKillMode) {
                scr_GOList.Instance.GetCameraScript().ActiveHitShader(true);
            }
            StartHitInvulnerability();
            if (attack.berzerk.IsActive) {
                attack.berzerk.GotHit(this);
            }
            if (passive.selfLastHit.IsActive) {
                passive.selfLastHit.SpawnLoot(tr.position);
            }
        }
        // If chained, break chain
        if (_IsChained) {
            BreakChain();
        }

        if (attack.meleeDamage.onlyIfDamaged) {
            attack.meleeDamage.tryMeleeDamage(source);
        }

        if (_InvertedControls) {
            ResetInvertedControlsNow();
        }
        passive.frozenRevenge.ReceiveDamage(this, sourceName);
        return true;
    }

    /// <summary>
    /// The extended passive adds to the base duration and swaps in its own material; otherwise
    /// HitInvincibleCo falls back to matInvincibleHit.
    /// </summary>
    void StartHitInvulnerability()  {
        if (passive.invulnerabilityExtended.IsActive) {
            StartCoroutine(HitInvincibleCo(invincibilityTimeOnHit + passive.invulnerabilityExtended.addedDuration,
                passive.invulnerabilityExtended.newInvulnerabilityMaterial));
        }
        else  {
            StartCoroutine(HitInvincibleCo(invincibilityTimeOnHit));
        }
    }

    void SendDamageStats(int amount, string sourceName = "Unknown", scr_NmeMain source = null, GameObject sourceGo = null) {
        // Each hit zeroes these consecutive-streak stats through KeepNew, then adds the damage to
        // the totals.
        scr_StatsManager.Instance.SetStat("InARow_AnyCreatureKilled_Hurt", 0, StatOverride.KeepNew);
        scr_StatsManager.Instance.SetStat("InARow_Artifact_Damage", 0, StatOverride.KeepNew);
        scr_StatsManager.Instance.SetStat("InARow_Cultist_Damage", 0, StatOverride.KeepNew);
        scr_StatsManager.Instance.SetStat("InARow_NeedleHead_Damage", 0, StatOverride.KeepNew);
        scr_StatsManager.Instance.SetStat("InARow_RoomCleared_Damage", 0, StatOverride.KeepNew);
        scr_StatsManager.Instance.AddStat("DamageTaken", amount);
        CheckForDamageInHeavenOrHell();

        if (!string.IsNullOrEmpty(sourceName) && sourceName != "Unknown") {
            scr_StatsManager.Instance.AddStat("AvatarHitBy_" + sourceName);
            // All poison variants also feed one shared counter.
            if (sourceName == "Poison" || sourceName == "Poison_Elite" || sourceName == "Poison_MiniBoss2") {
                scr_StatsManager.Instance.AddStat("AvatarHitBy_AnyPoison");
            }
        }
        if (scr_GOList.Instance.currentActiveRoom != null) {
            if (scr_GOList.Instance.currentActiveRoom.myConfig.HadBoss) {
                scr_StatsManager.Instance.AddStat("DamageTakenInBossRoom", amount);
            }
        }
    }

    protected virtual void OnDie() {
    }

    /// <summary>
    /// Launch die actions
    /// </summary>
    /// <param name="avoidCheat"></param>
    public void Die(bool avoidCheat = false) {
        // Cheat mode blocks death unless avoidCheat is set. With the hard-to-kill passive, in a
        // combat room or with no room, the first death starts a survival countdown instead. A
        // later death hides its UI and dies normally.
        if (scr_DevManager.Instance.cheatModeAvatar && !avoidCheat) {
            return;
        }
        if (_IsDead) {
            return;
        }
        var currentRoom = scr_GOList.Instance.GetCurrentRoomScript();
        if (passive.rasimovHardToKill.IsActive) {
            if (!currentRoom || currentRoom.myConfig.roomType == roomTypeEnum.Combat) {
                if (!passive.rasimovHardToKill.AlreadyUsed) {
                    HardToKillActivation();
                    StartCoroutine(DelayBeforeDeath(passive.rasimovHardToKill.survivalTime));
                    passive.rasimovHardToKill.AlreadyUsed = true;
                    return;
                }
                else {
                    OnHardToKillAlreadyUsed();
                }
            }
        }
        ExecuteDeath();
    }

    /// <summary>
    /// Deletes the save state before anything else so that a death cannot be resumed from a save.
    /// </summary>
    void ExecuteDeath() {
        if (_IsDead) {
            return;
        }
        scr_SaveManager.instance.DeleteSaveState();
        if (scr_GameManager.Instance.inTutorial == InTutorialEnum.NotInTutorial) {
            if (currentCharacter == CharacterEnum.BigMo) {
                LoF_AudioUtilities.PlaySFX(audioParameters.death_BigMo);
            }
            else {
                LoF_AudioUtilities.PlaySFX(audioParameters.death);
            }
        }
        else {
            LoF_AudioUtilities.PlaySFX(audioParameters.tutorial_Death);
        }
        // On the last-hit step of the cards tutorial, death goes through the tutorial route, which
        // sets _IsDead itself.
        if (scr_GameManager.Instance.inTutorial == InTutorialEnum.CardsTutorial && scr_TutorialManager.Instance.m_IsLastHitTuto) {
            DieInTutorialByUnsuccessChallenge(true);
            return;
        }
        // Set before teardown so that reentrant Die or ReceiveDamage calls during the teardown
        // return early.
        _IsDead = true;
        OnDie();
        scr_ScoreManager.instance.PlayerDead();

        ResetMat();
        ResetPowers();
        passive.DisableAll();
        attack.DisableAll();
        mobility.DisableAll();
        HardToKillDeactivation();

        PauseControls(true);
        ChangeAnimationState(avatarAnimationStateEnum.Death);
        StartCoroutine(_Player.AvatarDeath(true));
    }
    /// <summary>
    /// Counts down after a lethal hit and stops early once health rises above 0. The label shows
    /// whole seconds rounded up, so a 3 s delay reads 3, then 2 after 1 s, with a tick sound on
    /// each change; at the end, health decides death or revival.
    /// </summary>
    IEnumerator DelayBeforeDeath(float delay) {
        float timer = 0f;
        UILabel timerLabel = scr_PanelManager.Instance.GetPanelLevel().fxContainers.hardToKillTimerLabel;
        int labelValueLast = Mathf.CeilToInt(delay);
        int labelValue = labelValueLast;
        while (timer < delay) {
            yield return null;
            if (health > 0) {
                break;
            }
            timer += Time.deltaTime;
            labelValue = Mathf.CeilToInt(delay - timer);
            if (labelValue != labelValueLast) {
                LoF_AudioUtilities.PlaySFX(audioParameters.special_Rasimov.hardToKillCountdown);
            }
            timerLabel.text = labelValue.ToString();
            labelValueLast = labelValue;
        }
        if (health <= 0) {
            ExecuteDeath();
            // ExecuteDeath already turns the mode off, so this call returns at once in that case.
            HardToKillDeactivation();
        }
        else {
            LoF_AudioUtilities.PlaySFX(audioParameters.special_Rasimov.hardToKillRevive);
            scr_StatsManager.Instance.AddStat("HardToKillSurvived");
            if (isInHardToKillMode) {
                HardToKillDeactivation();
            }
        }
    }

    public void DieInTutorialByUnsuccessChallenge() {
        DieInTutorialByUnsuccessChallenge(false);
    }

    /// <summary>
    /// Ends the tutorial attempt as a death: it strips powers, zeroes powers, and pauses controls.
    /// naturalDeath controls whether the death animation plays and is passed to the player's death
    /// coroutine.
    /// </summary>
    public void DieInTutorialByUnsuccessChallenge(bool naturalDeath) {
        if (_IsDead) {
            return;
        }
        _IsDead = true;
        scr_TutorialManager.Instance.m_LastHotManagerAlreadySpawn = false;
        scr_PanelManager.Instance.onCardTranslation = true;
        ResetMat();
        ResetPowers();
        passive.DisableAll();
        attack.DisableAll();
        mobility.DisableAll();
        scr_GOList.Instance.GetCurrentAvatarScript().powers = 0;
        PauseControls(true);
        if (naturalDeath) {
            ChangeAnimationState(avatarAnimationStateEnum.Death);
        }
        StartCoroutine(_Player.AvatarDeath(naturalDeath));
    }

    void EditorMove() {
        Vector3 moveDirection = Vector3.zero;

        // Key input overrides the analog axis. Axes are mapped to diagonal world directions, so Up
        // plus Right gives (1,0,1)+(1,0,-1), which normalizes to +x.
        float axis = (scr_InputManager.GetKey("Up") ? 1 : 0) + (scr_InputManager.GetKey("Down") ? -1 : 0);

        moveDirection += (axis == 0 ? Input.GetAxis("Vertical") : axis) * (Vector3.forward + Vector3.right);
        axis = (scr_InputManager.GetKey("Right") ? 1 : 0) + (scr_InputManager.GetKey("Left") ? -1 : 0);
        moveDirection += (axis == 0 ? Input.GetAxis("Horizontal") : axis) * (Vector3.right + Vector3.back);

        MoveCharacter(moveDirection.normalized);
        if (moveDirection.sqrMagnitude > 0.01f) {
            ChangeAnimationState(avatarAnimationStateEnum.FrontRun);

            // _MoveDirection was just set by InternalMove through MoveCharacter, so the avatar
            // faces its new movement.
            tr.forward = _MoveDirection;
        }
        else {
            ChangeAnimationState(avatarAnimationStateEnum.Idle);
        }
    }

    /// <summary>
    /// When movement is blocked, any glide is cancelled and velocity is zeroed immediately.
    /// </summary>
    void UpdateMovement() {
        if (!canMove()) {
            _StopingTimer = 0;
            isMoving = false;
            InternalMove(Vector3.zero);
            return;
        }
        MoveCharacter(_InputManager.MoveDirection);
    }

    /// <summary>
    /// Inverted controls flip the input. On release it glides along the last direction, scaling it
    /// by timer/stopingTime. With stopingTime 0.5 and a unit direction, the timer starts at 0.5 and
    /// the avatar is at half speed after 0.25 s.
    /// </summary>
    void MoveCharacter(Vector3 moveDirection) {
        if (_InvertedControls) {
            moveDirection *= -1f;
        }

        if (isMoving && moveDirection == Vector3.zero) {
            _StopingDirection = _MoveDirection;
            _StopingTimer = stopingTime * _StopingDirection.magnitude;
        }

        isMoving = moveDirection != Vector3.zero;

        if (isMoving) {
            InternalMove(moveDirection);
        }
        else if (_StopingTimer > 0) {
            // The timer is decreased before moving, using the reverse ratio, so the glide keeps
            // its length under time slow.
            _StopingTimer = Mathf.Max(_StopingTimer - Time.deltaTime * GetReverseTimeRatio(), 0);
            InternalMove(_StopingDirection * _StopingTimer / stopingTime);
        }
        else {
            InternalMove(Vector3.zero);
        }
    }

    /// <summary>
    /// The target velocity is the direction times 85% of playerSpeed. Ice blends toward it by a
    /// factor from the iciness settings, chosen by how fast the avatar already moves; elsewhere the
    /// velocity jumps straight to the target.
    /// </summary>
    void InternalMove(Vector3 newDir) {
        _MoveDirection = newDir;
        var targetSpeed = _MoveDirection * playerSpeed * 0.85f;


        if (_OnIcyFloor) {
            var inertiaBuildingFactor = 1f - Mathf.Lerp(scr_ChallengeData.instance.avatarStoppedIcinessFactor * 0.97f,
       scr_ChallengeData.instance.avatarMovingIcinessFactor,
       MyExtensions.Get(CurveType.FakeSqrt, _Velocity.magnitude / (playerSpeed * 0.85f)));

            // Scaling by frame time over fixed step keeps inertia similar across frame rates: a
            // 0.01 s frame with a 0.02 s fixed step halves the blend.
            inertiaBuildingFactor *= Time.deltaTime / Time.fixedDeltaTime;
            _Velocity = targetSpeed * inertiaBuildingFactor + _Velocity * (1 - inertiaBuildingFactor);
        }
        else {
            _Velocity = targetSpeed;
        }

        // Without a controller the velocity is still tracked but nothing moves.
        if (!_Controller) {
            return;
        }
        var dir = transform.position;
        _Controller.Move(_Velocity * Time.deltaTime * GetReverseTimeRatio());//FRAME RATE INDEPENDENT MOVEMENT (quite)
        // On ice, if the controller moved less than the velocity implied because of a wall,
        // velocity drops to the measured movement so inertia does not build against walls.
        if (_OnIcyFloor) {
            var movedDelta = (transform.position - dir);
            var newDirWL = (movedDelta) / Time.deltaTime * GetReverseTimeRatio();
            if (newDirWL.sqrMagnitude < _Velocity.sqrMagnitude) {
                _Velocity = newDirWL;
            }
        }
    }

    /// <summary>
    /// Levitation ignores ice, so the flag is forced off while it is active.
    /// </summary>
    public void SetIcyFloor(bool icy) {
        _OnIcyFloor = icy && !passive.levitation.IsActive;
    }

    public CharacterController GetController() {
        return _Controller;
    }


    /// <summary>
    /// Active or not the chain. An enemy hit by the avatar can call this methode
    /// </summary>
    /// <param name="enable"></param>
    public void Chain(bool enable, GameObject objChained) {
        // Records the chain and its source object; disabling drops the reference.
        _IsChained = enable;
        if (enable) {
            _ChainedObject = objChained;
        }
        else {
            _ChainedObject = null;
        }
    }

    /// <summary>
    /// Allow you to break the enemy's chain
    /// </summary>
    public void BreakChain() {
        // Asks the chained object to SelfDestruct (receiver optional) and clears the chain, but
        // only while that object still exists.
        if (!_IsChained) {
            return;
        }
        if (_ChainedObject && !_ChainedObject.Equals(null)) {
            _ChainedObject.SendMessage("SelfDestruct", SendMessageOptions.DontRequireReceiver);
            Chain(false, null);
        }
    }

    /// <summary>
    /// Return if the Avatar is currently chain
    /// </summary>
    /// <returns></returns>
    public bool GetChain() {
        return _IsChained;
    }

    /// <summary>
    /// Dead or invincible avatars cannot be stunned. Re-stunning cancels the pending reset so the
    /// newest duration wins, and any power targeting is cancelled.
    /// </summary>
    public void SetStunned(float timer) {
        // If already dead, return
        if (_IsDead) {
            return;
        }

        // If Invincible, return
        if (_IsInvincible) {
            return;
        }

        CancelInvoke("ResetStun");

        CancelTouchTarget();

        _IsStunned = true;
        ChangeAnimationState(avatarAnimationStateEnum.Idle);
        // Invoke runs on scaled time, so bullet time or time slow lengthens the stun in real
        // seconds.
        Invoke("ResetStun", timer);
    }

    void ResetStun() {
        _IsStunned = false;
    }

    /// <summary>
    /// Will slow the player speed
    /// </summary>
    public void SetSlow(float slowdownRatio, float timer) {
        // Invincibility blocks new timed slows; existing slows keep running.
        if (_IsInvincible) {
            return;
        }
        StartCoroutine(AddTimedSlow(slowdownRatio, timer));
    }

    public void SetSlow(float slowdownRatio) {
        // Untimed slow that lasts until RemoveSlow is called with the same ratio; it spawns no
        // effect.
        _SlowList.Add(slowdownRatio);
        CalculateSpeed();
    }

    public void RemoveSlow(float slowdownRatio) {
        // Removes one matching entry; the effect is destroyed once no slow remains.
        _SlowList.Remove(slowdownRatio);
        CalculateSpeed();
        if (_SlowList.Count == 0) {
            Destroy(_SlowedFX);
        }
    }

    /// <summary>
    /// The slow effect is created only for the first concurrent slow and follows the avatar at
    /// debuffFXOffset; it is destroyed when the last entry leaves.
    /// </summary>
    IEnumerator AddTimedSlow(float slowdownRatio, float timer) {
        if (!_SlowedFX) {
            _SlowedFX = Instantiate(slowedFXPrefab, tr.position, tr.rotation) as GameObject;
            _SlowedFX.transform.parent = tr;
            _SlowedFX.GetComponent<scr_Follower>().offset = debuffFXOffset;
        }
        _SlowList.Add(slowdownRatio);
        CalculateSpeed();
        // WaitForSeconds uses scaled time, so slowed time stretches the slow.
        yield return new WaitForSeconds(timer);
        _SlowList.Remove(slowdownRatio);
        CalculateSpeed();
        if (_SlowList.Count == 0) {
            Destroy(_SlowedFX);
        }
    }

    /// <summary>
    /// The permanent flag makes timed inversions and the reset on damage do nothing until
    /// ResetInvertedControl.
    /// </summary>
    public void SetPermanentInvertedControls() {
        _PermanentInvertedControls = true;
        if (_InvertedControlsFX) {
            Destroy(_InvertedControlsFX);
        }
        _InvertedControls = true;
        _InvertedControlsFX = Instantiate(invertedControlsFX, tr.position, tr.rotation) as GameObject;
        _InvertedControlsFX.transform.parent = tr;
        _InvertedControlsFX.GetComponent<scr_Follower>().offset = debuffFXOffset;
        LoF_AudioUtilities.PlaySFX(audioParameters.confused);
    }

    /// <summary>
    /// Clears both permanent and timed inversion along with its effect.
    /// </summary>
    public void ResetInvertedControl() {
        _PermanentInvertedControls = false;
        _InvertedControls = false;
        Destroy(_InvertedControlsFX);
    }

    /// <summary>
    /// Inverted X and Z inputs for a certain amount of time
    /// </summary>
    /// <param name="invertedControlDuration"></param>
    public void SetInvertedControls(float invertedControlDuration) {
        // Invincibility and an existing permanent inversion block this. A zero duration means
        // permanent; otherwise an active timer is restarted with the new duration.
        if (_IsInvincible) {
            return;
        }

        if (_PermanentInvertedControls) {
            return;
        }

        if (invertedControlDuration == 0) {
            SetPermanentInvertedControls();
            return;
        }

        if (_InvertedControls) {
            StopCoroutine("ResetInvertedControls");
        }
        if (_InvertedControlsFX) {
            Destroy(_InvertedControlsFX);
        }
        _InvertedControls = true;
        _InvertedControlsFX = Instantiate(invertedControlsFX, tr.position, tr.rotation) as GameObject;
        _InvertedControlsFX.transform.parent = tr;
        _InvertedControlsFX.GetComponent<scr_Follower>().offset = debuffFXOffset;
        LoF_AudioUtilities.PlaySFX(audioParameters.confused);
        // Started by name so StopCoroutine with the same string can cancel it on re-trigger or on
        // damage.
        StartCoroutine("ResetInvertedControls", invertedControlDuration);
    }

    /// <summary>
    /// Useful when the avatar hit the inner or outer boundary, or if die.
    /// </summary>
    void ResetInvertedControlsNow() {
        // Used when the avatar takes damage; it leaves permanent inversion alone.
        if (_PermanentInvertedControls) {
            return;
        }
        StopCoroutine("ResetInvertedControls");
        _InvertedControls = false;
        Destroy(_InvertedControlsFX);
    }

    /// <summary>
    /// Reset the inverted controls timer
    /// </summary>
    /// <param name="invertedControlDuration"></param>
    /// <returns></returns>
    IEnumerator ResetInvertedControls(float invertedControlDuration) {
        // Scaled-time wait, so slowed time lengthens the inversion.
        yield return new WaitForSeconds(invertedControlDuration);
        _InvertedControls = false;
        Destroy(_InvertedControlsFX);
    }

    #region ForceRecoilHit

    /// <summary>
    /// Push the player in the opposite direction of an Origin point from an enemy or a projectile with default distance. The origin point is generaly the enemy position, but it could be the enemy movement point
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="pbForce"></param>
    /// <param name="frmDuration"></param>
    /// <returns></returns>
    public IEnumerator AvatarPushBack(Vector3 pos, float pbForce, int frmDuration) {
        // If already dead, return
        if (_IsDead) {
            yield break;
        }

        // If Invincible, return
        if (_IsInvincible) {
            yield break;
        }
        // Pushes away from pos for frmDuration physics steps, moving pbForce times fixedDeltaTime
        // each step. It stops at the first boundary or obstacle the controller-radius sphere would
        // hit, so pbForce 10 over 5 steps at 0.02 moves at most 1 unit.
        Vector3 dir = (tr.position - pos).normalized;

        int mask = 1 << Layer.InnerBoundary;
        mask = mask + (1 << (Layer.OuterBoundary & 31));
        mask = mask + (1 << (Layer.Obstacle & 31));

        for (int i = 0; i < frmDuration; i++) {
            // Test for collision
            RaycastHit hit;
            if (Physics.SphereCast(tr.position, GetComponent<CharacterController>().radius, dir, out hit, pbForce * Time.fixedDeltaTime, mask)) {
                break;
            }
            // The transform is moved directly, bypassing CharacterController collision; the sphere
            // cast above is the only collision test.
            tr.position += dir * pbForce * Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }
    }

    #endregion ForceRecoilHit

    /// <summary>
    /// Ignored while hard-to-kill is active. Each call counts one more source of this cause, but
    /// only one timer exists per cause and it keeps the shorter delay.
    /// </summary>
    public void AddSuddenDeath(SuddenDeath cause, float delay) {
        if (isInHardToKillMode) {
            return;
        }
        if (cause == SuddenDeath.AgingBubble) {
            scr_StatsManager.Instance.AddStat("DeathBubbleEntered");
        }
        _SuddenDeaths.Add(cause);
        for (int i = 0; i < _SuddenDeathTimers.Count; i++) {
            if (_SuddenDeathTimers[i].cause == cause) {
                if (_SuddenDeathTimers[i].timer > delay) {
                    _SuddenDeathTimers[i].timer = delay;
                }
                return;
            }
        }
        _SuddenDeathTimers.Add(new SuddenDeathTimer { cause = cause, timer = delay, initialDelay = delay });
        // The Timer panel and label are created with the first timer; later frames update them in
        // UpdateSuddenDeathLabel.
        if (!_SuddenDeathLabel) {
            UIPanel panel = scr_PanelManager.Instance.GetOrAddPanel("Timer");
            _SuddenDeathLabel = panel.GetComponentInChildren<UILabel>();
            _SuddenDeathLabel.text = Mathf.CeilToInt(delay).ToString();
        }
    }

    /// <summary>
    /// Removes one source; the timer survives while another source of the same cause, such as an
    /// overlapping bubble, remains.
    /// </summary>
    public void RemoveSuddenDeath(SuddenDeath cause) {
        _SuddenDeaths.Remove(cause);
        if (!_SuddenDeaths.Contains(cause)) {
            for (int i = 0; i < _SuddenDeathTimers.Count; i++) {
                if (_SuddenDeathTimers[i].cause == cause) {
                    _SuddenDeathTimers.RemoveAt(i);
                    break;
                }
            }
        }
        if (_SuddenDeathTimers.Count == 0) {
            scr_PanelManager.Instance.DeletePanel("Timer");
        }
    }

    /// <summary>
    /// Timers tick on scaled time. The first to expire kills through Heal(-9999), which goes
    /// through Die, so cheat mode or DontDamage can stop the death. Every sudden death is then
    /// cleared and the frame ends.
    /// </summary>
    bool ProcessSuddenDeath() {
        for (int i = 0; i < _SuddenDeathTimers.Count; i++) {
            _SuddenDeathTimers[i].timer -= Time.deltaTime;
            if (_SuddenDeathTimers[i].timer <= 0) {
                Debug.Log("And, suddenly!.... you died");
                if (scr_DevManager.Instance.cheatModeAvatar) {
                    scr_FloatingTextManager.instance.DisplayStaticText("You just died");
                    _SuddenDeathTimers.RemoveAt(i);
                    i--;
                }
                else {
                    _SuddenDeathLabel.text = "0";
                }
                _SuddenDeathLabel.color = Color.red;
                Heal(-9999);
                ResetSuddenDeath();
                return true;
            }
        }
        UpdateSuddenDeathLabel();
        return false;
    }

    void UpdateSuddenDeathLabel() {
        // The timer with the least time left drives the label; with none, minDelay stays at 1000
        // and the panel is removed.
        float minDelay = 1000f;
        float ratio = 0f;
        for (int i = 0; i < _SuddenDeathTimers.Count; i++) {
            if (minDelay > _SuddenDeathTimers[i].timer) {
                float newRatio = _SuddenDeathTimers[i].timer / _SuddenDeathTimers[i].initialDelay;
                minDelay = _SuddenDeathTimers[i].timer;
                ratio = newRatio;
            }
        }
        // Shows the remaining fraction as 3, 2 or 1 whatever the real delay: with 6 s initial and
        // 4 s left, ratio 0.667 shows 2.
        int timer = Mathf.CeilToInt(ratio * 3f);
        if (minDelay <= 0 || minDelay >= 999) {
            if (_SuddenDeathLabel) {
                scr_PanelManager.Instance.DeletePanel("Timer");
                _SuddenDeathLabel = null;
            }
        }
        else {
            if (!_SuddenDeathLabel) {
                UIPanel panel = scr_PanelManager.Instance.GetOrAddPanel("Timer");
                _SuddenDeathLabel = panel.GetComponentInChildren<UILabel>();
            }
            // On the last third the label blinks red: ratio 0.3 rounds to 9 (odd, red), while 0.27
            // rounds to 8 (white).
            bool isBlinking = timer == 1 && Mathf.RoundToInt(ratio * 30f) % 2 == 1;
            _SuddenDeathLabel.color = isBlinking ? Color.red : Color.white;
            _SuddenDeathLabel.text = timer.ToString();
            // Placed above the avatar's screen position, converted to NGUI space and raised by
            // timerHeight.
            var screenPos = scr_GOList.Instance.GetCameraScript().MyCamera.WorldToScreenPoint(tr.position);
            var newPos = (Vector3)LoF.Utils.ScreenPosToNGUI(screenPos);
            newPos.y += timerHeight;
            _SuddenDeathLabel.transform.parent.localPosition = newPos;
        }
    }

    /// <summary>
    /// Drops every cause and timer and deletes the panel with the second argument false.
    /// </summary>
    void ResetSuddenDeath() {
        _SuddenDeaths.Clear();
        _SuddenDeathTimers.Clear();
        if (_SuddenDeathLabel) {
            scr_PanelManager.Instance.DeletePanel("Timer", false);
            _SuddenDeathLabel = null;
        }
    }

    /// <summary>
    /// Subclasses return another animator bool for their attack.
    /// </summary>
    protected virtual string GetAttackAnimName() {
        return "Attack";
    }

    public void ResetRapidBasicAttackTimer(float delay) {
        // Carries the overshoot of a negative timer into the next cooldown, capped at one scaled
        // frame. A timer at -0.005 with 0.016 s frames gives delay - 0.005; a timer at -0.03 is
        // capped at delay - 0.016.
        float timerRestLast = Mathf.Max(0f, Mathf.Min(Time.deltaTime * GetReverseTimeRatio(), -basicAttackTimer));
        basicAttackTimer = delay - timerRestLast;
    }

    /// <summary>
    /// Op mode divides the cooldown by 3.
    /// </summary>
    public void ResetBasicAttackTimer(float delay) {
        if (scr_DevManager.Instance.opMode) {
            delay /= 3;
        }
        basicAttackTimer = delay;
    }

    public void ResetBasicAttackTimer() {
        ResetBasicAttackTimer(basicAttackParam.delayBetweenShot);
    }

    /// <summary>
    /// Fire the basic attack
    /// </summary>
    protected virtual void UpdateBasicAttack() {
        // The cooldown ticks every frame, even without attack input, so after a pause the first
        // shot fires at once.
        basicAttackTimer -= Time.deltaTime * GetReverseTimeRatio();
        isBasicAttacking = false;
        // Firing and timer
        if (CanBasicAttack()) {
            AttackDir = _InputManager.AttackDirection;
            // Holding no attack direction leaves isBasicAttacking false so the animation falls
            // back to movement.
            if (AttackDir == Vector3.zero) {
                return;
            }
            _LastBasicAttackTime = Time.time;
            // Marked as attacking while aiming even if the cooldown is not ready, so the avatar
            // keeps facing its aim.
            isBasicAttacking = true;
            AttackDir -= new Vector3(0f, AttackDir.y, 0f);
            tr.forward = AttackDir;
            if (basicAttackTimer <= 0.0f) {
                ResetBasicAttackTimer();
                FireBasicAttack();
            }
        }
    }

    public Vector3 AttackDir { get; protected set; }

    /// <summary>
    /// Instantiate the projectile
    /// </summary>
    public virtual void FireBasicAttack() {
        // Projectile spawning is delegated to the pulse attack; tutorial phases also count shots.
        attack.pulse.BasicAttackShot(this);
        scr_StatsManager.Instance.AddStat("BasicAttackFired");
        if (scr_GameManager.Instance.inTutorial != InTutorialEnum.NotInTutorial) {
            scr_TutorialManager.Instance.amountOfBasicShootedThisPhase++;
        }
    }

    /// <summary>
    /// Relic capacity comes from the relic manager, mobility capacity from mobilityParameters, and
    /// both get the same extra charges.
    /// </summary>
    public int GetMaxRelicCharge() {
        return relics.GetCharges() + GetExtraRelicCharge();
    }

    public int GetMaxMobilityCharge() {
        return mobilityParameters.chargePerRoom + GetExtraMobilityCharge();
    }

    /// <summary>
    /// The extraCharge attack power adds its bonus to both relic and mobility pools, on top of the
    /// per-pool bonus from saves.
    /// </summary>
    public int GetExtraRelicCharge() {
        int ret = 0;
        if (attack.extraCharge.IsActive) {
            ret += attack.extraCharge.chargeBonus;
        }
        return ret + bonusRelicCharge;
    }

    public int GetExtraMobilityCharge() {
        int ret = 0;
        if (attack.extraCharge.IsActive) {
            ret += attack.extraCharge.chargeBonus;
        }
        return ret + bonusMobilityCharge;
    }

    /// <summary>
    /// Refills both pools to their current maximum; it runs each room through PrepareForRoom.
    /// </summary>
    public void ResetCharges() {
        numberOfMobilityCharge = GetMaxMobilityCharge();
        numberOfRelicCharge = GetMaxRelicCharge();
    }

    public void ResetRelicCharges() {
        numberOfRelicCharge = GetMaxRelicCharge();
    }

    public bool IsInCombat() {
        // The controls tutorial counts as combat so charges are consumed there.
        if (scr_GameManager.Instance.inTutorial == InTutorialEnum.ControlsTutorial) {
            return true;
        }
        scr_Room currentRoom = scr_GOList.Instance.currentActiveRoom;
        return currentRoom && currentRoom.IsInCombat();
    }

    public virtual void OnRelicShot() {
        if (IsInCombat()) {
            scr_StatsManager.Instance.AddStat("RelicShotInCombat");
        }
    }

    /// <summary>
    /// Counts each room at most once in a row: repeated uses in the same room id are ignored until
    /// a power is used in a different room.
    /// </summary>
    public void OnUsePower() {
        var currentRoom = scr_GOList.Instance.currentActiveRoom;
        if (!currentRoom) {
            return;
        }
        if (currentRoom.myConfig.roomID == _LastRoomWherePowerWasUsed) {
            return;
        }
        _LastRoomWherePowerWasUsed = currentRoom.myConfig.roomID;
        scr_StatsManager.Instance.AddStat("RoomWherePowerWasUsed");
    }

    /// <summary>
    /// Clears the in-use flag even when nothing is spent. Charges are used first; when none remain,
    /// one Power resource is spent instead. Spending the last charge sets isLastMobilityCharge,
    /// which LastWordActive reads.
    /// </summary>
    public void UseTPCharge() {
        if (scr_GameManager.Instance.inTutorial != InTutorialEnum.NotInTutorial) {
            scr_TutorialManager.Instance.amountOfMobilityShootedThisPhase++;
        }
        ShadowWalkChargeInUse = false;
        if (!UseCharge) {
            return;
        }
        isLastMobilityCharge = false;
        // In the controls tutorial nothing is spent, whatever the phase.
        if (scr_GameManager.Instance.inTutorial == InTutorialEnum.ControlsTutorial) {
            if (scr_TutorialManager.Instance.currentPhase < 6) {
                return;
            }
            return;
        }
        if (numberOfMobilityCharge <= 0) {
            scr_ResourceManager.Instance.SetResourceChanges(resourceType.Power, -1);
            OnUsePower();
            OnUseEnergyOnShadowWalk();
            if (attack.crit.IsActive) {
                LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.permanentBuffs.lastWord);
                scr_StatsManager.Instance.AddStat("CriticalPowerShot");
            }
        }
        else {
            numberOfMobilityCharge--;
            scr_StatsManager.Instance.AddStat("ChargeUsed_Mobility");
            if (numberOfMobilityCharge == 0) {
                isLastMobilityCharge = true;
            }
        }
    }

    protected virtual void OnUseEnergyOnShadowWalk() {
    }

    /// <summary>
    /// Same spending rule as UseTPCharge, for relic charges: a charge first, else one Power
    /// resource, with isLastRelicCharge marking the final charge.
    /// </summary>
    public void UseATKCharge() {
        relicPowerChargeInUse = false;
        if (!UseCharge) {
            return;
        }
        isLastRelicCharge = false;
        // Every tutorial counts this use in amountOfFailedGlyphThisPhase before the
        // controls-tutorial exit below.
        if (scr_GameManager.Instance.inTutorial != InTutorialEnum.NotInTutorial) {
            scr_TutorialManager.Instance.amountOfFailedGlyphThisPhase++;
        }
        if (scr_GameManager.Instance.inTutorial == InTutorialEnum.ControlsTutorial) {
            scr_TutorialManager.Instance.amountOfGlyphShootedThisPhase++;
            if (scr_TutorialManager.Instance.currentPhase < 6) {
                return;
            }
            return;
        }
        if (numberOfRelicCharge <= 0) {
            scr_ResourceManager.Instance.SetResourceChanges(resourceType.Power, -1);
            OnUsePower();
            OnUseEnergyOnGlyph();
            if (attack.crit.IsActive) {
                LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.permanentBuffs.lastWord);
                scr_StatsManager.Instance.AddStat("CriticalPowerShot");
            }
        }
        else {
            numberOfRelicCharge--;
            scr_StatsManager.Instance.AddStat("ChargeUsed_Glyph");
            if (numberOfRelicCharge == 0) {
                isLastRelicCharge = true;
            }
        }
    }

    protected virtual void OnUseEnergyOnGlyph() {
    }

    /// <summary>
    /// Usable with a charge, with Power left, or whenever charges are not consumed.
    /// </summary>
    public bool CanUseTP() {
        return numberOfMobilityCharge > 0 || scr_ResourceManager.Instance.GetResource(resourceType.Power) > 0 || !UseCharge;
    }

    public bool CanUseATK() {
        return numberOfRelicCharge > 0 || scr_ResourceManager.Instance.GetResource(resourceType.Power) > 0 || !UseCharge;
    }

    /// <summary>
    /// Not behaving like iOS, and with no click required, the mobility goes to the current mouse
    /// position at once and the result is MobilityPowerUpdate's. Otherwise a targeting phase starts
    /// through ActiveMobilityPower, and a failed check plays the no-ammo sound.
    /// </summary>
    public bool StartUsingTP() {
        bool useCurrentPos = !scr_PerformanceManager.instance.BehaveLikeIOS;
        if (_OnRelicStartup && !useCurrentPos) {
            return false;
        }
        if (SpecialPowerBlocked) {
            return false;
        }
        if (mobility.mobilityAbilityStolen) {
            return false;
        }
        bool canUse = CanUseTP();
        // && binds tighter than ||: a click is needed when the power demands it, or with a
        // controller using bullet time on shadow walk.
        bool needClickOnPC = mobility.needClickOnPC || scr_UserInput.Instance.usingController && scr_UserInput.Instance.useBulletTimeOnShadowWalk;
        bool useCurrentMousePos = useCurrentPos && !needClickOnPC;
        if (canUse && useCurrentMousePos && !_IsShadowWalking) {
            _InputManager.InitiateTapTarget(LoF.chargesType.MobilityCharges, false, 1);
            _InputManager.AddMouseAsTap(false);
            canUse = MobilityPowerUpdate();
        }
        else if (canUse) {
            if (_OnRelicStartup && useCurrentPos) {
                CancelTouchTarget();
            }
            if (UseCharge) {
                ShadowWalkChargeInUse = true;
            }
            ActiveMobilityPower(!useCurrentMousePos);
        }
        else {
            LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.nomoreBullet);
        }
        return canUse;
    }

    /// <summary>
    /// Mirrors StartUsingTP for relics. In mouse mode it is refused during a shadow walk, and the
    /// mouse position must pass the relic's aim test. A glitched relic is switched until one
    /// accepts the position; an ordinary relic fails instead.
    /// </summary>
    public bool StartUsingATK() {
        bool useCurrentPos = !scr_PerformanceManager.instance.BehaveLikeIOS;
        if (_OnShadowWalkStartup && !useCurrentPos) {
            return false;
        }
        if (SpecialPowerBlocked) {
            return false;
        }
        if (relics.relicAbilityStolen) {
            return false;
        }
        relics.SwitchGlitchedRelic();
        bool canUse = CanUseATK();
        bool needClickOnPC = mobility.needClickOnPC || scr_UserInput.Instance.usingController && scr_UserInput.Instance.useBulletTimeOnGlyph;
        bool useCurrentMousePos = useCurrentPos && !needClickOnPC;
        if (useCurrentMousePos && _IsShadowWalking) {
            canUse = false;
        }
        if (canUse && useCurrentMousePos) {
            while (!_InputManager.TestMousePos(relics.currentRelic.aimAtAttackHeight, relics.currentRelic.needGround)) {
                if (relics.glitchedRelic) {
                    relics.SwitchGlitchedRelic();
                }
                else {
                    canUse = false;
                    break;
                }
            }
        }
        if (canUse) {
            if (_OnShadowWalkStartup && useCurrentPos) {
                CancelTouchTarget();
            }
            if (UseCharge) {
                relicPowerChargeInUse = true;
            }
            ActiveRelicPower(useCurrentMousePos);
        }
        else {
            LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.nomoreBullet);
        }
        return canUse;
    }

    public virtual void ActiveRelicPower(bool useCurrentMousePos) {
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.bulletTimeGlyphs);
        StartCoroutine(ActiveRelicPowerCo(useCurrentMousePos));
    }

    /// <summary>
    /// Waits for any shadow walk or relic pause to finish before starting the relic. Relics with
    /// tap targets either prompt for clicks (forced for multiple-shot relics) or take the mouse as
    /// the tap; a count of 2 is treated as a wall placement.
    /// </summary>
    IEnumerator ActiveRelicPowerCo(bool useCurrentMousePos) {
        while (_IsShadowWalking || _RelicPausedOffensive) {
            yield return null;
        }
        relics.Initiate();
        if (relics.currentRelic.tapTargetCount > 0) {
            bool isWall = relics.currentRelic.tapTargetCount == 2;
            bool needPrompt = !useCurrentMousePos || relics.currentRelic is scr_RelicMultipleShot;
            _InputManager.InitiateTapTarget(LoF.chargesType.AttackCharge, needPrompt, relics.currentRelic.tapTargetCount);
            if (needPrompt) {
                scr_GOList.Instance.GetCameraScript().cursor.SetCursor(scr_Cursor.CursorType.Glyph);
            }
            else {
                _InputManager.AddMouseAsTap(relics.currentRelic.aimAtAttackHeight, isWall, relics.currentRelic.autoAim);
            }
        }
        // The startup flag makes Update call relics.WaitForTarget each frame until targeting ends.
        SetOnRelicPowerAction(true);
    }

    public virtual void ActiveMobilityPower(bool needClick) {
        StartCoroutine(ActiveMobilityPowerCo(needClick));
    }

    /// <summary>
    /// Powers stay blocked while waiting for a current walk or relic pause to end. needClick starts
    /// an on-screen prompt polled by Update; otherwise the mouse is taken as the target and
    /// resolved immediately.
    /// </summary>
    IEnumerator ActiveMobilityPowerCo(bool needClick) {
        SpecialPowerBlocked = true;
        while (_IsShadowWalking || _RelicPausedOffensive) {
            yield return null;
        }
        SpecialPowerBlocked = false;
        if (needClick) {
            scr_GOList.Instance.GetCameraScript().cursor.SetCursor(scr_Cursor.CursorType.Mobility);
            _InputManager.InitiateTapTarget(LoF.chargesType.MobilityCharges, true, 1);
            SetOnMobilityPowerAction(true);
        }
        else {
            _InputManager.InitiateTapTarget(LoF.chargesType.MobilityCharges, false, 1);
            _InputManager.AddMouseAsTap(false, needWall: false);
            MobilityPowerUpdate();
        }
    }

    /// <summary>
    /// The footstep sound plays only outside combat, but the step stat counts every call.
    /// </summary>
    void PlayFootstep() {
        if (!scr_GameManager.Instance) {
            return;
        }

        if (!IsInCombat()) {
            LoF_AudioUtilities.PlaySFX_withLevelParam(audioParameters.footstep);
        }
        scr_StatsManager.Instance.AddStat("FootStep");
    }

    /// <summary>
    /// Coroutine helper; the state change happens after delay seconds of scaled time.
    /// </summary>
    public IEnumerator ChangeAnimationStateIn(avatarAnimationStateEnum state, float delay, bool additive = false) {
        yield return new WaitForSeconds(delay);
        ChangeAnimationState(state, additive);
    }

    /// <summary>
    /// A non-additive change is dropped when it repeats the last state; otherwise it clears every
    /// bool first. Additive changes set bools on top of the current ones, so attack and run can
    /// combine.
    /// </summary>
    public virtual void ChangeAnimationState(avatarAnimationStateEnum state, bool additive = false) {
        if (!gameObject.activeInHierarchy) {
            return;
        }
        if (!animator) {
            return;
        }
        if (_AnyIsNotAdditive && state != avatarAnimationStateEnum.Idle) {
            _AnyIsNotAdditive = false;
            additive = false;
        }
        if (!additive) {
            if (_PreviousFramAnimState == state) {
                return;
            }
            _PreviousFramAnimState = state;
            ResetAllAnimationBool();
        }

        switch (state) {
        case avatarAnimationStateEnum.LootBossRune:
            animator.SetBool("LootRune", true);
            break;

        case avatarAnimationStateEnum.Idle:
            animator.SetBool("Idle", true);
            break;

        case avatarAnimationStateEnum.Attack:
            animator.SetBool(GetAttackAnimName(), true);
            break;

        case avatarAnimationStateEnum.FrontRun:
            animator.SetBool("Run", true);
            animator.SetBool("Run_Front", true);
            break;

        case avatarAnimationStateEnum.BackRun:
            animator.SetBool("Run", true);
            animator.SetBool("Run_Back", true);
            break;

        case avatarAnimationStateEnum.LeftRun:
            animator.SetBool("Run", true);
            animator.SetBool("Run_Left", true);
            break;

        case avatarAnimationStateEnum.RightRun:
            animator.SetBool("Run", true);
            animator.SetBool("Run_Right", true);
            break;

        // Death, Landing, EnterRoom, Reset and ExitTutorial jump straight to a state with Play
        // instead of waiting on a bool transition.
        case avatarAnimationStateEnum.Death:
            animator.Play("Death");
            break;

        case avatarAnimationStateEnum.Landing:
            animator.SetBool("Landing", true);
            animator.Play("Landing");
            break;

        case avatarAnimationStateEnum.ShadowWalk:
            animator.SetBool("ShadowWalk", true);
            if (passive.levitation.IsActive) {
                animator.Play("Levitation_Shadowwalk");
            }
            else {
                animator.Play("ShadowWalk");
            }
            break;

        case avatarAnimationStateEnum.SuperShot:
            animator.SetBool("Supershot", true);
            break;

        case avatarAnimationStateEnum.Summon:
            animator.SetBool("Summon", true);
            break;

        case avatarAnimationStateEnum.Charge:
            animator.Play("Charge");
            animator.SetBool("Charge", true);
            break;

        case avatarAnimationStateEnum.Teleport:
            animator.SetBool("Teleport", true);
            break;

        case avatarAnimationStateEnum.EnterRoom:
            animator.Play("RoomEntering");
            break;

        case avatarAnimationStateEnum.BuyOut:
            animator.SetBool("BuyOut", true);
            break;

        // Reset plays Idle and re-syncs the Levitation bool with the passive.
        case avatarAnimationStateEnum.Reset:
            animator.Play("Idle");
            animator.SetBool("Levitation", passive.levitation.IsActive);
            break;

        case avatarAnimationStateEnum.ExitTutorial:
            animator.Play("ExitTutorial");
            break;
        }
    }

    /// <summary>
    /// Clears the state bools, skipping an inactive object; BuyOut and Levitation are left to their
    /// own setters, and only BigMo has the extra attack bools.
    /// </summary>
    protected virtual void ResetAllAnimationBool() {
        if (!gameObject.activeInHierarchy) {
            return;
        }
        animator.SetBool("Idle", false);
        animator.SetBool("LootRune", false);
        animator.SetBool("Run", false);
        animator.SetBool("Run_Front", false);
        animator.SetBool("Run_Back", false);
        animator.SetBool("Run_Left", false);
        animator.SetBool("Run_Right", false);
        animator.SetBool("ShadowWalk", false);
        animator.SetBool("Landing", false);
        animator.SetBool("Death", false);
        animator.SetBool("Teleport", false);
        animator.SetBool("Supershot", false);
        animator.SetBool("Charge", false);
        animator.SetBool("Summon", false);
        animator.SetBool("Attack", false);
        if (currentCharacter == CharacterEnum.BigMo) {
            animator.SetBool("Attack_Burst", false);
            animator.SetBool("Attack_Overheat", false);
        }
    }

    /// <summary>
    /// Returns to Idle now and clears BuyOut after delay seconds through Invoke.
    /// </summary>
    public void SetBuyOutToOffIn(float delay) {
        ChangeAnimationState(avatarAnimationStateEnum.Reset);
        Invoke("SetBuyOutToOff", delay);
    }

    void SetBuyOutToOff() {
        animator.SetBool("BuyOut", false);
    }

    /// <summary>
    /// Update animations based on avatar state
    /// </summary>
    private void UpdateAnimation() {
        // Every frame clears the bools and the last state so the next change is not deduplicated.
        // Exceptions are a held Charge pose outside a relic animation, which instead flags the
        // next change as non-additive, and a move event.
        if (_PreviousFramAnimState != avatarAnimationStateEnum.Charge || _RelicAnimStarted) {
            if (!_OnMoveEvent) {
                ResetAllAnimationBool();
                _PreviousFramAnimState = avatarAnimationStateEnum.None;
            }
        }
        else {
            _AnyIsNotAdditive = true;
        }
        Vector3 dir = Vector3.zero;
        Vector3 lookDir = Vector3.zero;
        bool additive = false;
        // A running relic animation wins over basic attack and makes movement additive, facing the
        // relic's look target when it has one.
        if (_RelicAnimStarted) {
            SuperAttackAnimation(true);
            if (relics.currentRelic.toLook != Vector3.zero) {
                lookDir = relics.currentRelic.toLook - tr.position;
            }
            additive = true;
        }
        else if (isBasicAttacking) {
            ChangeAnimationState(avatarAnimationStateEnum.Attack, true);
            additive = true;
            lookDir = AttackDir;
        }
        if (isMoving) {
            dir = _MoveDirection;
        }
        // For 0.2 s after a shot, and not when behaving like iOS, the avatar faces the touch or
        // mouse point if nothing else set a look direction.
        if (!scr_PerformanceManager.instance.BehaveLikeIOS && Time.time < _LastBasicAttackTime + 0.2f && lookDir == Vector3.zero) {
            lookDir = _InputManager.GetTouchPosition(true) - tr.position;
        }

        UpdateRotation(dir, lookDir);

        if (isMoving) {
            // With an aim direction or a controller the run animation matches the movement angle;
            // otherwise the avatar faces its movement, so only front run is needed.
            if (additive || scr_UserInput.Instance.usingController) {
                SetMoveAnimationDirection(true);
            }
            else {
                ChangeAnimationState(avatarAnimationStateEnum.FrontRun, true);
            }
        }
        else if (!additive) {
            ChangeAnimationState(avatarAnimationStateEnum.Idle, true);
        }
    }

    protected virtual void UpdateRotation(Vector3 moveDir, Vector3 attackDir) {
        // Aim beats movement; the vertical part is dropped so the avatar never tilts, and a zero
        // vector keeps the current facing.
        Vector3 toLook = attackDir != Vector3.zero ? attackDir : moveDir;
        toLook.y = 0;
        if (toLook != Vector3.zero) {
            tr.forward = toLook;

        }
    }

    /// <summary>
    /// Ignored while a relic animation already runs. Snipe relics use their PC speed when not
    /// behaving like iOS, and a speed of 0.005 or less falls back to 1; hand effects and
    /// materialisation effects depend on the animation type.
    /// </summary>
    public virtual void StartSuperAttackAnimation(avatarRelicAnimationEnum anim, float speed) {
        if (_RelicAnimStarted) {
            return;
        }
        if (anim == avatarRelicAnimationEnum.Charge && animator.GetBool("Charge")) {
            ChangeAnimationState(avatarAnimationStateEnum.Reset, true);
        }
        ResetAllAnimationBool();
        _RelicAnimStarted = true;
        _CurrentRelicAnim = anim;
        if (!scr_PerformanceManager.instance.BehaveLikeIOS && (relics.currentRelic as scr_RelicSnipe) != null) {
            speed = (relics.currentRelic as scr_RelicSnipe).animationSpeedPC;
        }
        _CurrentRelicAnimSpeed = speed > 0.005f ? speed : 1f;

        switch (_CurrentRelicAnim) {
        case avatarRelicAnimationEnum.SuperShot:
            ChangeAnimationState(avatarAnimationStateEnum.SuperShot);
            break;

        case avatarRelicAnimationEnum.Charge:
            ChangeAnimationState(avatarAnimationStateEnum.Charge);
            break;

        case avatarRelicAnimationEnum.Summon:
            ChangeAnimationState(avatarAnimationStateEnum.Summon);
            break;
        }
        if (_RelicLeftHandFX) {
            Destroy(_RelicLeftHandFX);
        }
        if (_RelicRightHandFX) {
            Destroy(_RelicRightHandFX);
        }
        if (relicFXHandPrefab) {
            _RelicRightHandFX = (GameObject)Instantiate(relicFXHandPrefab, teleportParameters.rightHandDummy.transform.position, Quaternion.identity);
            _RelicRightHandFX.transform.parent = teleportParameters.rightHandDummy.transform;
        }
        switch (_CurrentRelicAnim) {
        case avatarRelicAnimationEnum.Charge:
            if (relicFXHandPrefab) {
                _RelicLeftHandFX = (GameObject)Instantiate(relicFXHandPrefab, teleportParameters.leftHandDummy.transform.position, Quaternion.identity);
                _RelicLeftHandFX.transform.parent = teleportParameters.leftHandDummy.transform;
            }
            break;

        case avatarRelicAnimationEnum.SuperShot:
            if (relicFXHandPrefab) {
                _RelicLeftHandFX = (GameObject)Instantiate(relicFXHandPrefab, teleportParameters.leftHandDummy.transform.position, Quaternion.identity);
                _RelicLeftHandFX.transform.parent = teleportParameters.leftHandDummy.transform;
            }
            scr_Pooler.instance.InstantiateFXFromPool(relicMaterialisationPrefab, relicMaterialisationShotDummy.transform.position,
                relicMaterialisationShotDummy.transform.rotation, tr.parent, 1f, false);
            break;

        case avatarRelicAnimationEnum.Summon:
            scr_Pooler.instance.InstantiateFXFromPool(relicMaterialisationPrefab, relicMaterialisationSummonDummy.transform.position,
                relicMaterialisationSummonDummy.transform.rotation, tr.parent, 1f, false);
            break;
        }
        // Multiplies the current speed; StopSuperAttackAnimation later restores it to the reverse
        // ratio, and UpdateTime also rewrites it whenever the time factor changes.
        animator.speed *= _CurrentRelicAnimSpeed;
    }

    // Look for Basic pulse and Relic logical finish in scr_Relic
    private void ShootRelic() {
        // Ends the relic animation; the hand effects are destroyed 0.2 s later.
        StopSuperAttackAnimation();
    }

    void StopRelicHandFX() {
        if (_RelicLeftHandFX) {
            Destroy(_RelicLeftHandFX);
        }
        if (_RelicRightHandFX) {
            Destroy(_RelicRightHandFX);
        }
    }

    /// <summary>
    /// Restores the animator to the avatar's time ratio and keeps hand effects briefly before
    /// StopRelicHandFX removes them.
    /// </summary>
    protected virtual void StopSuperAttackAnimation() {
        _RelicAnimStarted = false;
        animator.speed = _ReverseTimeRatio;
        Invoke("StopRelicHandFX", 0.2f);
    }

    /// <summary>
    /// Blocks relic and power use; when timed, RelicResumeOffensive lifts the blocks.
    /// </summary>
    public void RelicPauseOffensive(bool timed = true) {
        _RelicPausedOffensive = true;
        SpecialPowerBlocked = true;
        if (timed) {
            StartCoroutine(RelicResumeOffensive());
        }
    }

    public IEnumerator RelicResumeOffensive() {
        // Powers unblock after 0.066 s of avatar time and relics after minimumDelayBetweenGlyph in
        // total, so a 0.5 s delay waits another 0.434 s.
        yield return Utils.WaitForSecondsAvatarTime(0.066f);
        SpecialPowerBlocked = false;
        yield return Utils.WaitForSecondsAvatarTime(relics.minimumDelayBetweenGlyph - 0.066f);
        _RelicPausedOffensive = false;
    }

    public void RelicPauseMobility() {
        _RelicPausedMobility = true;
    }

    /// <summary>
    /// Lifts every relic-related block; resetControl also sends an additive Reset to the animator.
    /// </summary>
    public void RelicReleaseControls(bool resetControl = false) {
        _RelicPausedOffensive = false;
        _RelicPausedMobility = false;
        SpecialPowerBlocked = false;
        if (resetControl) {
            ChangeAnimationState(avatarAnimationStateEnum.Reset, true);
        }
    }

    /// <summary>
    /// Charge is always requested non-additively, so a repeated request is deduplicated and the
    /// pose is held.
    /// </summary>
    private void SuperAttackAnimation(bool additive) {
        switch (_CurrentRelicAnim) {
        case avatarRelicAnimationEnum.SuperShot:
            ChangeAnimationState(avatarAnimationStateEnum.SuperShot, additive);
            break;

        case avatarRelicAnimationEnum.Charge:
            ChangeAnimationState(avatarAnimationStateEnum.Charge);
            break;

        case avatarRelicAnimationEnum.Summon:
            ChangeAnimationState(avatarAnimationStateEnum.Summon, additive);
            break;
        }
    }

    /// <summary>
    /// Signed angle from facing to movement: moving to the avatar's right gives a negative cross
    /// product y, so the result is -90, and moving left gives +90.
    /// </summary>
    public float GetAnimationDirection(Vector3 moveDirection) {
        Vector3 forward = tr.forward;
        float angle = Vector3.Angle(moveDirection, forward);
        if (Vector3.Cross(moveDirection, forward).y < 0.0f) {
            angle = -angle;
        }
        return angle;
    }

    protected virtual void SetMoveAnimationDirection(bool additive) {
        SetMoveAnimationDirection(additive, GetAnimationDirection(_MoveDirection));
    }

    /// <summary>
    /// Front covers (-45, 45), left [45, 135), right (-135, -45], back the rest; exactly 45 picks
    /// left and exactly -45 picks right.
    /// </summary>
    public void SetMoveAnimationDirection(bool additive, float angle) {
        if (angle > -45f && angle < 45f) {
            ChangeAnimationState(avatarAnimationStateEnum.FrontRun, additive);
        }
        else if (angle >= 45f && angle < 135f) {
            ChangeAnimationState(avatarAnimationStateEnum.LeftRun, additive);
        }
        else if (angle <= -45f && angle > -135f) {
            ChangeAnimationState(avatarAnimationStateEnum.RightRun, additive);
        }
        else if (angle >= 135f || angle <= -135f) {
            ChangeAnimationState(avatarAnimationStateEnum.BackRun, additive);
        }
    }

    /// <summary>
    /// Starts the room-entry drop only while the game is in the Room state.
    /// </summary>
    public void EnterTeleport() {
        if (scr_GameManager.Instance.currentGameState.currentLevelState == inGameState.Room) {
            StartCoroutine(EnterTeleportCo());
        }
    }

    /// <summary>
    /// Waits a frame, blocks powers, marks the avatar airborne, and places it jumpHeight above the
    /// ground found by a ray from 5 units up; with no ground, y = 0 is used.
    /// </summary>
    IEnumerator EnterTeleportCo() {
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.cardLand);
        yield return null;
        SpecialPowerBlocked = true;
        grounded = false;
        ChangeAnimationState(avatarAnimationStateEnum.EnterRoom);
        GameObject teleportEnterFX = Instantiate(teleportParameters.enterTeleportFX, tr.position, Quaternion.identity) as GameObject;
        Destroy(teleportEnterFX, 2f);
        Vector3 target = tr.position;
        int layerMask = 1 << Layer.Ground; // Ground
        RaycastHit hit;
        if (Physics.Raycast(target + Vector3.up * 5, -Vector3.up, out hit, 20f, layerMask)) {
            target.y = hit.point.y;
        }
        else {
            target.y = 0;
        }
        tr.position = target + new Vector3(0, mobility.jump.jumpHeight, 0);
        StartCoroutine(TeleportLanding(target));
    }

    /// <summary>
    /// Adds downSpeed times deltaTime to y each frame, so it descends only when downSpeed is
    /// negative; a two-second unscaled cap ends the loop regardless. Landing then restores UI,
    /// grounding and per-room power objects before firing onRoomArrival.
    /// </summary>
    IEnumerator TeleportLanding(Vector3 target) {
        float maxEndTime = Time.unscaledTime + 2f;
        while (tr.position.y > target.y) {
            yield return null;
            var pos = tr.position;
            pos.y += mobility.jump.downSpeed * Time.deltaTime;
            tr.position = pos;
            if (Time.unscaledTime > maxEndTime) {
                break;
            }
        }
        if (scr_PanelManager.Instance.onCardTranslation) {
            scr_PanelManager.Instance.onCardTranslation = false;
        }
        scr_PanelManager.Instance.UnhideGamePlayUIPanel(false);
        scr_PanelManager.Instance.UnhideUIElementForTable();
        tr.position = target;
        SpecialPowerBlocked = false;
        grounded = true;
        ResetBasicAttack();
        attack.drone.Reset(this);
        attack.tesla.Reset(this);
        passive.bonusHealthOrb.Reset(this);
        passive.xpOrbExtention.Reset(this);
        onRoomArrival();
        
        // In the cards tutorial, arriving in room id 9 shows the boss-room tutorial panel.
        if (scr_GameManager.Instance.inTutorial == InTutorialEnum.CardsTutorial && scr_GOList.Instance.GetCurrentRoomScript().myConfig.roomID == 9) {
            scr_TutorialManager.Instance.PopCardsTutorial_BossRoomPanel();
        }
    }

    /// <summary>
    /// Picks which hand gets the effect from the camera's position relative to the avatar's facing.
    /// When the camera is in the front half, the XOR swaps sides so the effect appears on the hand
    /// the viewer sees, and each hand gets at most one instance.
    /// </summary>
    public void ActiveTeleportationHandFX(LoF.controllerType side) {
        if (!teleportParameters.teleportHandsFXPrefab) {
            return;
        }
        if (!teleportParameters.canShowHandFX) {
            return;
        }
        float angle = LoF.Utils.GetHorizontalAngle(tr.forward, scr_GOList.Instance.GetCameraScript().transform.position - tr.position);
        bool advanced = angle > -90 && angle < 90;
        if (side == LoF.controllerType.Both) {
            if (teleportParameters._LeftHandFX == null) {
                teleportParameters._LeftHandFX = (GameObject)Instantiate(teleportParameters.teleportHandsFXPrefab, teleportParameters.leftHandDummy.transform.position, Quaternion.identity);
                teleportParameters._LeftHandFX.transform.parent = teleportParameters.leftHandDummy.transform;
            }
            if (teleportParameters._RightHandFX == null) {
                teleportParameters._RightHandFX = (GameObject)Instantiate(teleportParameters.teleportHandsFXPrefab, teleportParameters.rightHandDummy.transform.position, Quaternion.identity);
                teleportParameters._RightHandFX.transform.parent = teleportParameters.rightHandDummy.transform;
            }
        }
        else if ((side == LoF.controllerType.Left) ^ advanced) {
            if (teleportParameters._LeftHandFX != null) {
                return;
            }
            teleportParameters._LeftHandFX = (GameObject)Instantiate(teleportParameters.teleportHandsFXPrefab, teleportParameters.leftHandDummy.transform.position, Quaternion.identity);
            teleportParameters._LeftHandFX.transform.parent = teleportParameters.leftHandDummy.transform;
        }
        else {
            if (teleportParameters._RightHandFX != null) {
                return;
            }
            teleportParameters._RightHandFX = (GameObject)Instantiate(teleportParameters.teleportHandsFXPrefab, teleportParameters.rightHandDummy.transform.position, Quaternion.identity);
            teleportParameters._RightHandFX.transform.parent = teleportParameters.rightHandDummy.transform;
        }
    }

    /// <summary>
    /// The end-of-room coroutine runs on the game manager, so it survives EnableChar(false)
    /// disabling the avatar.
    /// </summary>
    public void ActiveTeleportationGroundFX() {
        GameObject teleportExitFX = Instantiate(teleportParameters.exitTeleportFX, tr.position, Quaternion.identity) as GameObject;
        Destroy(teleportExitFX, 1f);
        scr_GameManager.Instance.StartCoroutine(EndRoomAfterTeleportFX(teleportParameters.exitTeleportDuration));
    }

    /// <summary>
    /// Hides the character, resets the stun dart relic, marks the card transition, then ends the
    /// room after waitingDelay of scaled time.
    /// </summary>
    private IEnumerator EndRoomAfterTeleportFX(float waitingDelay) {
        scr_GOList.Instance.GetPlayerScript().EnableChar(false);
        relics.relicStunDart.Reset();
        scr_PanelManager.Instance.onCardTranslation = true;
        yield return new WaitForSeconds(waitingDelay);
        scr_ResourceManager.Instance.currentLevel.EndCurrentRoom(true, true);
    }

    // Use this function to add differents effects when the avatar receives the "ExitRoom" order
    public virtual void OnRoomEnd() {
        // Flags the low-health heal for later when health is at or under the passive's threshold
        // at room end.
        var lowHealthHeal = passive.lowHealthHeal;
        if (!lowHealthHeal.IsActive) {
            return;
        }
        if (health > lowHealthHeal.healthThresholdToHeal) {
            return;
        }
        lowHealthHeal.HaveToTrigger = true;
    }

    /// <summary>
    /// Runs on the game manager so the sequence continues after the avatar is disabled.
    /// </summary>
    public void StartEndLobbyTeleport(bool bypassTimer = false) {
        scr_GameManager.Instance.StartCoroutine(EndLobbyTeleportCo(bypassTimer));
    }

    /// <summary>
    /// Pausing is disabled during the sequence. If levelIndex is 0 at any of three checkpoints the
    /// sequence stops without ending the act.
    /// </summary>
    private IEnumerator EndLobbyTeleportCo(bool bypassTimer = false) {
        scr_InGamePauseButton.canPause = false;
        if (!bypassTimer) {
            yield return new WaitForSeconds(endActTeleportTimer);
        }
        if (scr_GameManager.levelIndex == 0) {
            yield break;
        }
        ChangeAnimationState(avatarAnimationStateEnum.Teleport);
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.gameplayStateSFX.teleporting);
        yield return new WaitForSeconds(1f);
        if (scr_GameManager.levelIndex == 0) {
            yield break;
        }
        GameObject groundTeleportFX = Instantiate(teleportParameters.exitTeleportFX, tr.position, Quaternion.identity) as GameObject;
        Destroy(groundTeleportFX, 1f);
        scr_GOList.Instance.GetPlayerScript().EnableChar(false);
        if (scr_GameManager.levelIndex == 0) {
            yield break;
        }
        scr_InGamePauseButton.canPause = true;
        scr_GameManager.Instance.EndAct();
    }

    /// <summary>
    /// Final-level exit: it teleports out, waits for the black slider, records the boss rune
    /// without exceeding levelIndex, then ends the room and runs the table ending.
    /// </summary>
    public IEnumerator EndLevel6TeleportCo() {
        scr_InGamePauseButton.canPause = false;
        ChangeAnimationState(avatarAnimationStateEnum.Teleport);
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.gameplayStateSFX.teleporting);
        yield return new WaitForSeconds(1f);
        GameObject groundTeleportFX = Instantiate(teleportParameters.exitTeleportFX, tr.position, Quaternion.identity) as GameObject;
        Destroy(groundTeleportFX, 1f);
        scr_GOList.Instance.GetPlayerScript().EnableChar(false);
        yield return new WaitForSeconds(0.33f);
        yield return scr_PanelManager.Instance.blackSlider.ShowAndWait();
        scr_InGamePauseButton.canPause = true;
        if (scr_GameManager.bossRuneFound < scr_GameManager.levelIndex) {
            scr_GameManager.bossRuneFound++;
        }
        scr_GOList.Instance.GetCurrentAvatarScript().PauseControls(false);
        scr_GOList.Instance.GetCurrentAvatarScript().RemoveInvincibility(invincibility.Meta);

        scr_ResourceManager.Instance.currentLevel.EndCurrentRoom(false, false);
        scr_PanelManager.Instance.StartCoroutine(scr_ResourceManager.Instance.currentLevel.EndingOnTableCo(1f));
        scr_PanelManager.Instance.GetPanelLevel().HideHud(true);
    }

    /// <summary>
    /// Demo exit: it plays the teleport, hides the character, and waits half a second so callers
    /// can chain after it.
    /// </summary>
    public IEnumerator EndDemoTeleportCo() {
        ChangeAnimationState(avatarAnimationStateEnum.Teleport);
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.gameplayStateSFX.teleporting);
        yield return new WaitForSeconds(1f);
        GameObject groundTeleportFX = Instantiate(teleportParameters.exitTeleportFX, tr.position, Quaternion.identity) as GameObject;
        Destroy(groundTeleportFX, 1f);
        scr_GOList.Instance.GetPlayerScript().EnableChar(false);
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Uses the same camera-side mirroring as ActiveTeleportationHandFX so the same hand's effect
    /// is removed.
    /// </summary>
    public void DestroyTeleportationFX(LoF.controllerType side) {
        float angle = LoF.Utils.GetHorizontalAngle(tr.forward, scr_GOList.Instance.GetCameraScript().transform.position - tr.position);
        bool advanced = angle > -90 && angle < 90;
        if (side == LoF.controllerType.Both) {
            if (teleportParameters._LeftHandFX != null) {
                Destroy(teleportParameters._LeftHandFX);
            }
            if (teleportParameters._RightHandFX != null) {
                Destroy(teleportParameters._RightHandFX);
            }
        }
        else if ((side == LoF.controllerType.Left) ^ advanced) {
            if (teleportParameters._LeftHandFX != null) {
                Destroy(teleportParameters._LeftHandFX);
            }
        }
        else {
            if (teleportParameters._RightHandFX != null) {
                Destroy(teleportParameters._RightHandFX);
            }
        }
    }

    public void ResetDirection() {
        _MoveDirection = Vector3.zero;
    }

    /// <summary>
    /// 1 in bullet time, otherwise the inverse of the current time factor.
    /// </summary>
    public float GetReverseTimeRatio() {
        return _ReverseTimeRatio;
    }

    /// <summary>
    /// Pins speed until ResetSpeed clears the flag; slows and bonuses are ignored meanwhile.
    /// </summary>
    public void OverrideSpeed(float _speed) {
        SpeedOverriden = true;
        playerSpeed = _speed;
    }

    /// <summary>
    /// Rebuilds speed as base plus passive and jump-buff bonuses, times the strongest slow: base 6,
    /// +1 speed, slows 0.5 and 0.7 gives 7 × 0.5 = 3.5.
    /// </summary>
    public void CalculateSpeed() {
        if (SpeedOverriden) {
            return;
        }
        playerSpeed = _OriginSpeed;
        if (passive.speedIncrease.IsActive) {
            playerSpeed += passive.speedIncrease.speedAdded;
        }
        if (mobility.jumpBuff.BuffActive) {
            playerSpeed += mobility.jumpBuff.speedAdded;
        }
        playerSpeed *= GetSlow();
    }

    /// <summary>
    /// Returns 1 with no slows, else the smallest ratio; slows do not stack.
    /// </summary>
    float GetSlow() {
        if (_SlowList.Count == 0) {
            return 1f;
        }
        float minSlow = _SlowList[0];
        for (int i = 1; i < _SlowList.Count; i++) {
            if (_SlowList[i] < minSlow) {
                minSlow = _SlowList[i];
            }
        }
        return minSlow;
    }

    /// <summary>
    /// Clears slows, timed inversion and the speed override per room; the permanent-inversion flag
    /// is left as it was.
    /// </summary>
    public void ResetSpeed() {
        if (_SlowedFX) {
            Destroy(_SlowedFX);
        }
        if (_InvertedControlsFX) {
            Destroy(_InvertedControlsFX);
        }
        _SlowList = new List<float>();
        SpeedOverriden = false;
        _InvertedControls = false;
        CalculateSpeed();
    }

    public float GetSpeed() {
        return playerSpeed;
    }

    public Vector3 GetDirection() {
        return _MoveDirection;
    }

    public bool GetDeath() {
        return _IsDead;
    }

    public void SetDeath(bool enable) {
        _IsDead = enable;
    }

    public bool GetOnRelicPowerAction() {
        return _OnRelicStartup;
    }

    public virtual void SetOnRelicPowerAction(bool enable) {
        _OnRelicStartup = enable;
    }

    public bool GetOnMobilityPowerAction() {
        return _OnShadowWalkStartup;
    }

    public void SetOnMobilityPowerAction(bool enable) {
        _OnShadowWalkStartup = enable;
    }

    /// <summary>
    /// The eased factor itself; Time.timeScale additionally includes the debug ratio.
    /// </summary>
    public float GetTimerate() {
        return _CurrentTimeFactor;
    }

    public void SetOnMoveEvent(bool enable) {
        _OnMoveEvent = enable;
    }

    public bool GetOnMoveEvent() {
        return _OnMoveEvent;
    }

    /// <summary>
    /// Allow the avatar to use the key
    /// </summary>
    public void AddGlyphKey() {
        // Each pickup adds one; UseGlyphKey moves one into glyphKeyUsed.
        glyphKey++;
    }

    public void UseGlyphKey() {
        // Always counts the generic stat; levels 1 to 6 also get a per-level stat.
        glyphKey--;
        glyphKeyUsed++;
        scr_StatsManager.Instance.AddStat("ClockWorkCardUnlocked_InAnyLevels");
        switch (scr_GameManager.levelIndex) {
        case 1:
            scr_StatsManager.Instance.AddStat("ClockWorkCardUnlocked_InLevel1");
            break;
        case 2:
            scr_StatsManager.Instance.AddStat("ClockWorkCardUnlocked_InLevel2");
            break;
        case 3:
            scr_StatsManager.Instance.AddStat("ClockWorkCardUnlocked_InLevel3");
            break;
        case 4:
            scr_StatsManager.Instance.AddStat("ClockWorkCardUnlocked_InLevel4");
            break;
        case 5:
            scr_StatsManager.Instance.AddStat("ClockWorkCardUnlocked_InLevel5");
            break;
        case 6:
            scr_StatsManager.Instance.AddStat("ClockWorkCardUnlocked_InLevel6");
            break;
        }
    }

    public void ResetGlyphKey() {
        glyphKey = 0;
        glyphKeyUsed = 0;
    }

    /// <summary>
    /// Only hides the hard-to-kill UI group when the level panel exists.
    /// </summary>
    protected void OnHardToKillAlreadyUsed() {
        scr_PanelLevel panel = scr_PanelManager.Instance.GetPanelLevel();
        if (!panel) {
            return;
        }
        panel.fxContainers.hardToKillGroup.SetActive(false);
    }

    /// <summary>
    /// Clears sudden deaths (new ones are refused while active), adds a HardToKill invincibility
    /// cause and a temp material that stays until deactivation, then shows the UI.
    /// </summary>
    protected void HardToKillActivation() {
        ResetSuddenDeath();
        _HardToKillEnabled = true;
        scr_GOList.Instance.GetCameraScript().ActiveHardToKillShader(true);
        AddInvincibility(invincibility.HardToKill);
        AddTempMaterial(matInvincibleHit, 0f);
        LoF_AudioUtilities.PlaySFX(audioParameters.special_Rasimov.hardToKillAmbiance);
        scr_PanelLevel panel = scr_PanelManager.Instance.GetPanelLevel();
        if (!panel) {
            return;
        }
        panel.fxContainers.hardToKillGroup.SetActive(true);
        panel.fxContainers.hardToKillLabel.text = Localization.Get("HardToKillInUse");
    }

    /// <summary>
    /// Safe to call repeatedly. Surviving grants the usual hit invulnerability, and analytics
    /// record whether health stayed above 0.
    /// </summary>
    protected void HardToKillDeactivation() {
        if (!_HardToKillEnabled) {
            return;
        }

        _HardToKillEnabled = false;
        scr_GOList.Instance.GetCameraScript().ActiveHardToKillShader(false);
        RemoveInvincibility(invincibility.HardToKill);
        RemoveTempMaterial(matInvincibleHit);
        LoF_AudioUtilities.StopSFX(audioParameters.special_Rasimov.hardToKillAmbiance);
        if (health > 0) {
            StartHitInvulnerability();
        }
        scr_Analytic.Instance.UsedHardToKill(health > 0);
        scr_PanelLevel panel = scr_PanelManager.Instance.GetPanelLevel();
        if (!panel) {
            return;
        }
        panel.fxContainers.hardToKillGroup.SetActive(false);
    }

    /// <summary>
    /// Add or remove a certain amount of health point to the avatar current health
    /// </summary>
    /// <param name="amount"></param>
    public void Heal(int amount) {
        // DontDamage blocks heals as well as damage. The heal stat counts only the health actually
        // gained: at 5/6 health, healing 3 records 1.
        if (scr_DevManager.Instance.DontDamage) {
            return;
        }
        if (amount > 0) {
            if (health + amount <= MaxHealth) {
                scr_StatsManager.Instance.AddStat("AvatarHeal", amount);
            }
            else if (MaxHealth != health) {
                scr_StatsManager.Instance.AddStat("AvatarHeal", MaxHealth - health);
            }
        }
        // Update health and clamp it between 0 and MaxhHealth

        health = Mathf.Clamp(health + amount, 0, MaxHealth);
        // In HeavenOrHell any damage, however small, drops health to 0.
        if (amount < 0 && HeavenOrHell) {
            health = 0;
        }

        // Healing during hard-to-kill counts as surviving and ends the mode.
        if (health > 0 && isInHardToKillMode) {
            HardToKillDeactivation();
        }

        // If health is 0 or below 0, die
        if (health <= 0) {
            Die();
        }
        SendHealthStat();
    }

    /// <summary>
    /// Refills health and clears the death flag, which Resurrect relies on.
    /// </summary>
    public void ResetHealth() {
        health = MaxHealth;
        _IsDead = false;
        SendHealthStat();
    }

    /// <summary>
    /// Publishes current health and a 1 or 0 full-health flag for stat-driven goals.
    /// </summary>
    public void SendHealthStat() {
        scr_StatsManager.Instance.SetStat("CurrentResource_Health", health, StatOverride.KeepNew);
        scr_StatsManager.Instance.SetStat("IsMaxHealth", health == MaxHealth ? 1 : 0, StatOverride.KeepNew);
    }

    /// <summary>
    /// Return the max Health amount
    /// </summary>
    /// <returns></returns>
    public int GetRealInitialHealth() {
        // Base health plus the permanent buff, without passives or secret bonuses.
        return startingHealth + permBuffMaxHealthBonus;
    }

    /// <summary>
    /// Sums base health, active max-health passives, secret and permanent bonuses, with a floor of
    /// 2. It lowers health to the new maximum but never raises it, and returns the change: 4 + 2 +
    /// 1 = 7 after 6 returns 1.
    /// </summary>
    public int ResetMaxHealth() {
        int ret = startingHealth;
        if (passive.maxHealth1.currentStatus == aptitudeStateEnum.Active) {
            ret += passive.maxHealth1.maxHealthAdded;
        }
        if (passive.maxHealth2.currentStatus == aptitudeStateEnum.Active) {
            ret += passive.maxHealth2.maxHealthAdded;
        }

        ret += _SecretMaxHealthBonus;
        ret += permBuffMaxHealthBonus;

        ret = Mathf.Max(2, ret);

        int deltaMaXHealth = MaxHealth;
        MaxHealth = ret;
        if (health > MaxHealth) {
            health = MaxHealth;
        }
        return MaxHealth - deltaMaXHealth;
    }

    /// <summary>
    /// Raises the maximum by one point and then heals 2, which Heal clamps to the new maximum.
    /// </summary>
    public void AddSecretMaxHealth() {
        _SecretMaxHealthBonus++;
        ResetMaxHealth();
        Heal(2);
    }

    public bool IsFullHealth() {
        return health >= MaxHealth;
    }

    /// <summary>
    /// When the player is damaged, make shure he cannot be damaged again for a certain timer
    /// </summary>
    /// <param name="timeToBeInvincible"></param>
    /// <returns></returns>
    public IEnumerator HitInvincibleCo(float timeToBeInvincible, Material shader = null) {
        // Adds a Hit invincibility cause and its material for the duration in avatar time, then
        // removes exactly those two, so overlapping hits each pair their add and remove.
        if (!shader) {
            shader = matInvincibleHit;
        }
        AddInvincibility(invincibility.Hit);
        AddTempMaterial(shader);
        yield return Utils.WaitForSecondsAvatarTime(timeToBeInvincible);
        RemoveInvincibility(invincibility.Hit);
        RemoveTempMaterial(shader);
    }

    /// <summary>
    /// Replaces the cause list and clears the flag directly, without going through
    /// SetInvincibility.
    /// </summary>
    private void ResetInvincibility() {
        invincibilityList = new List<invincibility>();
        _IsInvincible = false;
    }

    /// <summary>
    /// Add a reason why the avatar should be invincible
    /// </summary>
    /// <param name="cause"></param>
    public void AddInvincibility(invincibility cause, float time) {
        // Pairs the add with a delayed removal in avatar time.
        AddInvincibility(cause);
        StartCoroutine(RemoveInvincibilityIn(cause, time));
    }

    /// <summary>
    /// Add a reason why the avatar should be invincible
    /// </summary>
    /// <param name="cause"></param>
    public void AddInvincibility(invincibility cause) {
        // Each add must be matched by a RemoveInvincibility of the same cause, or the avatar stays
        // invincible.
        invincibilityList.Add(cause);
        SetInvincibility(true);
    }

    private IEnumerator RemoveInvincibilityIn(invincibility cause, float time) {
        yield return Utils.WaitForSecondsAvatarTime(time);
        RemoveInvincibility(cause);
    }

    /// <summary>
    /// Remove a reason why the avatar should be invincible
    /// </summary>
    /// <param name="cause"></param>
    public void RemoveInvincibility(invincibility cause) {
        // Removes one occurrence and ends invincibility only when no cause remains. Removing
        // ShadowWalk also ends the jump buff, so speed bonuses tied to it stop.
        invincibilityList.Remove(cause);
        if (invincibilityList.Count == 0) {
            SetInvincibility(false);
        }
        if (cause == invincibility.ShadowWalk) {
            mobility.jumpBuff.BuffActive = false;
        }
    }

    public void RemoveInvincibility(invincibility cause, float delay) {
        StartCoroutine(RemoveInvincibilityIn(cause, delay));
    }

    private void SetInvincibility(bool activate) {
        // Enemy-to-avatar colliders stop colliding with the character layer while invincible, so
        // enemies can pass through.
        _IsInvincible = activate;
        Physics.IgnoreLayerCollision(Layer.Character, Layer.EnemyToAvatarCollider, activate);
    }

    /// <summary>
    /// Return true if the avatar is Invincible
    /// </summary>
    /// <returns></returns>
    public bool GetInvincibility() {
        return _IsInvincible;
    }

    /// <summary>
    /// The top of the temp stack wins over the top of the base stack. Destroyed or null entries are
    /// popped, and if both stacks are empty originalMat is pushed back as the base.
    /// </summary>
    void SetCurrentMaterial() {
        if (_TempMaterials.Count > 0) {
            if (_TempMaterials[_TempMaterials.Count - 1] == null)  {
                _TempMaterials.RemoveAt(_TempMaterials.Count - 1);
                SetCurrentMaterial();
            }
            else {
                SetMaterials(_TempMaterials[_TempMaterials.Count - 1], true);
            }
        }
        else if (_BaseMaterials.Count > 0) {
            if (_BaseMaterials[_BaseMaterials.Count - 1] == null) {
                _BaseMaterials.RemoveAt(_BaseMaterials.Count - 1);
                SetCurrentMaterial();
            }
            else {
                SetMaterials(_BaseMaterials[_BaseMaterials.Count - 1], false);
            }
        }
        else {
            if (originalMat == null) {
                Debug.LogError("No more material to assign to avatar");
                return;
            }
            _BaseMaterials.Add(originalMat);
            SetCurrentMaterial();
        }
    }

    /// <summary>
    /// Replaces the first slot of renderers with one or two materials and keeps a second slot;
    /// renderers with other counts are left alone.
    /// </summary>
    protected void SetMaterials(Material mat, bool overrideAll) {
        if (_Renderers.Count == 0) {
            Debug.LogError("No renderer found");
        }
        for (int i = 0; i < _Renderers.Count; i++) {
            if (_Renderers[i].materials.Length == 1) {
                _Renderers[i].material = mat;
            }
            else if (_Renderers[i].materials.Length == 2) {
                _Renderers[i].materials = new Material[]{
                    mat,
                    _Renderers[i].materials[1]
                };
            }
        }
        SetSpecificMeshMaterial(mat, overrideAll);
    }

    protected virtual void SetSpecificMeshMaterial(Material mat, bool overrideAll) {
    }

    /// <summary>
    /// Keeps _Renderers index-aligned with meshes, which ShowMaterial depends on.
    /// </summary>
    private void InitRenderers() {
        for (int i = 0; i < meshes.Count; i++) {
            _Renderers.Add(meshes[i].GetComponent<Renderer>());
        }
    }

    /// <summary>
    /// Pushes a temporary material on top; a positive delay removes it again after that avatar
    /// time.
    /// </summary>
    public void AddTempMaterial(Material tempMat, float delay = 0) {
        _TempMaterials.Add(tempMat);
        if (delay > 0f) {
            StartCoroutine(RemoveTempMaterialIn(tempMat, delay));
        }
        SetCurrentMaterial();
    }

    public void AddBaseMaterial(Material baseMat, float delay = 0) {
        _BaseMaterials.Add(baseMat);
        if (delay > 0f) {
            StartCoroutine(RemoveBaseMaterialIn(baseMat, delay));
        }
        SetCurrentMaterial();
    }

    /// <summary>
    /// Removes the first equal entry, so stacked duplicates need one removal each.
    /// </summary>
    public void RemoveTempMaterial(Material tempMat) {
        _TempMaterials.Remove(tempMat);
        SetCurrentMaterial();
    }

    public IEnumerator RemoveTempMaterialIn(Material tempMat, float delay) {
        yield return Utils.WaitForSecondsAvatarTime(delay);
        RemoveTempMaterial(tempMat);
    }

    public void RemoveBaseMaterial(Material baseMat) {
        _BaseMaterials.Remove(baseMat);
        SetCurrentMaterial();
    }

    public IEnumerator RemoveBaseMaterialIn(Material baseMat, float delay) {
        yield return Utils.WaitForSecondsAvatarTime(delay);
        RemoveBaseMaterial(baseMat);
    }

    /// <summary>
    /// Empties both stacks and starts again from originalMat, which also applies it.
    /// </summary>
    void ResetMat() {
        _TempMaterials = new List<Material>();
        _BaseMaterials = new List<Material>();
        AddBaseMaterial(originalMat);
    }

    protected virtual void ShowSpecificMaterial(bool activate) {
    }
    /// <summary>
    /// Toggles wings and every mesh object; IsInvisible reads the first mesh's active state.
    /// </summary>
    public virtual void ShowMaterial(bool activate) {
        EnableWings(activate);
        for (int i = 0; i < _Renderers.Count; i++) {
            meshes[i].SetActive(activate);
        }
        ShowSpecificMaterial(activate);
    }

    /// <summary>
    /// Applies the saved color index only when color swaps are unlocked, else the first texture.
    /// </summary>
    public void InitSkin() {
        int lastColor = scr_SaveManager.instance.GetInt(currentCharacter + "LastColor", 0, false);
        if (scr_Player.Instance.IsColorSwapUnlocked(currentCharacter)) {
            GetSpecificMaterial(lastColor);
        }
        else {
            GetSpecificMaterial(0);
        }
    }

    /// <summary>
    /// Methode which allow the player to be transform in a specific outfit.
    /// </summary>
    public int GetNextMaterial() {
        // Steps to the next texture with wraparound (index 3 of 4 goes to 0), writes it to the
        // shared originalMat, and saves the index per character.
        if (differentTextures == null || differentTextures.Count == 0) {
            return 0;
        }
        if (_Player.IsColorSwapUnlocked(currentCharacter)) {
            _StartingTexId = (_StartingTexId + 1) % differentTextures.Count;
        }
        else {
            _StartingTexId = 0;
        }
        originalMat.mainTexture = differentTextures[_StartingTexId];
        scr_SaveManager.instance.SetInt(currentCharacter + "LastColor", _StartingTexId, false);
        return _StartingTexId;
    }

    /// <summary>
    /// Adding Count before subtracting keeps the index non-negative: index 0 of 4 goes to 3.
    /// </summary>
    public int GetPreviousMaterial() {
        if (differentTextures == null || differentTextures.Count == 0) {
            return 0;
        }
        if (_Player.IsColorSwapUnlocked(currentCharacter)) {
            _StartingTexId = (differentTextures.Count + _StartingTexId - 1) % differentTextures.Count;
        }
        else {
            _StartingTexId = 0;
        }
        originalMat.mainTexture = differentTextures[_StartingTexId];
        scr_SaveManager.instance.SetInt(currentCharacter + "LastColor", _StartingTexId, false);
        return _StartingTexId;
    }

    /// <summary>
    /// Wraps any index down to -Count: -1 of 4 becomes 3 and 5 becomes 1; locked swaps force 0.
    /// </summary>
    public int GetSpecificMaterial(int matIdx) {
        if (differentTextures == null || differentTextures.Count == 0) {
            return 0;
        }
        if (_Player.IsColorSwapUnlocked(currentCharacter)) {
            _StartingTexId = (differentTextures.Count + matIdx) % differentTextures.Count;
        }
        else {
            _StartingTexId = 0;
        }
        originalMat.mainTexture = differentTextures[_StartingTexId];
        scr_SaveManager.instance.SetInt(currentCharacter + "LastColor", _StartingTexId, false);
        return _StartingTexId;
    }

    void ResetTime() {
        // Starting just below 1 makes the next UpdateTime miss its equality shortcut and rewrite
        // the Time settings.
        _CurrentTimeFactor = 0.99f;
        _TimeFactorGoal = 1;
        TimeSlowReset();
    }

    public void HideCancelButton() {
        scr_PanelLevel panelLevel = scr_PanelManager.Instance.GetPanelLevel();
        if (panelLevel != null) {
            panelLevel.ShowCancelButton(false, chargesType.AttackCharge);
        }
    }

    /// <summary>
    /// Sets the goal factor; UpdateTime eases the real time scale toward it. Turning it off also
    /// hides the cancel button.
    /// </summary>
    public void SetBulletTime(bool enable, bool force = false) {
        if (!enable) {
            HideCancelButton();
        }
        _OnBulletTime = enable;
        _TimeFactorGoal = enable ? bulletTimeFactor : 1f;
        scr_GOList.Instance.GetCameraScript().ActiveBulletEffect(enable, force);
    }

    public bool GetBulletTime() {
        return _OnBulletTime;
    }

    public bool GetOnPauseControls() {
        return _OnPause;
    }

    /// <summary>
    /// Execute or reverse a smooth transition from normal time to BulletTime, as well as use the time Slow bonus
    /// </summary>
    private void UpdateTime() {
        // The target is the goal factor, times the time-slow scale while that is active, and the
        // method returns early when reached with no bullet-time change. Speeding up moves at
        // timeChangeSpeed per real second; slowing is multiplied by -1000, so it is practically
        // instant.
        float speedNeeded = mobility.onTimeSlow ? mobility.timeSlow.GetTimeScale() * _TimeFactorGoal : _TimeFactorGoal;
        if (_CurrentTimeFactor == speedNeeded && _WasOnBulletTime == _OnBulletTime) {
            return;
        }
        _WasOnBulletTime = _OnBulletTime;

        float deltaRatio = speedNeeded - _CurrentTimeFactor;

        float timeToApply = RealTime.deltaTime * (_IsShadowWalking ? timeChangeSpeedShadowWalk : timeChangeSpeed) * (deltaRatio > 0 ? 1f : -1000f);

        // Snaps to the target when the remaining gap is smaller than this frame's step.
        if (Mathf.Abs(deltaRatio) < Mathf.Abs(timeToApply)) {
            _CurrentTimeFactor = speedNeeded;
        }
        else {
            _CurrentTimeFactor += timeToApply;
        }

        // Fixed step and maximum delta scale with the factor so physics keeps the same number of
        // steps per game second.
        Time.timeScale = _CurrentTimeFactor * scr_DevManager.Instance.debugTimeRatio;
        Time.fixedDeltaTime = _CurrentTimeFactor * scr_PerformanceManager.instance.fixedDeltaTime;
        Time.maximumDeltaTime = _CurrentTimeFactor * _TimeMaxStepFactor;
        // In bullet time the avatar slows with the world, and the animator runs at its progress
        // between full speed and the target. With a 0.1 target and 0.55 current, that is (0.55 -
        // 0.1)/(1 - 0.1) = 0.5.
        if (_OnBulletTime) {
            _ReverseTimeRatio = 1f;
            if (speedNeeded == 1f) {
                // Guards the division above, which would be by zero with a target of 1.
                Debug.LogError("ERROR 19 : BulletTime active but target speed 1.0");
                return;
            }
            if ((bool)animator) {
                SetAnimatorSpeed((_CurrentTimeFactor - speedNeeded) / (1f - speedNeeded));
            }
        }
        else {
            // Outside bullet time the avatar compensates: a 0.5 factor gives ratio 2, so the
            // avatar and its animations keep their normal pace.
            _ReverseTimeRatio = 1f / _CurrentTimeFactor;
            if ((bool)animator) {
                SetAnimatorSpeed(_ReverseTimeRatio);
            }
        }
    }

    /// <summary>
    /// During a relic animation the relic's own speed multiplies the time-based speed; snipe relics
    /// use their PC speed.
    /// </summary>
    private void SetAnimatorSpeed(float speed) {
        float relicSpeed = 1f;
        if (_RelicAnimStarted) {
            if (relics.currentRelic is scr_RelicSnipe) {
                relicSpeed = (relics.currentRelic as scr_RelicSnipe).animationSpeedPC;
            }
            else  {
                relicSpeed = relics.currentRelic.animationSpeed;
            }
        }
        animator.speed = speed * relicSpeed;
    }

    /// <summary>
    /// Returns early when nothing would change unless force is set; pausing also returns the
    /// animator to Idle.
    /// </summary>
    public void PauseControls(bool pause, bool force = false) {
        if (_InputManager.debugControlActivation) {
            Debug.Log("Avatar controls were : " + _OnPause + " to " + pause);
        }
        if (_OnPause == pause && !force) {
            return;
        }
        _OnPause = pause;
        if (pause) {
            _InputManager.PauseControllers();
            ChangeAnimationState(avatarAnimationStateEnum.Idle);
        }
        else {
            _InputManager.ResumeControllers();
        }
    }

    public void PauseOffensiveControls(bool pause) {
        _InputManager.SetOffensiveSuspend(pause, false);
    }

    /// <summary>
    /// Creates each hand and pelvis effect once. The berserk material is removed then re-added so
    /// exactly one copy sits on top of the base stack.
    /// </summary>
    public void SetBerzerk(scr_AttackPowerBerzerk param) {
        if (!_BerzerkFXLeftHand) {
            _BerzerkFXLeftHand = Instantiate(param.GetHandFx(currentCharacter), teleportParameters.leftHandDummy.transform.position, Quaternion.identity) as GameObject;
            _BerzerkFXLeftHand.transform.parent = teleportParameters.leftHandDummy.transform;
        }
        if (!_BerzerkFXRightHand) {
            _BerzerkFXRightHand = Instantiate(param.GetHandFx(currentCharacter), teleportParameters.rightHandDummy.transform.position, Quaternion.identity) as GameObject;
            _BerzerkFXRightHand.transform.parent = teleportParameters.rightHandDummy.transform;
        }
        if (!_BerzerkFXPelvis) {
            _BerzerkFXPelvis = Instantiate(param.GetPelvisFx(currentCharacter), pelvis.transform.position, Quaternion.identity) as GameObject;
            _BerzerkFXPelvis.transform.parent = pelvis.transform;
        }
        RemoveBaseMaterial(attack.berzerk.GetMaterial(currentCharacter));
        AddBaseMaterial(attack.berzerk.GetMaterial(currentCharacter));
    }

    /// <summary>
    /// Removes berserk effects and its material; Destroy accepts the null references left when
    /// berserk never ran.
    /// </summary>
    public void ResetBerzerk() {
        Destroy(_BerzerkFXLeftHand);
        Destroy(_BerzerkFXPelvis);
        Destroy(_BerzerkFXRightHand);
        RemoveBaseMaterial(attack.berzerk.GetMaterial(currentCharacter));
    }

    /// <summary>
    /// Clears permanent buffs and relocks the character-specific aptitudes, resetting the two that
    /// carry runtime state.
    /// </summary>
    public virtual void ResetPermanentBuffs() {
        scr_PowerInfoManager.instance.relics.startRelic = null;
        permBuffBasicAttackDamage = 0f;
        permBuffMaxHealthBonus = 0;
        permBuffPowerBonus = 0;
        mobility.dmgThroughLink.currentStatus = aptitudeStateEnum.Locked;
        attack.bigMoOverload.currentStatus = aptitudeStateEnum.Locked;
        attack.mukaiReflectiveAttack.currentStatus = aptitudeStateEnum.Locked;
        attack.mukaiExplosiveShield.currentStatus = aptitudeStateEnum.Locked;
        passive.mukaiTrapDetection.currentStatus = aptitudeStateEnum.Locked;
        passive.mukaiExtraBossReveal.currentStatus = aptitudeStateEnum.Locked;
        passive.rasimovExtraHealthDrop.currentStatus = aptitudeStateEnum.Locked;
        passive.rasimovHardToKill.currentStatus = aptitudeStateEnum.Locked;
        passive.rasimovHardToKill.Reset(this);
        passive.rasimovExtraXpDrop.currentStatus = aptitudeStateEnum.Locked;
        passive.rasimovEasySacrifice.currentStatus = aptitudeStateEnum.Locked;
        passive.rasimovBloodKarma.currentStatus = aptitudeStateEnum.Locked;
        passive.rasimovBloodKarma.Reset(this);
        passive.rasimovBloodierKarma.currentStatus = aptitudeStateEnum.Locked;
        permBuffLastCharge = false;
    }

    /// <summary>
    /// Sorts hits by squared distance to a chosen reference point rather than to the ray start.
    /// </summary>
    private struct RayHitData : System.IComparable<RayHitData> {
        public float sqrDist;
        public Vector3 hitPoint;
        public Collider collider;

        public int CompareTo(RayHitData other) {
            return sqrDist.CompareTo(other.sqrDist);
        }
    }

    /// <summary>
    /// Collects every hit along a segment by re-casting 0.1 past each hit and shortening the
    /// remaining length. Repeat hits on the same obstacle collider are skipped, while boundaries
    /// can appear more than once. The result is sorted by distance to compareTo.
    /// </summary>
    List<RayHitData> RaycastAll(Vector3 start, Vector3 direction, float lenght, int layerMask, Vector3 compareTo) {
        RaycastHit hit;
        List<RayHitData> hits = new List<RayHitData>();
        while (Physics.Raycast(start, direction, out hit, lenght, layerMask)) {
            start = hit.point + direction * 0.1f;
            lenght -= hit.distance;
            if (hit.collider.gameObject.layer == Layer.Obstacle && hits.Exists(h => h.collider == hit.collider)) {
                continue;
            }
            hits.Add(new RayHitData {
                collider = hit.collider,
                hitPoint = hit.point,
                sqrDist = (compareTo - hit.point).sqrMagnitude
            });
        }
        hits.Sort();
        return hits;
    }

    /// <summary>
    /// During a walk the character passes through characters, enemy colliders, shields, outer
    /// boundaries, obstacles and enemy projectiles. The inner boundary is toggled only without
    /// levitation.
    /// </summary>
    void IgnoreCollision(bool activate) {
            Physics.IgnoreLayerCollision(Layer.Character, Layer.Character, activate);
            Physics.IgnoreLayerCollision(Layer.Character, Layer.EnemyToAvatarCollider, activate);
            Physics.IgnoreLayerCollision(Layer.Character, Layer.Shield, activate);
            Physics.IgnoreLayerCollision(Layer.Character, Layer.OuterBoundary, activate);
            Physics.IgnoreLayerCollision(Layer.Character, Layer.Obstacle, activate);
            Physics.IgnoreLayerCollision(Layer.Character, Layer.ProjectileEnemy, activate);
        if (!passive.levitation.IsActive) {
            Physics.IgnoreLayerCollision(Layer.Character, Layer.InnerBoundary, activate);
        }
    }

    /// <summary>
    /// Fallback for a dynamic walk end point. It casts from the original target back toward the
    /// avatar and tries points just outside each hit surface, nearest the avatar first, keeping the
    /// first one that verifies.
    /// </summary>
    bool SecondVerifyMobilityDynamicShadowWalkTarget(Vector3 originalTarget) {
        Vector3 moveDir = originalTarget - tr.position;

        Vector3 targetEnd = originalTarget;
        moveDir.y = 0;
        float magitude = moveDir.magnitude;
        moveDir /= magitude;
        // Controller radius with a 20% margin, used both as ray height above the floor and as the
        // clearance offset from each hit.
        float the3Dbugfix = GetController().radius * 1.2f;
        var mask = 1 << Layer.Obstacle;
        mask = mask + (1 << (Layer.OuterBoundary & 31));
        if (!passive.levitation.IsActive) {
            mask = mask + (1 << (Layer.InnerBoundary & 31));
        }
        var startHits = RaycastAll(targetEnd + Vector3.up * the3Dbugfix, -moveDir, magitude + the3Dbugfix, mask, tr.position);
        while (startHits.Count > 0) {
            if (startHits.Count > 0) {
                _InputManager.TargetList[0] = startHits[0].hitPoint + moveDir * the3Dbugfix;
                _InputManager.TargetList[0] += new Vector3(0f, tr.position.y - _InputManager.TargetList[0].y, 0);
                startHits.RemoveAt(0);
                if (VerifyMobilityPowerTarget(2)) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Casts along the avatar-to-target line from both ends of a segment twice as long. Candidates
    /// sit just outside each hit surface and are tried nearest the tapped target first. Avatar at 0
    /// and a wall from 4 to 6 around a target at 5 give candidates near 4 - r and 6 + r.
    /// </summary>
    bool SecondVerifyMobilityPowerTarget(Vector3 target) {
        Vector3 moveDir = target - tr.position;
        // An end point as far past the target as the avatar is before it, so obstacles beyond the
        // target are also found.
        Vector3 targetEnd = target + moveDir;
        moveDir.y = 0;
        float magitude = moveDir.magnitude;
        moveDir /= magitude;
        float the3Dbugfix = GetController().radius * 1.2f;
        var mask = 1 << Layer.Obstacle;
        mask = mask + (1 << (Layer.OuterBoundary & 31));
        if (!passive.levitation.IsActive) {
            mask = mask + (1 << (Layer.InnerBoundary & 31));
        }
        var startHits = RaycastAll(tr.position + Vector3.up * the3Dbugfix, moveDir, magitude + the3Dbugfix, mask, target);
        var endHits = RaycastAll(targetEnd + Vector3.up * the3Dbugfix, -moveDir, magitude + the3Dbugfix, mask, target);
        while (endHits.Count > 0 || startHits.Count > 0) {
            if (endHits.Count > 0 && (startHits.Count == 0 || endHits[0].sqrDist < startHits[0].sqrDist)) {
                _InputManager.TargetList[0] = endHits[0].hitPoint + moveDir * the3Dbugfix;
                _InputManager.TargetList[0] += new Vector3(0f, tr.position.y - _InputManager.TargetList[0].y, 0);
                endHits.RemoveAt(0);
                if (VerifyMobilityPowerTarget(2)) {
                    return true;
                }
                continue;
            }
            _InputManager.TargetList[0] = startHits[0].hitPoint - moveDir * the3Dbugfix;
            _InputManager.TargetList[0] += new Vector3(0f, tr.position.y - _InputManager.TargetList[0].y, 0);
            startHits.RemoveAt(0);
            if (VerifyMobilityPowerTarget(2)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Last fallback: the nearest A* node on graph 0, or graph 1 while levitating, raised to the
    /// avatar's height and verified normally.
    /// </summary>
    bool ThirdVerifyMobilityPowerTarget(Vector3 target) {
        if (!AstarPath.active) {
            return false;
        }
        NNConstraint constraint = new NNConstraint {
            graphMask = passive.levitation.IsActive ? 1 << 1 : 1 << 0
        };
        NNInfo nnInfo = AstarPath.active.GetNearest(target, constraint);
        if (nnInfo.node == null) {
            return false;
        }
        Vector3 nodePos = (Vector3)nnInfo.node.position;
        nodePos.y = tr.position.y;

        _InputManager.TargetList[0] = nodePos;
        return VerifyMobilityPowerTarget(2);
    }

    /// <summary>
    /// Flattens the target to avatar height and rays straight down. The first hit must be tagged
    /// ground, and a sphere of 1.2 radii must then be free of obstacles and boundaries. tryLeft
    /// allows up to that many pushes out of overlap through RefineMobilityPowerTarget.
    /// </summary>
    bool VerifyMobilityPowerTarget(int tryLeft) {
        Vector3 pos = _InputManager.TargetList[0];
        pos.y = tr.position.y;
        _InputManager.TargetList[0] = pos;
        RaycastHit hit;
        int mask = 1 << Layer.Obstacle;
        mask = mask + (1 << (Layer.OuterBoundary & 31));
        mask = mask + (1 << (Layer.Ground & 31));
        if (!passive.levitation.IsActive) {
            mask = mask + (1 << (Layer.InnerBoundary & 31));
        }
        float the3DBugFix = GetController().radius * 1.2f;
        pos += Vector3.up * the3DBugFix;
        // The ray reaches 10 margins down, so only floor close below the avatar's height counts.
        if (Physics.Raycast(pos, -Vector3.up, out hit, the3DBugFix * 10f, mask)) {
            if (hit.collider.gameObject.tag != "ground") {
                return false;
            }
            mask = mask - (1 << (Layer.Ground & 31));
            if (!Physics.CheckSphere(pos, the3DBugFix, mask)) {
                return true;
            }
            else if (tryLeft > 0) {
                var v = RefineMobilityPowerTarget(tryLeft, mask);
                return v;
            }
        }
        else if (passive.levitation.IsActive && IsInnerHole(pos - Vector3.up * the3DBugFix)) {
            mask = mask - (1 << (Layer.Ground & 31));
            if (!Physics.CheckSphere(pos, the3DBugFix * 0.9f, mask)) {
                return true;
            }
            else if (tryLeft > 0) {
                var v = RefineMobilityPowerTarget(tryLeft, mask);
                return v;
            }
        }
        return false;
    }

    /// <summary>
    /// Draws the last refinement's probe rays, intermediate points and final candidate spheres in
    /// the editor.
    /// </summary>
    public virtual void OnDrawGizmos() {
        if (!GetController()) {
            return;
        }
        if (_Rays.Count == 0) {
            return;
        }
        Gizmos.color = Color.white;
        foreach (Ray ray in _Rays) {
            Gizmos.DrawRay(ray);
        }
        Color color = Color.grey - new Color(0f, 0f, 0f, 0.4f);
        Gizmos.color = color;
        foreach (Vector3 sphere in _SPos) {
            Gizmos.DrawSphere(sphere, 0.2f);
        }

        Color color2 = Color.green - new Color(0f, 0f, 0f, 0.7f);
        Gizmos.color = color2;
        foreach (Vector3 sphere in _SPos2) {
            Gizmos.DrawSphere(sphere, GetController().radius * 1.2f);
        }
    }

    /// <summary>
    /// Probes findSuitableTargetPrecision evenly spaced directions at 1.3 radii. Each direction
    /// adds its free length, so the summed push points toward open space; the point then steps
    /// along it until the sphere is clear, for up to ten steps.
    /// </summary>
    private bool RefineMobilityPowerTarget(int tryLeft, int layerMask) {
        float characterRadius = GetController().radius * 1.3f;
        Vector3 position = _InputManager.TargetList[0];
        position += Vector3.up * characterRadius;
        Vector3 push;
        push = new Vector3();
        // Each probe rotates by 360/N degrees, so N = 8 gives 45-degree steps.
        Quaternion rotation = Quaternion.Euler(0f, 360f / mobilityParameters.findSuitableTargetPrecision, 0f);
        Vector3 forward = Vector3.forward;
        for (int k = 0; k < mobilityParameters.findSuitableTargetPrecision; k++) {
            RaycastHit hitRay;
            // Rays start 0.25 behind the point so surfaces touching it are still hit.
            if (Physics.Raycast(position - forward * 0.25f, forward, out hitRay, characterRadius + 0.25f, layerMask)) {
                push += forward * hitRay.distance;
                Ray r = new Ray(position, forward * (hitRay.distance - 0.25f));
                _Rays.Add(r);
            }
            else {
                push += forward * (characterRadius + 0.25f);
                Ray r = new Ray(position, forward * characterRadius);
                _Rays.Add(r);
            }
            forward = rotation * forward;
        }
        Vector3 hitPoint = position + push.normalized * characterRadius;
        for (int i = 0; i < 10 && Physics.CheckSphere(hitPoint, characterRadius, layerMask); i++) {
            push = new Vector3();
            for (int k = 0; k < mobilityParameters.findSuitableTargetPrecision; k++) {
                RaycastHit hitRay;
                if (Physics.Raycast(hitPoint - forward * 0.25f, forward, out hitRay, characterRadius + 0.25f, layerMask)) {
                    push += forward * hitRay.distance;
                    Ray r = new Ray(hitPoint, forward * (hitRay.distance - 0.25f));
                    _Rays.Add(r);
                }
                else {
                    push += forward * (characterRadius + 0.25f);
                    Ray r = new Ray(hitPoint, forward * characterRadius);
                    _Rays.Add(r);
                }
                forward = rotation * forward;
            }
            RaycastHit sphereCast;
            if (Physics.SphereCast(hitPoint, characterRadius, push, out sphereCast, characterRadius, layerMask)) {
                // Advances two thirds of the way to the next contact, or 0.66 units when nothing
                // is hit, to avoid overshooting into another obstacle.
                hitPoint += push.normalized * sphereCast.distance * 0.66f;
            }
            else {
                hitPoint += push.normalized * 0.66f;
            }
        }
        Vector3 forward2 = position - hitPoint;
        _SPos.Add(hitPoint);
        RaycastHit hitRay2;
        // Slides back toward the original tap to land as close to it as possible. A miss leaves
        // the hit distance at 0, so the candidate stays where the pushing ended.
        Physics.SphereCast(hitPoint, characterRadius, forward2, out hitRay2, characterRadius, layerMask);
        Vector3 newPosition = hitPoint + forward2.normalized * hitRay2.distance * 0.95f;
        _SPos2.Add(newPosition);
        newPosition.y = tr.position.y;

        _InputManager.TargetList[0] = newPosition;
        // Rechecks the moved point with one fewer try, which bounds the recursion.
        return VerifyMobilityPowerTarget(tryLeft - 1);
    }

    /// <summary>
    /// Casts 20 units along +z from 20 units behind the current target, one unit up. The spot is a
    /// hole when the boundary hit nearest the target is an inner boundary; no hit means no hole.
    /// </summary>
    bool IsInnerHole(Vector3 point) {
        point.y += 0.5f;

        var mask = 1 << Layer.InnerBoundary;
        mask = mask + (1 << (Layer.OuterBoundary & 31));
        var hits = RaycastAll(_InputManager.TargetList[0] + Vector3.up - Vector3.forward * 20f, Vector3.forward, 20f, mask, _InputManager.TargetList[0]);
        if (hits.Count == 0) {
            return false;
        }
        return hits[0].collider.gameObject.layer == Layer.InnerBoundary;
    }

    /// <summary>
    /// Returns false until a tap target exists. The target goes through direct verification, then
    /// the line fallback, then the A* fallback. An invalid target plays a sound, shows a marker and
    /// restarts targeting, while a valid one spends a charge and starts the walk or jump.
    /// </summary>
    public bool MobilityPowerUpdate() {
        if (!_InputManager.LookForTapTarget(1, false, false, false)) {
            return false;
        }
        _Rays = new List<Ray>();
        _SPos = new List<Vector3>();
        _SPos2 = new List<Vector3>();
        var target = _InputManager.TargetList[0];
        bool validTarget = VerifyMobilityPowerTarget(2);
        if (!validTarget && canRefineMobility) {
            validTarget = SecondVerifyMobilityPowerTarget(target);
        }
        if (!validTarget && canRefineMobility) {
            validTarget = ThirdVerifyMobilityPowerTarget(target);
        }
        if (!validTarget) {
            LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.invalidTarget);
            scr_PanelLevel level = scr_PanelManager.Instance.GetPanelLevel();
            scr_PromptTarget panelLevelPrompt = level.GetComponent<scr_PromptTarget>();
            Vector2 position = LoF.Utils.ScreenPosToNGUI(scr_GOList.Instance.GetCameraScript().MyCamera.WorldToScreenPoint(target));
            Transform promptTransform = level.transform;
            GameObject wrongTargetGO =
                scr_Pooler.instance.InstantiateFXFromPool(panelLevelPrompt.fxWrongTargetPrefab, position, Quaternion.identity, null, 1f, false);
            // The pooled marker is parented to the level panel and placed in its NGUI local space
            // at the tapped screen point.
            wrongTargetGO.transform.parent = promptTransform;
            wrongTargetGO.transform.localPosition = position;
            wrongTargetGO.transform.localScale = Vector3.one;
            _InputManager.InitiateTapTarget(chargesType.MobilityCharges, mobility.needClickOnPC, 1);
            return false;
        }
        _InputManager.ResumeControllers();
        SetOnMobilityPowerAction(false);
        SetBulletTime(false);
        UseTPCharge();
        scr_StatsManager.Instance.AddStat("MobilityUsedInCombat");
        ChangeAnimationState(avatarAnimationStateEnum.ShadowWalk);
        AddInvincibility(invincibility.ShadowWalk);
        ActivateShadowTrail(true);
        SpecialPowerBlocked = true;
        IgnoreCollision(true);
        // The walking flag must be set before the walk or jump coroutines start, since they abort
        // as soon as it is false.
        SetShadowWalk(true);
        if (LastWordActive) {
            LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.permanentBuffs.lastWord);
        }
        if (passive.extraLoot.IsActive) {
            passive.extraLoot.Start();
        }
        if (mobility.burst.IsActive) {
            CreateBurst();
        }
        if (mobility.dmgThrough.IsActive) {
            StartDmgThrough();
        }
        if (mobility.jump.IsActive) {
            StartJump();
        }
        else {
            StartShadowWalk();
        }
        if (mobility.bait.IsActive) {
            InitiateBait();
        }
        return true;
    }

    /// <summary>
    /// Keeps forcing shadow walks to random nearby points for time seconds, each one starting after
    /// the previous finishes.
    /// </summary>
    public void StartRandomlyShadowWalking(float time) {
        StartCoroutine(RandomlyShadowWalkCo(time));
    }

    public Coroutine ForcedShadowWalkAndWait(Vector3 pos) {
        return StartCoroutine(ForcedShadowWalkAndWaitCo(pos));
    }

    /// <summary>
    /// Waits for any current walk, forces one to pos, then waits until it has finished.
    /// </summary>
    IEnumerator ForcedShadowWalkAndWaitCo(Vector3 pos) {
        while (ReturnShadowWalkStatus()) {
            yield return null;
        }
        ForceShadowWalk(pos);
        while (ReturnShadowWalkStatus()) {
            yield return null;
        }
    }

    IEnumerator RandomlyShadowWalkCo(float time) {
        float t = 0;
        // Progress advances on scaled time even while a walk runs, so the total length includes
        // walking time.
        float step = 1f / time;
        NNConstraint constraint = new NNConstraint {
            graphMask = 1 << 0
        };
        while (t < 1f) {
            t += Time.deltaTime * step;
            yield return null;
            if (ReturnShadowWalkStatus()) {
                continue;
            }
            int tryLeft = 5;
            Vector3 pos = tr.position;
            // Tries up to five offsets of 2 to 12 units in random directions, each snapped to
            // graph 0, until the point is more than about 2.24 units away. Offsets accumulate
            // across tries, and the frame is skipped if all fail.
            while ((pos - tr.position).sqrMagnitude < 5f) {
                pos += Quaternion.Euler(0f, Random.Range(0, 360), 0f) * Vector3.forward * Random.Range(2f, 12f);
                pos = AstarPath.active.GetNearest(pos, constraint).clampedPosition;
                tryLeft--;
                if (tryLeft < 0) {
                    break;
                }
            }
            if (tryLeft < 0) {
                continue;
            }
            ForceShadowWalk(pos);
        }
    }

    /// <summary>
    /// Same start-up as a successful MobilityPowerUpdate but without verification, charge use or
    /// stats; the target list is replaced by the given point.
    /// </summary>
    public void ForceShadowWalk(Vector3 target) {
        if (ReturnShadowWalkStatus()) {
            return;
        }
        _InputManager.TargetList = new List<Vector3>();
        _InputManager.TargetList.Add(target);
        _InputManager.ResumeControllers();
        SetOnMobilityPowerAction(false);
        SetBulletTime(false);
        ChangeAnimationState(avatarAnimationStateEnum.ShadowWalk);
        AddInvincibility(invincibility.ShadowWalk);
        ActivateShadowTrail(true);
        SpecialPowerBlocked = true;
        IgnoreCollision(true);
        SetShadowWalk(true);
        if (LastWordActive) {
            LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.permanentBuffs.lastWord);
        }
        if (passive.extraLoot.IsActive) {
            passive.extraLoot.Start();
        }
        if (mobility.burst.IsActive) {
            CreateBurst();
        }
        if (mobility.dmgThrough.IsActive) {
            StartDmgThrough();
        }
        if (mobility.jump.IsActive) {
            StartJump();
        }
        else {
            StartShadowWalk();
        }
        if (mobility.bait.IsActive) {
            InitiateBait();
        }
    }

    /// <summary>
    /// Applies the walk shader, faces the target, and chooses the controller-steerable dynamic walk
    /// or the straight one.
    /// </summary>
    public virtual void StartShadowWalk() {
        AddTempMaterial(mobilityParameters.shader);
        Vector3 endPoint = _InputManager.TargetList[0];
        tr.RotateToward(endPoint);

        PlayShadowWalkWoosh();

        if (scr_UserInput.Instance.usingController && scr_UserInput.Instance.dynamicShadowWalk) {
            StartCoroutine(DynamicShadowWalkCo(tr.position, endPoint));
        }
        else {
            StartCoroutine(ShadowWalkCo(tr.position, endPoint));
        }
    }

    protected virtual void PlayShadowWalkWoosh() {
        // The woosh is skipped when damage-through is active outside tutorials.
        if (!mobility.dmgThrough.IsActive || (scr_GameManager.Instance.inTutorial != InTutorialEnum.NotInTutorial)) {
            LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.shadowwalks.woosh);
        }
    }

    /// <summary>
    /// Ends a dynamic walk at the current position when that spot is valid. Otherwise it searches
    /// back from the old end point toward the avatar, and keeps the old end if nothing verifies.
    /// </summary>
    public void StopDynamicShadowWalk() {
        _InputManager.TargetList[0] = tr.position;
        bool validTarget = VerifyMobilityPowerTarget(2);
        if (!validTarget && canRefineMobility) {
            validTarget = SecondVerifyMobilityDynamicShadowWalkTarget(_DynamicShadowWalkEndPosition);
        }
        if (!validTarget) {
            return;
        }
        _DynamicShadowWalkEndPosition = _InputManager.TargetList[0];
    }

    /// <summary>
    /// Lerps from the start toward an end point that may move. When it moves, the duration is
    /// recomputed from the elapsed timer, so a closer end can finish at once. Distance 10 at speed
    /// 20 lasts 0.5 s, and with unlock time 0.1 powers reopen after 0.4 s.
    /// </summary>
    public virtual IEnumerator DynamicShadowWalkCo(Vector3 startPosition, Vector3 maxPosition) {
        scr_GOList.Instance.GetCameraScript().StartShadowWalk();
        _DynamicShadowWalkEndPosition = maxPosition;
        float timer = Time.deltaTime;
        float time = (maxPosition - startPosition).magnitude / mobilityParameters.speed;
        float t = timer / time;
        while (t < 1f) {
            // ForceEndMobility clears the flag, and the coroutine then stops without running the
            // end effects.
            if (!_IsShadowWalking) {
                yield break;
            }
            if (timer > time - mobilityParameters.specialPowerUnlockTime) {
                SpecialPowerBlocked = false;
            }
            tr.position = Vector3.Lerp(startPosition, maxPosition, t);
            yield return null;
            if (_DynamicShadowWalkEndPosition != maxPosition) {
                maxPosition = _DynamicShadowWalkEndPosition;
                time = (maxPosition - startPosition).magnitude / mobilityParameters.speed;
            }
            timer += Time.deltaTime * GetReverseTimeRatio();
            t = timer / time;
        }
        tr.position = maxPosition;
        // Exits with velocity along the facing so ice inertia continues smoothly.
        _Velocity = tr.forward * GetSpeed() * 0.85f;
        EndMobilityPower();
        SpecialPowerBlocked = false;
    }

    /// <summary>
    /// Simple line walking, until the target is darch
    /// </summary>
    /// <returns></returns>
    public virtual IEnumerator ShadowWalkCo(Vector3 startPosition, Vector3 endPosition) {
        // A zero-length walk skips the whole body. The rate doubles as the scale factor: distance
        // 6 at speed 12 gives 0.5 s and rate 2, and an unlock time of 0.1 reopens powers once s
        // passes 0.8.
        if (startPosition != endPosition) {
            scr_GOList.Instance.GetCameraScript().StartShadowWalk();
            float time = (endPosition - startPosition).magnitude / mobilityParameters.speed;
            float rate = 1f / time;
            float s = Time.deltaTime * rate;
            float unlockSpecialPowerTime = (time - mobilityParameters.specialPowerUnlockTime) * rate;
            while (s < 1f) {
                if (!_IsShadowWalking) {
                    yield break;
                }
                if (s > unlockSpecialPowerTime) {
                    SpecialPowerBlocked = false;
                }

                tr.position = Vector3.Lerp(startPosition, endPosition, s);  // FRAME RATE move
                yield return null;
                // Progress is scaled by the reverse ratio only during time slow, keeping the
                // walk's real duration constant.
                s += Time.deltaTime * rate * (mobility.onTimeSlow ? _ReverseTimeRatio : 1f); // FRAME RATE move
            }
            // One extra frame at the last lerp position before snapping to the end.
            yield return null;
            tr.position = endPosition; // end point move
            _Velocity = tr.forward * GetSpeed() * 0.85f;
            EndMobilityPower();
            SpecialPowerBlocked = false;
        }
    }

    protected virtual void OnMobilityEnd() {
    }

    /// <summary>
    /// Finish shadowWalk if the avatar has been interrupted
    /// </summary>
    protected void ForceEndMobility() {
        // Interrupt path: it drops invincibility and shader at once, with no grace period and no
        // end-of-walk effects.
        SetShadowWalk(false);
        IgnoreCollision(false);
        OnMobilityEnd();
        ChangeAnimationState(avatarAnimationStateEnum.Idle);

        RemoveInvincibility(invincibility.ShadowWalk);
        RemoveTempMaterial(mobilityParameters.shader);

        ActivateShadowTrail(false);
        SpecialPowerBlocked = false;
    }

    /// <summary>
    /// Finish shadowWalk
    /// </summary>
    protected void EndMobilityPower() {
        // Normal finish: it triggers time slow and missiles, levels the facing, and keeps
        // invincibility and the shader for extraInvincibility plus any jump-buff extra.
        ChangeAnimationState(avatarAnimationStateEnum.Idle);
        scr_GOList.Instance.GetCameraScript().EndShadowWalk();
        if (mobility.timeSlow.IsActive) {
            TimeSlow();
        }
        if (mobility.missile.IsActive) {
            StartMissile();
        }
        SetShadowWalk(false);
        OnMobilityEnd();
        var endForward = tr.forward;
        endForward.y = 0;
        tr.LookAt(tr.position + endForward);

        IgnoreCollision(false);
        StartCoroutine(RemoveInvincibilityIn(invincibility.ShadowWalk, mobilityParameters.extraInvincibility + mobility.jumpBuff.GetExtraDuration()));
        StartCoroutine(RemoveTempMaterialIn(mobilityParameters.shader, mobilityParameters.extraInvincibility + mobility.jumpBuff.GetExtraDuration()));
        ActivateShadowTrail(false);
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.shadowwalks.apparition);
        LoF_AudioUtilities.StopSFX(LoF_AudioManager.Instance.powers.shadowwalks.dmgThrough);
        LoF_AudioUtilities.StopSFX(LoF_AudioManager.Instance.powers.shadowwalks.woosh);
    }

    public virtual void ActivateShadowTrail(bool active) {
    }

    public float LastWordDamageModifier {
        get {
            // Adds the boost only when the last mobility charge was spent with the permanent buff.
            return LastWordActive ? mobilityParameters.lastWordDamageBoost : 0;
        }
    }

    public bool LastWordActive {
        get { return isLastMobilityCharge && permBuffLastCharge; }
    }

    public bool isLastMobilityCharge { get; set; }
    public bool isLastRelicCharge { get; set; }
    public bool permBuffLastCharge { get; set; }

    /// <summary>
    /// Set the if the avatar can make his shadow walking attack
    /// </summary>
    /// <param name="activate"></param>
    public void SetShadowWalk(bool activate) {
        // The walk and jump coroutines poll this flag every frame and stop when it is cleared.
        _IsShadowWalking = activate;
    }

    /// <summary>
    /// Return true if the avatar is currently able to attack
    /// </summary>
    /// <returns></returns>
    public bool ReturnShadowWalkStatus() {
        return _IsShadowWalking;
    }

    /// <summary>
    /// Manage avatar damages boost
    /// </summary>
    /// <param name="normalDamage"></param>
    /// <returns></returns>
    public float GetModifiedMobilityDamage(float normalDamage) {
        // Sums the flat boosts then scales: base 10 with last word 0.5 and berserk 0.2 deals 17,
        // and hardcore multiplies further.
        float modifier = 1f + LastWordDamageModifier + attack.crit.GetMobilityBonusDamage(this) + attack.berzerk.GetMobilityDamageBoost();
        if (scr_GameManager.Instance.currentDifficulty == Difficulty.HardcoreMode) {
            modifier *= mobility.damageMultipleHard;
        }
        return normalDamage * modifier;
    }

    /// <summary>
    /// Return the flag saying if the avatar is on Ground or not
    /// </summary>
    /// <returns></returns>
    public bool GetGrounded() {
        return grounded;
    }

    /// <summary>
    /// Set up an avatar on the ground
    /// </summary>
    /// <param name="grounded"></param>
    public void SetGrounded(bool grounded) {
        // grounded is static, so this changes the flag for every avatar instance.
        scr_Avatar.grounded = grounded;
    }

    protected virtual void StartJump() {
        StartCoroutine(StartJumpCo());
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.shadowwalks.jumpStartJump);
    }

    /// <summary>
    /// Takeoff hides the avatar. A dynamic controller jump follows the movable end point; otherwise
    /// the camera glides to the target for the fall time plus 0.06 s while loot along the path is
    /// pulled in. The avatar is then dropped from jumpHeight above the target.
    /// </summary>
    IEnumerator StartJumpCo() {
        bool dynamic = scr_UserInput.Instance.usingController && scr_UserInput.Instance.dynamicDragonJump;
        JumpStart();
        ActivateShadowTrail(false);
        _DynamicShadowWalkEndPosition = _InputManager.TargetList[0];
        Vector3 lookAtTarget = _DynamicShadowWalkEndPosition;
        lookAtTarget.y = tr.position.y;
        tr.LookAt(lookAtTarget);
        // Fall duration in seconds, the same value Jump uses.
        float jumpSpeed = Mathf.Abs(mobility.jump.jumpHeight / mobility.jump.downSpeed);
        if (dynamic) {
            yield return StartCoroutine(DynamicJump());
        }
        else {
            scr_GOList.Instance.GetCameraScript().FollowAvatar = false;
            StartCoroutine(CameraJumpCo(jumpSpeed + 0.06f, _DynamicShadowWalkEndPosition));
            yield return new WaitForSeconds(0.06f);
            LootAllInRay(tr.position, _DynamicShadowWalkEndPosition);
        }
        ChangeAnimationState(avatarAnimationStateEnum.Landing);
        SpecialPowerBlocked = false;
        // An avatar already hidden before the jump is not revealed on landing.
        if (!mobility.jump.wasAlreadyInvisible) {
            ShowMaterial(true);
        }
        AddTempMaterial(mobilityParameters.shader);
        ActivateShadowTrail(true);
        StartCoroutine(Jump(_DynamicShadowWalkEndPosition + new Vector3(0, mobility.jump.jumpHeight, 0), _DynamicShadowWalkEndPosition));
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.shadowwalks.jumpLanding);
    }

    /// <summary>
    /// Starts vacuuming every trigger loot along the jump path within jumpLootRadius that reports
    /// it can be looted.
    /// </summary>
    private void LootAllInRay(Vector3 from, Vector3 to) {
        Vector3 dir = to - from;
        foreach (RaycastHit hit in Physics.SphereCastAll(from, mobility.jump.jumpLootRadius, dir, dir.magnitude)) {
            if (!hit.collider.isTrigger) {
                continue;
            }
            var loot = hit.collider.gameObject.GetComponent<scr_Loot>();
            if (loot != null) {
                var canBeLooted = loot.CanBeLooted();
                if (canBeLooted) {
                    loot.StartVacuum(mobility.jump.jumpLootExtraSpeedRatio);
                }
            }
        }
    }

    /// <summary>
    /// Marks airborne, swaps in jump visuals, and records whether the avatar was already invisible
    /// before hiding it.
    /// </summary>
    private void JumpStart() {
        SetGrounded(false);
        if (toActivateInJump) {
            toActivateInJump.SetActive(true);
        }
        if (hideWingsInJump) {
            EnableWings(false);
        }
        mobility.jump.wasAlreadyInvisible = IsInvisible();
        if (!mobility.jump.wasAlreadyInvisible) {
            ShowMaterial(false);
        }

        GameObject jumpStartFX = Instantiate(mobility.jump.startFX, tr.position, Quaternion.identity) as GameObject;
        Destroy(jumpStartFX, 1f);
    }

    /// <summary>
    /// Same movable-end lerp as DynamicShadowWalkCo, but it keeps the meshes hidden each frame and
    /// returns the pooled trail effect on arrival.
    /// </summary>
    public virtual IEnumerator DynamicJump() {
        Vector3 startPosition = tr.position;
        Vector3 maxPosition = _DynamicShadowWalkEndPosition;
        scr_GOList.Instance.GetCameraScript().StartShadowWalk();
        GameObject dynamicFx = scr_Pooler.instance.InstantiateFXFromPool(mobility.jump.dynamicFX, tr, true, 2f, false);
        float timer = Time.deltaTime;
        float time = (maxPosition - startPosition).magnitude / mobilityParameters.speed;
        float t = timer / time;
        while (t < 1f) {
            if (!_IsShadowWalking) {
                yield break;
            }
            if (!IsInvisible()) {
                mobility.jump.wasAlreadyInvisible = false;
                ShowMaterial(false);
            }
            tr.position = Vector3.Lerp(startPosition, maxPosition, t);
            yield return null;
            if (_DynamicShadowWalkEndPosition != maxPosition) {
                maxPosition = _DynamicShadowWalkEndPosition;
                time = (maxPosition - startPosition).magnitude / mobilityParameters.speed;
            }
            timer += Time.deltaTime * GetReverseTimeRatio();
            t = timer / time;
        }
        tr.position = maxPosition;
        scr_Pooler.instance.ReturnFXToPool(dynamicFx, 0f);
    }

    /// <summary>
    /// Drives the camera target on unscaled time along the FakeSqrt curve. A debug time ratio below
    /// 0.99 shifts startTime back, so a ratio of 0.5 halves the progress rate.
    /// </summary>
    protected IEnumerator CameraJumpCo(float length, Vector3 target) {
        float startTime = Time.unscaledTime;
        float t = 0;
        Vector3 startPos = tr.position;
        scr_CameraScript cam = scr_GOList.Instance.GetCameraScript();
        while (t < 1f) {
            if (!_IsShadowWalking) {
                break;
            }
            cam.TargetPos = Vector3.Lerp(startPos, target, MyExtensions.Get(CurveType.FakeSqrt, t));
            yield return null;
            if (scr_DevManager.Instance.debugTimeRatio < 0.99f) {
                startTime -= Time.unscaledDeltaTime * (1 - scr_DevManager.Instance.debugTimeRatio);
            }
            t = (Time.unscaledTime - startTime) / length;
        }
        cam.TargetPos = target;
    }

    /// <summary>
    /// Descends from above the target over the fall time, scaled by the reverse ratio under time
    /// slow. Camera follow and wings are restored, and impact applies only if the walk was not
    /// interrupted.
    /// </summary>
    private IEnumerator Jump(Vector3 startPosition, Vector3 target) {
        scr_GOList.Instance.GetCameraScript().StartShadowWalk();

        float time = Mathf.Abs(mobility.jump.jumpHeight / mobility.jump.downSpeed);
        float rate = 1f / time;
        float s = Time.deltaTime * rate;
        while (s < 1f) {
            tr.position = Vector3.Lerp(startPosition, target, s); // FRAME RATE
            yield return null;
            s += Time.deltaTime * rate * (mobility.onTimeSlow ? _ReverseTimeRatio : 1f); // FRAME RATE
        }
        tr.position = target;
        scr_GOList.Instance.GetCameraScript().FollowAvatar = true;

        if (toActivateInJump) {
            toActivateInJump.SetActive(false);
        }
        EnableWings(true);
        if (_IsShadowWalking) {
            JumpImpact();
        }
    }

    /// <summary>
    /// Grounds the avatar and builds impact damage from the base and active jump upgrades, passed
    /// through the mobility modifiers. It damages every enemy within impactRadius and counts kills,
    /// then stops velocity and ends the mobility.
    /// </summary>
    private void JumpImpact() {
        SetGrounded(true);
        Vector3 position = tr.position;
        position.y += 0.1f;
        GameObject impact = Instantiate(mobility.jump.landFX, position, tr.rotation) as GameObject;
        Destroy(impact, 7.5f);
        scr_GOList.Instance.GetCameraScript().ShakeCam(true);
        float jumpImpactDamage = mobility.jump.impactDamage;
        if (mobility.jumpPushBack.IsActive) {
            jumpImpactDamage += mobility.jumpPushBack.extraDamage;
        }
        if (mobility.jumpBladeRing.IsActive) {
            jumpImpactDamage += mobility.jumpBladeRing.extraDamage;
            GameObject impactBlades = Instantiate(mobility.jumpBladeRing.bladeRingPrefab, tr.position, Quaternion.Euler(0f, Random.Range(0f, 360f), 0f)) as GameObject;
            impactBlades.transform.parent = tr.parent;
            Destroy(impactBlades, 2f);
            LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.shadowwalks.jumpBlades);
        }
        if (mobility.jumpBuff.IsActive) {
            jumpImpactDamage += mobility.jumpBuff.extraDamage;
            mobility.jumpBuff.BuffActive = true;
        }
        jumpImpactDamage = GetModifiedMobilityDamage(jumpImpactDamage);
        HitData hitData = new HitData(false, jumpImpactDamage, mobility.jump.usePushBack, mobility.jump.useSpecialDeath, mobility.jump.useExplosiveDeath, tr.position, mobility.jump.pushback,
            null, true);
        if (mobility.jumpPushBack.IsActive) {
            hitData.usingPushBack = true;
            hitData.pushback = mobility.jumpPushBack.newPushback;
            hitData.damage += mobility.jumpPushBack.extraDamage;
            LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.shadowwalks.jumpPushBack);
            GameObject impactPushBack = Instantiate(mobility.jumpPushBack.pushBackFX, position, tr.rotation) as GameObject;
            Destroy(impactPushBack, 3f);
        }
        List<scr_NmeMain> nmes = scr_GOList.Instance.GetNmesWithinRadius(tr.position, mobility.jump.impactRadius);
        foreach (scr_NmeMain target in nmes) {
            if (!target) {
                continue;
            }
            target.ReceiveDamage(hitData);
            if (target.healthParameters.realHealth <= 0) {
                scr_StatsManager.Instance.AddStat("CreatureKilledWithPower_Jump");
            }
        }
        _Velocity = Vector3.zero;
        EndMobilityPower();
    }

    /// <summary>
    /// The vortex, when active, spawns before the burst, and the burst receives the frozen and
    /// vortex extras.
    /// </summary>
    public void CreateBurst() {
        if (mobility.burstVortex.IsActive) {
            GameObject vortex = Instantiate(mobility.burstVortex.vortexPrefab, tr.position, tr.rotation) as GameObject;
            vortex.GetComponent<scr_Vortex>().DataLoad(mobility.burstVortex);
            LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.shadowwalks.burstVortex);
        }
        GameObject burst = Instantiate(mobility.burst.burstPrefab, tr.position, tr.rotation) as GameObject;
        scr_Burst script = burst.GetComponent<scr_Burst>();
        script.DataLoad(mobility.burst);
        if (mobility.burstFrozen.IsActive) {
            script.ExtraLoad(mobility.burstFrozen);
        }
        if (mobility.burstVortex.IsActive) {
            script.ExtraLoad(mobility.burstVortex);
        }
    }

    /// <summary>
    /// BigMo also shows the bait material for the bait duration.
    /// </summary>
    public void InitiateBait() {
        Bait_CreateBait();
        if (currentCharacter == CharacterEnum.BigMo) {
            AddTempMaterial(mobility.bait.GetMaterial(currentCharacter), mobility.bait.duration);
        }
    }

    /// <summary>
    /// Only one bait exists: the old one is told to AutoDestruct, and enemies reroll their bait
    /// reaction before the new clone spawns.
    /// </summary>
    private void Bait_CreateBait() {
        if (mobility.bait.BaitInstance) {
            mobility.bait.BaitInstance.SendMessage("AutoDestruct");
        }
        scr_GOList.Instance.nmes.ForEach(nme => nme.RerollAffectedByBait());
        mobility.bait.BaitInstance = Instantiate(mobility.bait.GetBaitPrefab(currentCharacter), tr.position, tr.rotation) as GameObject;
        mobility.bait.BaitInstance.name = "bait";
        scr_BaitClone script = mobility.bait.BaitInstance.GetComponent<scr_BaitClone>();
        script.DataLoad(mobility.bait);
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.shadowwalks.bait);
        if (mobility.baitExplosive.IsActive) {
            script.ExtraLoad(mobility.baitExplosive);
        }
        if (mobility.baitPinata.IsActive) {
            script.ExtraLoad(mobility.baitPinata);
        }
        if (mobility.baitReflective.IsActive) {
            script.ExtraLoad(mobility.baitReflective);
        }
    }

    private void Bait_ResetMat() {
        if (currentCharacter == CharacterEnum.BigMo) {
            RemoveTempMaterial(mobility.bait.GetMaterial(currentCharacter));
        }
    }

    /// <summary>
    /// Spawns the ghost clone and loads each active damage-through upgrade into it.
    /// </summary>
    public void InitiateDmgThrough() {
        GameObject avatarGhost = Instantiate(mobility.dmgThrough.avatarGhostPrefab, tr.position, tr.rotation) as GameObject;
        mobility.dmgThrough.avatarGhost = avatarGhost.GetComponent<scr_PlayerClone>();
        mobility.dmgThrough.avatarGhost.DataLoad(mobility.dmgThrough);
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.shadowwalks.dmgThrough);
        if (mobility.dmgThroughHunterMark.IsActive) {
            mobility.dmgThrough.avatarGhost.ExtraLoad(mobility.dmgThroughHunterMark);
        }
        if (mobility.dmgThroughSlow.IsActive) {
            mobility.dmgThrough.avatarGhost.ExtraLoad(mobility.dmgThroughSlow);
        }
        if (mobility.dmgThroughLink.IsActive) {
            mobility.dmgThrough.avatarGhost.ExtraLoad(mobility.dmgThroughLink);
        }
        if (mobility.dmgThroughFlame.IsActive) {
            mobility.dmgThrough.avatarGhost.ExtraLoad(mobility.dmgThroughFlame);
        }
    }

    /// <summary>
    /// The ghost follows the avatar's transform toward the walk target.
    /// </summary>
    public void StartDmgThrough() {
        InitiateDmgThrough();
        mobility.dmgThrough.avatarGhost.FollowMe(tr, _InputManager.TargetList[0], mobility.jump.IsActive || currentCharacter == CharacterEnum.BigMo);
    }

    public void InitiateMissile() {
    }

    /// <summary>
    /// Targets enemies in a 150-degree cone around the backward direction, topped up with the
    /// nearest enemies minus duplicates. With fewer targets than requested, only that many missiles
    /// fire; with none at all, the full count fires untargeted.
    /// </summary>
    public void StartMissile() {
        int missileCount = 1;
        if (mobility.missileExtra.IsActive) {
            missileCount += mobility.missileExtra.extraMissile;
        }
        var prefab = mobility.missile.missilePrefab;
        var enemies = scr_ResourceManager.Instance.GetClosestNmesWithinRadiusWithinAngle(tr.position, -tr.forward, mobility.missile.targetingRadius, 150f);
        if (enemies.Count < missileCount) {
            var allNearestNMUnique = scr_ResourceManager.Instance.GetClosestNmesWithinRadius(tr.position, missileCount - enemies.Count, mobility.missile.targetingRadius, false);
            for (var i = 0; i < allNearestNMUnique.Count; i++) {
                if (enemies.Contains(allNearestNMUnique[i])) {
                    allNearestNMUnique.RemoveAt(i);
                    i--;
                }
            }
            enemies.AddRange(allNearestNMUnique);
        }
        List<Transform> targets = new List<Transform>();
        for (var i = 0; i < enemies.Count; i++) {
            targets.Add(enemies[i].generalParameters.toAim.transform);
        }
        int requestedCount = missileCount;
        missileCount = Mathf.Min(missileCount, targets.Count);
        if (missileCount == 0) {
            missileCount = requestedCount;
        }
        // The fan starts at a random offset within ±shootingAngleLimit, shifted back by half the
        // spread: three missiles at 15 degrees start 15 degrees before the offset and step +15.
        float firstAngle = Random.Range(0f, mobility.missile.shootingAngleLimit);
        firstAngle *= Random.Range(0, 2) == 0 ? 1f : -1f;
        firstAngle -= (missileCount - 1f) * 0.5f * mobility.missileExtra.angle;
        Quaternion newRot = Quaternion.Euler(tr.rotation.eulerAngles + new Vector3(0f, firstAngle, 0f));
        Quaternion rotationToAdd = Quaternion.Euler(0f, mobility.missileExtra.angle, 0f);
        for (int i = 0; i < missileCount && i < targets.Count; i++) {
            ShootMissile(prefab, newRot, targets[i]);
            newRot *= rotationToAdd;
        }
        if (targets.Count == 0) {
            for (int i = 0; i < missileCount; i++) {
                ShootMissile(prefab, newRot, null);
                newRot *= rotationToAdd;
            }
        }
    }

    /// <summary>
    /// Spawns one unit above the avatar and loads the active missile upgrades.
    /// </summary>
    private void ShootMissile(GameObject prefab, Quaternion rotation, Transform target) {
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.shadowwalks.homingMissile);
        GameObject missile = Instantiate(prefab, tr.position + Vector3.up, rotation) as GameObject;
        scr_ProjectileMobilityMissile script = missile.GetComponent<scr_ProjectileMobilityMissile>();
        script.DataLoad(mobility.missile, target);
        if (mobility.missileConfusion.IsActive) {
            script.ExtraLoad(mobility.missileConfusion);
        }
        if (mobility.missileExplosive.IsActive) {
            script.ExtraLoad(mobility.missileExplosive);
        }
    }

    /// <summary>
    /// Each trigger bumps slowID, so only the newest reset coroutine ends the effect and
    /// re-triggering extends it. The bubble and sound start only if time slow was off.
    /// </summary>
    private void TimeSlow() {
        mobility.timeSlow.slowID++;
        scr_GOList.Instance.GetCameraScript().ActiveTimeSlowEffect(true);
        if (mobility.timeSlowDoT.IsActive) {
            LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.shadowwalks.timeDotAoe);
            mobility.timeSlowDoT.Start(this, mobility.timeSlow.GetDuration());
        }
        if (mobility.timeSlowAmplifier.IsActive) {
            mobility.timeSlowAmplifier.SpawnAmplifier(tr.position);
        }
        if (!mobility.onTimeSlow) {
            mobility.onTimeSlow = true;
            LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.shadowwalks.timeslow);
            mobility.timeSlow.bubble = Instantiate(mobility.timeSlow.bubblePrefab, tr.position, tr.rotation) as GameObject;
        }
        StartCoroutine(TimeSlowReset(mobility.timeSlow.GetDuration()));
    }

    /// <summary>
    /// Forcing the factor to 1.01 defeats UpdateTime's equality check; a downward step is
    /// multiplied by -1000, so it snaps to 1 immediately.
    /// </summary>
    private void ForceTimeSlowStop() {
        TimeSlowReset();
        _TimeFactorGoal = 1;
        _CurrentTimeFactor = 1.01f;
        UpdateTime();
    }

    /// <summary>
    /// Does nothing when time slow is off, so repeated calls are harmless.
    /// </summary>
    private void TimeSlowReset() {
        if (!mobility.onTimeSlow) {
            return;
        }
        scr_GOList.Instance.GetCameraScript().ActiveTimeSlowEffect(false);

        Destroy(mobility.timeSlow.bubble);
        mobility.timeSlowAmplifier.OnTimeSlowEnd();
        mobility.onTimeSlow = false;
        if (mobility.timeSlowDoT.IsActive) {
            mobility.timeSlowDoT.Reset(this);
        }
        LoF_AudioUtilities.StopSFX(LoF_AudioManager.Instance.powers.shadowwalks.timeslow);
        if (mobility.timeSlowDoT.IsActive) {
            LoF_AudioUtilities.StopSFX(LoF_AudioManager.Instance.powers.shadowwalks.timeDotAoe);
        }
    }

    /// <summary>
    /// Counts down on unscaled time so the slow it causes does not lengthen it.
    /// </summary>
    IEnumerator TimeSlowReset(float delai) {
        int idToStop = mobility.timeSlow.slowID;
        while (delai > 0f) {
            delai -= Time.unscaledDeltaTime;
            yield return null;
        }
        if (idToStop != mobility.timeSlow.slowID) {
            yield break;
        }
        TimeSlowReset();
    }

    protected virtual void ResetBasicAttack() {
        scr_BasicAttackProjectile.InitParameter(this);
    }

    /// <summary>
    /// Stoneskin turns on at exactly the second aggro activation in a room; the count resets per
    /// room.
    /// </summary>
    public void OnAggroActivation() {
        _AggroZoneActivationCount++;
        if (_AggroZoneActivationCount == 2 && passive.stoneSkin.IsActive) {
            StoneskinActivate();
        }
    }

    /// <summary>
    /// Room resets remove stoneskin without granting invulnerability.
    /// </summary>
    public void ResetStoneSkin() {
        if (passive.stoneSkin.active) {
            StoneskinDeactivate(false);
        }
    }

    /// <summary>
    /// When broken by a hit, the stone material stays for the invulnerability time; otherwise it is
    /// removed at once.
    /// </summary>
    public void StoneskinDeactivate(bool setInvulnerable = true) {
        passive.stoneSkin.active = false;
        if (setInvulnerable) {
            AddInvincibility(invincibility.StoneSkinHit, passive.stoneSkin.invulnerabilityTime);
            StartCoroutine(RemoveBaseMaterialIn(passive.stoneSkin.GetMat(currentCharacter), passive.stoneSkin.invulnerabilityTime));
            LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.enchantments.stoneskin);
            scr_Pooler.instance.InstantiateFXFromPool(passive.stoneSkin.fxBrokenPrefab, tr.position, Quaternion.identity, tr.parent, 1f, false);
        }
        else {
            RemoveBaseMaterial(passive.stoneSkin.GetMat(currentCharacter));
        }
        if (passive.stoneSkin.fx) {
            passive.stoneSkin.fx.SetActive(false);
        }
    }

    /// <summary>
    /// Reuses the existing effect object when there is one.
    /// </summary>
    private void StoneskinActivate() {
        passive.stoneSkin.active = true;
        AddBaseMaterial(passive.stoneSkin.GetMat(currentCharacter));
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.enchantments.stoneskin);
        if (!passive.stoneSkin.fx) {
            passive.stoneSkin.fx = Instantiate(passive.stoneSkin.fxPrefab, tr.position, Quaternion.Euler(0f, 45f, 0f)) as GameObject;
        }
        else {
            passive.stoneSkin.fx.SetActive(true);
        }
    }

    /// <summary>
    /// Allow you load your current stats to start back from where you were. If you died, nothing need to happen since you go back to Map at the begining
    /// </summary>
    private void TryLoadState() {
        // Applies a save state only when the save manager is loading one.
        if (scr_SaveManager.instance.saveStateLoading) {
            LoadState(scr_SaveManager.instance.saveStateLoading);
        }
    }

    /// <summary>
    /// Bonuses are restored first so charges and MaxHealth include them before health is set. A
    /// positive LifeSavedInLastCombat value overrides the saved health; int.MinValue marks that
    /// none was stored.
    /// </summary>
    public virtual void LoadState(scr_SaveState load) {
        bonusRelicCharge = load.extraGlyphCharge;
        bonusMobilityCharge = load.extraShadowWalkCharge;
        _SecretMaxHealthBonus = load.extraMaxHealth;
        ResetCharges();
        ResetMaxHealth();
        health = load.health;
        keys = load.key;
        powers = load.power;
        mana = load.mana;
        glyphKey = load.glyphKey;
        int lastDamageTaken = scr_SaveManager.instance.GetInt("LifeSavedInLastCombat", int.MinValue, false);
        if (lastDamageTaken > 0) {
            health = lastDamageTaken;
        }
    }

    /// <summary>
    /// Mirrors LoadState field for field.
    /// </summary>
    public virtual void SaveState(scr_SaveState save) {
        save.health = health;
        save.key = keys;
        save.power = powers;
        save.mana = mana;
        save.glyphKey = glyphKey;
        save.currentCharacter = currentCharacter;
        save.extraGlyphCharge = bonusRelicCharge;
        save.extraShadowWalkCharge = bonusMobilityCharge;
        save.extraMaxHealth = _SecretMaxHealthBonus;
    }

    /// <summary>
    /// No renderers counts as invisible; otherwise only the first mesh's active state is checked.
    /// </summary>
    public bool IsInvisible() {
        if (_Renderers.Count == 0) {
            return true;
        }
        return !meshes[0].activeSelf;
    }

    public bool IsInvisibleForBait() {
        return scr_GOList.Instance.GetBait() != null;
    }

    public void Disappear() {
        ShowMaterial(false);
    }

    public void Appear() {
        ShowMaterial(true);
    }

    /// <summary>
    /// Temporarily stops the drone, damage-aura and tesla visuals.
    /// </summary>
    public void StopPeskyPowerForNow() {
        attack.drone.SetNeededDrone(this, 0);
        attack.damageAura.TemporarilyStopFx();
        attack.tesla.HideDrones();
    }

    /// <summary>
    /// Per-room reset of counters and room modifiers; onAvatarDamaged subscribers are replaced,
    /// while the other events keep theirs.
    /// </summary>
    void ResetOther() {
        _AggroZoneActivationCount = 0;
        canRefineMobility = true;
        _IsStunned = false;
        _OnIcyFloor = false;
        HeavenOrHell = false;
        HellOrHell = false;
        onAvatarDamaged = delegate () { };
    }

    /// <summary>
    /// Tears down any targeting phase: it ends bullet time and prompts, resumes input, clears
    /// blocks and startup flags, grounds the avatar and restores jump visuals.
    /// </summary>
    public void CancelTouchTarget() {
        SetBulletTime(false);
        scr_PanelLevel panelLevel = scr_PanelManager.Instance.GetPanelLevel();
        scr_GOList.Instance.GetCameraScript().cursor.SetCursor(scr_Cursor.CursorType.Normal);
        if (panelLevel != null) {
            panelLevel.gameObject.GetComponent<scr_PromptTarget>().EndPrompt();
        }
        LoF_AudioUtilities.StopSFX(LoF_AudioManager.Instance.uiSFX.bulletTimeGlyphs);
        LoF_AudioUtilities.StopSFX(LoF_AudioManager.Instance.uiSFX.bulletTimeShadowWalk);
        _InputManager.ResumeControllers();
        _InputManager.ClearWall();
        _RelicPausedOffensive = false;
        _RelicPausedMobility = false;
        SpecialPowerBlocked = false;
        SetGrounded(true);
        if (toActivateInJump) {
            toActivateInJump.SetActive(false);
        }
        EnableWings(true);
        SetOnRelicPowerAction(false);
        SetOnMobilityPowerAction(false);
        if (relics.currentRelic as scr_RelicMultipleShot != null) {
            relics.relicMultipleShot.Reset();
        }
        if (panelLevel != null) {
            panelLevel.ShowCancelButton(false, chargesType.AttackCharge);
        }
    }

    public virtual void OnLastHit() {
    }

    /// <summary>
    /// Returns early unless an ability was stolen; otherwise it restores both and tells the HUD.
    /// </summary>
    internal void RegainPowers() {
        if (!relics.relicAbilityStolen && !mobility.mobilityAbilityStolen) {
            return;
        }
        relics.relicAbilityStolen = false;
        mobility.mobilityAbilityStolen = false;
        scr_PanelLevel panel = scr_PanelManager.Instance.GetPanelLevel();
        if (panel) {
            panel.hudGlyphScript.PowerReturn();
            panel.hudMobilityScript.PowerReturn();
        }
    }

    // CALLED BY ANIMATION
    public void EnableWings(bool enable) {
        // Wings show only while levitation is active, so a true request without it still hides
        // them.
        enable = enable && passive.levitation.IsActive;
        if (levitationWings) {
            levitationWings.SetActive(enable);
        }
        if (levitationWings2) {
            levitationWings2.SetActive(enable);
        }
    }

    /// <summary>
    /// Stores health under LifeSavedInLastCombat when quitting in combat and int.MinValue
    /// otherwise; LoadState reads it back.
    /// </summary>
    void OnApplicationQuit() {
        if (IsInCombat()) {
            scr_SaveManager.instance.SetInt("LifeSavedInLastCombat", health, false);
        }
        else {
            scr_SaveManager.instance.SetInt("LifeSavedInLastCombat", int.MinValue, false);
        }
        scr_SaveManager.instance.Save();
    }
}
