/*
 * Drives one enemy creature in a Unity scene. Awake caches its parts. Start builds health bars and
 * registers the creature in the shared creature list. Each frame it picks and runs a state from a
 * priority-ordered behavior list, updates buffs and blends its velocity. Damage enters through
 * ReceiveDamage, which passes immunity, second-bar and shield checks before lowering health; at
 * zero, NMEDeath records stats, spawns a ragdoll or plays a death animation, and drops loot.
 * Static counters shared by all instances throttle updates to a minimum time step and spread state
 * re-evaluation over three frame slots.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

// Unity adds a capsule collider and the two listed components whenever this script is added;
// CacheColliders reads the root capsules and the pathfinding code expects a Seeker to be present.
[RequireComponent(typeof(CapsuleCollider))]
[RequireComponent(typeof(wrp_Nme))]
#region Could be changes if needed
[RequireComponent(typeof(Seeker))]
#endregion

public class scr_NmeMain : scr_Damageable
{
    /// <summary>
    /// Minimum seconds between processed updates at time scale 1; _CanUpdate multiplies it by
    /// Time.timeScale, so at a time scale of 0.5 the threshold becomes 0.0075 s.
    /// </summary>
    private const float TimePerFrame = 0.015f;

    #region public Fiedls
    /// <summary>
    /// The default no-op delegates let NMEDeath invoke onDie and CreateExplosionForce invoke
    /// onDiePushback without a null check; the bool passed to onDie is the last-hit flag worked out
    /// in NMEDeath.
    /// </summary>
    public Action<scr_NmeMain, bool> onDie = (self, b) => { };
    public Action<LoF.HitData, float> onDiePushback = (a, f) => { };
    /// <summary>
    /// These parameter blocks hold live state as well as configuration: methods here write
    /// realHealth, ShieldActive, RealStartingIdleDelay, StartingIdleTimer and Speed into them at
    /// runtime.
    /// </summary>
    [SerializeField]
    public scr_Nme_GeneralParameter generalParameters;
    [SerializeField]
    public scr_Nme_HealthParameters healthParameters;
    [SerializeField]
    public scr_Nme_DeathParameters deathParameters;
    [SerializeField]
    public scr_Nme_ShieldParameters shieldParams;
    [SerializeField]
    public scr_Nme_BuffParameters buffParameters;
    [SerializeField]
    public scr_Nme_AudioParameters audioParams;
    [SerializeField]
    public State_MovingParamaters movingParameters;
    /// <summary>
    /// Awake sets its graph mask through SetConstraintForGround or SetConstraintForFly from the
    /// movement type, and ChangeConfusionRotation passes it to GetNearest when probing the path
    /// ahead.
    /// </summary>
    [SerializeField]
    public Pathfinding.NNConstraint myNNConstraint = new Pathfinding.NNConstraint();

    /// <summary>
    /// Copied into Spawned during Start.
    /// </summary>
    public bool startSpawned = true;

    /// <summary>
    /// Switches several paths: velocity goes to movingParameters.momitoMoverRigid instead of rigid,
    /// confusion does nothing, touch damage is skipped, Update runs MomitoBugCatcher each frame,
    /// and the death force is spread over every child rigidbody.
    /// </summary>
    public bool iAmMomito = false;
    public Material momitoDeadMaterial;

    public bool showDebug;
    public string eliteID;
    public List<string> miniBossReplacementID = new List<string>();
    #endregion

    /// <summary>
    /// Current confused spin in degrees per second. ChangeConfusionRotation changes it and
    /// UpdateBehavior applies it while Confused. It is bounded by confusedRotationRate, or by twice
    /// that when the path ahead was found blocked.
    /// </summary>
    private float _CurrentConfusedRotation;

    public float confusedRotationRate = 60f;

    /// <summary>
    /// Renderers listed here are left out of MyMeshRenderer, so hit flashes and material swaps
    /// never touch them.
    /// </summary>
    public List<Renderer> meshRendererToIgnore = new List<Renderer>();

    [NonSerialized]
    public List<GameObject> MyCurrentOwnedAsset = new List<GameObject>();

    [NonSerialized]
    public bool marked = false;


    /// <summary>
    /// The layer is captured in Awake so that RevertFromRagdoll can undo the Ragdoll layer set by
    /// TurnToRagdoll.
    /// </summary>
    private int _NormalLayer;

    #region Properties
    /// <summary>
    /// Set only at the end of a completed Awake; OnEnable uses it to retry Awake when an earlier
    /// call returned early.
    /// </summary>
    public bool Awaked { get; private set; }
    public GameObject GolemTarget { get; set; }
    public Animator myAnimator { get; private set; }
    public List<Renderer> MyMeshRenderer { get; private set; }
    public float MaxHealth { get; set; }
    public float SecondMaxHealth { get; private set; }
    /// <summary>
    /// NMEDeath sets Dead and the end of Start clears it. Update, FixedUpdate, LateUpdate,
    /// ReceiveDamage and AddBuff each check it first, so a dead creature stops reacting.
    /// </summary>
    public bool Dead { get; set; }
    /// <summary>
    /// While PushbackStunned is set, UpdateBehavior skips the state machine, Update keeps the
    /// pushback direction, and FixedUpdate advances PushbackStunTimer until it reaches
    /// PushbackStunDelay.
    /// </summary>
    public bool PushbackStunned { get; private set; }
    public float PushbackForce { get; private set; }
    public float PushbackStunTimer { get; set; }
    public float PushbackStunDelay { get; set; }
    public bool Stunned { get; private set; }
    public bool Confused { get; private set; }
    public bool Spawned { get; private set; }
    public bool SuspendDamage { get; set; }
    public bool Interrupted { get; private set; }
    public bool OnShadowWalk { get; private set; }

    public float MeleeAttackDistance { get; set; }
    public List<string> animationNameList { get; set; }
    public List<string> animOnHoldWhenStun { get; set; }

    public scr_AggroCylinder myAggroZone { get; set; }

    public CapsuleCollider[] allColliders { get; private set; }
    public CapsuleCollider[] myCapsuleColliders { get; private set; }

    public CapsuleCollider myTriggerCollider { get; private set; }
    public float myTriggerRadius { get; private set; }
    public float myColliderRadius { get; private set; }

    public float GroundY { get; private set; }

    public bool IsRessurected { get; set; }

    /// <summary>
    /// Product of every ratio passed to AffectSpeed, where 1 means full speed. It scales confused
    /// rotation and idle-delay counting, and ResetSlowdown divides it out of the speed to recover
    /// the base value.
    /// </summary>
    public float SlowdownRatio { get; set; }

    public bool DestroyOwnedAssetOnDeath { get; set; }

    /// <summary>
    /// Each hit this creature receives is also forwarded once to this creature. The linkedDamage
    /// flag stops a forwarded hit from being forwarded again, even when two creatures link to each
    /// other.
    /// </summary>
    public scr_NmeMain DmgLinkedTarget { get; set; }

    public Rigidbody rigid { get; set; }

    /// <summary>
    /// A non-empty weakness list makes the creature immune to every hit whose source is not in that
    /// list. ReceiveDamage checks this together with IsImmuneNoWeakness, which blocks all sources.
    /// </summary>
    public bool IsImmune { get { return immunityWeaknesses.Count != 0; } }
    public bool IsImmuneNoWeakness { get; set; }

    public List<string> immunityWeaknesses = new List<string>();

    public CustomValues customValues = new CustomValues();



    /// <summary>
    /// _BehaviorList is serialized but hidden, and behaviorList wraps it. The list order is the
    /// priority order that UpdateCurrentBehavior scans, and its last entry is the fallback when no
    /// state can run.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    List<scr_BehaviorState> _BehaviorList;
    [SerializeField]
    public List<scr_BehaviorState> behaviorList
    {
        get
        {
            return _BehaviorList;
        }
        set
        {
            _BehaviorList = value;
        }
    }

    /// <summary>
    /// The active state, or null between states. Animation-event methods such as DealDamageTo and
    /// LockLookAt forward to it, and Play_NmeSound honours its dontPlaySFX flag.
    /// </summary>
    public scr_BehaviorState currentBehavior { get; set; }

    /// <summary>
    /// While true, UpdateBehavior returns before touching the state machine. FreezeStateMachine
    /// sets it, and it clears itself only when a positive delay was given.
    /// </summary>
    private bool _StateMachineFrozen;

    public Transform tr { get; private set; }

    /// <summary>
    /// Start sets this once and OnDestroy clears it. It keeps either method from running twice, and
    /// ReceiveDamage defers hits through ReceiveDamageLater while it is false.
    /// </summary>
    public bool initialized { get; set; }
    
    /// <summary>
    /// OnTriggerEnter calls this for every trigger contact while the creature is alive, before
    /// touch damage filters by tag, so subscribers also see colliders that are not tagged Player.
    /// </summary>
    public Action<scr_NmeMain, Collider> TriggerEnter = (scr_NmeMain a, Collider b) =>
    {
        return;
    };

    /// <summary>
    /// Added to MeleeDamageDealed in both DealDamage and DamageByCollision.
    /// </summary>
    public int BonusDamage { get; set; }
    #endregion



    #region Destruct

    /// <summary>
    /// Dead point reserved through GetClosestRagdoll. It goes back to deadList when it can no
    /// longer be grabbed or when this creature dies.
    /// </summary>
    public LoF.deadPoint securedDead = null;

    #endregion

    #region optimization

    /// <summary>
    /// DisableColliderForGraph fills this with only the colliders that were enabled, so
    /// ReenableColliderForGraph restores exactly that set.
    /// </summary>
    private List<CapsuleCollider> collidersToReenable = new List<CapsuleCollider>();

    /// <summary>
    /// Slot 0, 1 or 2 assigned by SetOpti. With optimized update on, the state machine is re-picked
    /// only on frames where _FrameCounter modulo 3 equals this slot.
    /// </summary>
    public int frameToUpdate;

    /// <summary>
    /// Shared by all creatures. It advances at most once per frame, from the first creature whose
    /// Update sees _FrameCounterUpdated false while _CanUpdate holds.
    /// </summary>
    private static int _FrameCounter = 0;

    /// <summary>
    /// The LateUpdate of any living creature resets this, so the first Update of the next frame can
    /// advance the counter again.
    /// </summary>
    private static bool _FrameCounterUpdated = false;

    /// <summary>
    /// Maps each creature placed in the slot scheme to its slot. Its Count, the number of placed
    /// creatures, drives the fair share in SetOpti and BalanceOpti.
    /// </summary>
    private static Dictionary<scr_NmeMain, int> _optiDict = new Dictionary<scr_NmeMain, int>();

    /// <summary>
    /// Number of creatures in each of the three slots. Its Count of 3 is the modulus
    /// UpdateCurrentBehavior uses against _FrameCounter.
    /// </summary>
    private static List<int> _optiCountBeFrame = new List<int>(3) { 0, 0, 0 };

    /// <summary>
    /// Death times inside the last second, oldest first; SendDeathStats trims the old ones and
    /// appends the new one to compute CreatureKilledAtOnce.
    /// </summary>
    private static Queue<float> s_timeOfLastCreatureKilled = new Queue<float>();

    public static float _LastTime = 0;

    /// <summary>
    /// Seconds since _LastTime. Confused rotation, the starting idle delay, confusion spin changes
    /// and range timing use it in place of Time.deltaTime.
    /// </summary>
    public static float SelfDeltaTime
    {
        get
        {
            return Time.time - _LastTime;
        }
    }

    /// <summary>
    /// True once more than TimePerFrame, scaled by the time scale, has passed since _LastTime; at
    /// time scale 1 that is 0.015 s. While it is false, Update returns right after the
    /// frame-counter step for every creature.
    /// </summary>
    public static bool _CanUpdate
    {
        get
        {
            return SelfDeltaTime > TimePerFrame * Time.timeScale;
        }
    }
    #endregion

    #region some properties

    /// <summary>
    /// Desired velocity for the frame. Update zeroes it unless a pushback is active, states or
    /// confusion set it, and FixedUpdate hands it to ApplyNewVelocity.
    /// </summary>
    public UnityEngine.Vector3 direction;

    #endregion

    #region Getter/Setter
    public void SetSpawned(bool spawned)
    {
        Spawned = spawned;
    }

    public bool GetSpawned()
    {
        return Spawned;
    }

    /// <summary>
    /// Entering stun ends the running state with resetCool true, so after the stun the state
    /// machine picks a state from scratch; leaving stun ends nothing.
    /// </summary>
    public void SetStun(bool stunned)
    {
        Stunned = stunned;
        if (stunned)
        {
            EndLastBehavior(true);
        }
        if (iAmMomito)
        {
            MomitoStun(stunned);
        }
    }

    public bool GetStun()
    {
        return Stunned;
    }

    public void SetConfuse(bool confuse)
    {
        Confused = confuse;
    }

    public bool GetConfuse()
    {
        return Confused;
    }

    public void SetShadowWalk(bool enable)
    {
        OnShadowWalk = enable;
    }

    public float GetMaxHealth()
    {
        return MaxHealth;
    }

    public void SetMaxHealth(float newMaxHealth)
    {
        MaxHealth = newMaxHealth;
    }

    /// <summary>
    /// Overrides the AvatarOrBait choice in GetTarget for as long as it refers to a live object.
    /// </summary>
    GameObject _BypassedTarget;
    public void SetBypassedTarget(GameObject target)
    {
        _BypassedTarget = target;
    }

    /// <summary>
    /// Resolves the target of a head-to setting. A null argument falls back to the first behavior's
    /// settings, which is how DealDamage calls it. Cases that pick another creature return that
    /// creature's toAim object, not its root.
    /// </summary>
    public GameObject GetTarget(State_HeadTo_Parameters headToParams)
    {
        if (headToParams == null)
        {
            headToParams = behaviorList[0].headToParameters;
        }
        switch (headToParams.headTo)
        {
            case (LoF.headToEnum.AvatarOrBait):
                {
                    // The Equals(null) test catches a destroyed Unity object whose C# reference is
                    // still set.
                    if (_BypassedTarget != null && !(_BypassedTarget.Equals(null)))
                    {
                        return _BypassedTarget;
                    }
                    else if (_AffectedByBait)
                    {
                        // RerollAffectedByBait decides _AffectedByBait; creatures that are not
                        // affected ignore bait and always chase the avatar.
                        return scr_GOList.Instance.GetAvatarOrBait(transform.position);
                    }
                    else
                    {
                        return scr_GOList.Instance.GetCurrentAvatar();
                    }
                }
            case (LoF.headToEnum.ClosestEnemy):
                {
                    // This local shadows the field of the same name. It holds the closest other
                    // creature, and the ternary returns that creature's toAim, or null when none
                    // is found.
                    scr_NmeMain generalParameters = scr_ResourceManager.Instance.GetClosestNmeExceptMe(tr.position, this);
                    return generalParameters ? generalParameters.generalParameters.toAim : null;
                }

            case (LoF.headToEnum.ClosestEnemyWithinRange):
                {
                    scr_NmeMain nme = scr_ResourceManager.Instance.GetClosestNmeWithinRadius(tr.position, headToParams.realWithinDistance, headToParams.mustBeRaycastable, this);
                    return nme ? nme.generalParameters.toAim : null;
                }

            case (LoF.headToEnum.ClosestRagdoll):
                return GetClosestRagdoll();

            case (LoF.headToEnum.ClosestEnemyWithoutBuff):
                return scr_ResourceManager.Instance.GetClosestNmeWithoutBuff(this, headToParams.buffItemToCheck)
                    .gameObject;

            case (LoF.headToEnum.RandomEnemyWithoutBuff):
                return scr_ResourceManager.Instance.GetRandomEnemyWithoutBuff(headToParams.buffItemToCheck)
                    .gameObject;

            case (LoF.headToEnum.RandomEnemy):
                return scr_ResourceManager.Instance.GetRandomEnemy().gameObject;

            case (LoF.headToEnum.RandomRagdoll):
                return scr_ResourceManager.Instance.GetRandomRagdoll();
            case (LoF.headToEnum.GolemTarget):
                return GolemTarget;
            case (LoF.headToEnum.Self):
                return gameObject;
            default:
                return null;
        }
    }

    /// <summary>
    /// graphMask is a bit mask over the A* graphs; 1 selects the first graph, which is used for
    /// walking creatures.
    /// </summary>
    public void SetConstraintForGround()
    {
        myNNConstraint.graphMask = (1);
    }

    /// <summary>
    /// Mask 2 selects the second graph, which is used for flying creatures.
    /// </summary>
    public void SetConstraintForFly()
    {
        myNNConstraint.graphMask = (2);
    }

    public bool GetShielded()
    {
        return shieldParams.ShieldActive;
    }

    public void SetInterrupted(bool interrupt)
    {
        Interrupted = interrupt;
    }

    /// <summary>
    /// Only the exact text "false" clears the interruption; any other value, "False" included,
    /// interrupts.
    /// </summary>
    void SetInterruptedByString(string interrupt)
    {
        if (interrupt == "false")
        {
            SetInterrupted(false);
        }
        else
        {
            SetInterrupted(true);
        }
    }

    /// <summary>
    /// Overwrites the speed directly. An active slowdown stays in SlowdownRatio, so a later
    /// ResetSlowdown divides this new value by it: setting 3 under a 0.5 ratio makes a reset yield
    /// 6.
    /// </summary>
    public void SetSpeed(float newSpeed)
    {
        movingParameters.Speed = newSpeed;
    }

    /// <summary>
    /// Returns null once the creature list has reached maxNme. Otherwise it keeps an already
    /// reserved dead point that can still be grabbed. A point that cannot be grabbed is freed back
    /// to deadList before the closest one is reserved.
    /// </summary>
    private GameObject GetClosestRagdoll()
    {
        if (scr_GOList.Instance.nmes.Count >= scr_MiscellaneousManager.Instance.maxNme)
        {
            return null;
        }

        if (securedDead != null && !securedDead.canBeGrabbed())
        {
            securedDead.Free();
            scr_GOList.Instance.deadList.Add(securedDead);
            securedDead = null;
        }
        if (securedDead == null)
        {
            securedDead = scr_ResourceManager.Instance.GetClosestDead(tr.position);
        }
        return securedDead != null ? securedDead.GetGameObject() : null;
    }

    #endregion

    /// <summary>
    /// Retries Awake when an earlier call returned early, for example because no game manager
    /// existed yet; the Awaked check inside Awake prevents a second full setup.
    /// </summary>
    void OnEnable()
    {
        if (!Awaked)
        {
            Awake();
        }
    }
    #region Class private
    /// <summary>
    /// Builds the caches that Start and Update rely on: transform, rigidbody, child animator,
    /// renderers, colliders, sounds, pathfinding mask, starting idle delay and animation names. It
    /// returns without setting Awaked when no game manager exists or the creature is dead.
    /// </summary>
    void Awake()
    {
        if (scr_GameManager.Instance == null)
        {
            return;
        }

        if (Dead)
        {
            return;
        }

        if (Awaked)
        {
            return;
        }

        // realCreatureType keeps the configured type. The health-bar prefab choice and
        // TrySpawnLoot read it for their miniboss test, while most other branches test
        // creatureType.
        generalParameters.realCreatureType = generalParameters.creatureType;

        tr = transform;
        rigid = GetComponent<Rigidbody>();
        myAnimator = GetComponentInChildren<Animator>();


        CacheRenderers();

        CacheColliders();

        audioParams.LoadAllSounds();

        if (movingParameters.movementType == LoF.nmeMovementTypeEnum.Walking)
        {
            SetConstraintForGround();
        }
        else if (movingParameters.movementType == LoF.nmeMovementTypeEnum.Flying)
        {
            SetConstraintForFly();
        }

        if (generalParameters.useStartingIdleDelay)
        {
            // Example: a minimum of 0.5 and a maximum of 2 give a random delay in that range,
            // which Update waits out before the state machine first runs.
            generalParameters.RealStartingIdleDelay = UnityEngine.Random.Range(generalParameters.minStartingIdleDelay, generalParameters.maxStartingIdleDelay);
        }
        else
        {
            generalParameters.RealStartingIdleDelay = 0;
        }

        PopulateAnimationList();

        // Without an aim object the creature aims at its own root; targeting, buff effects and
        // touch distance all measure from toAim.
        if (generalParameters.toAim == null || generalParameters.toAim.Equals(null))
        {
            generalParameters.toAim = gameObject;
        }
        _NormalLayer = gameObject.layer;

        Awaked = true;
    }

    /// <summary>
    /// Undoes TurnToRagdoll step by step: layer, tag, animator, root capsules, physics, path
    /// smoothing, behaviors, and finally the ragdoll component. Start calls it for a
    /// kinetic-ragdoll creature that is restarted while still flagged dead.
    /// </summary>
    private void RevertFromRagdoll()
    {
        gameObject.layer = _NormalLayer;
        tag = "nme";
        myAnimator.enabled = true;
        SetInterrupted(false);
        for (int i = 0; i < myCapsuleColliders.Length; i++)
        {
            myCapsuleColliders[i].enabled = true;
        }
        rigid.isKinematic = false;
        var sms = GetComponent<Pathfinding.SimpleSmoothModifier>();
        if (sms)
        {
            sms.enabled = true;
        }
        for (int i = 0; i < behaviorList.Count; i++)
        {
            behaviorList[i].enabled = true;
        }
        deathParameters.ragdollComponent.EnableRagdoll(false);
        deathParameters.ragdollComponent.enabled = false;
    }

    /// <summary>
    /// Runs once per initialization. Everything is reset to a live state and registered before the
    /// health bars are built, and Dead is cleared last, after the ragdoll revert that reads it.
    /// </summary>
    void Start()
    {
        if (initialized)
        {
            return;
        }

        initialized = true;

        // If the avatar is already dead, the creature destroys itself before subscribing or
        // registering anything.
        if (scr_GOList.Instance.GetCurrentAvatarScript().GetDeath())
        {
            Destroy(gameObject);
            return;
        }
        // OnDestroy removes this subscription. AvatarDied puts the creature into idle and removes
        // this component.
        scr_GOList.Instance.GetCurrentAvatarScript().onAvatarDie += AvatarDied;
        SetConfuse(false);
        SetStun(false);
        SetInterrupted(false);
        SetShadowWalk(false);
        PushbackStunned = false;
        _StateMachineFrozen = false;
        NmeOnList(true);
        AddIndicator();
        Spawned = startSpawned;
        // SetOpti runs here, and RemoveFromOpti undoes it in both OnDeath and OnDestroy;
        // RemoveFromOpti ignores creatures that are not placed, so the second call is harmless.
        SetOpti();

        SlowdownRatio = 1f;
        currentBehavior = null;
        InitShield();
        // InitHealth creates the bars that SetActiveHealthBars then shows, so these two calls must
        // stay in this order.
        InitHealth();
        SetActiveHealthBars(true);
        CheckToRecalculAstar();
        if (deathParameters.useKineticRagdollSystem && Dead)
        {
            RevertFromRagdoll();
        }
        Dead = false;
    }
    
    /// <summary>
    /// Picks the indicator type by priority: Hunted when marked, else MiniBoss for miniboss
    /// creatures, else standard. The indicator follows toAim.
    /// </summary>
    public void AddIndicator()
    {
        if (!generalParameters.dontShowIndicator)
            scr_OffScreen_Indicator_Manager.Instance.Add(
                marked ? IndicatorsTypeEnum.Hunted :
                    generalParameters.creatureType == LoF.creatureTypeEnum.miniboss ?
                            IndicatorsTypeEnum.MiniBoss :
                            IndicatorsTypeEnum.NmeStandard,
                generalParameters.toAim);
    }

    public void RemoveIndicator()
    {
        if (!generalParameters.dontShowIndicator)
            scr_OffScreen_Indicator_Manager.Instance.Remove(
                marked ? IndicatorsTypeEnum.Hunted :
                    generalParameters.creatureType == LoF.creatureTypeEnum.miniboss ?
                            IndicatorsTypeEnum.MiniBoss :
                            IndicatorsTypeEnum.NmeStandard,
                generalParameters.toAim);
    }

    /// <summary>
    /// Rescans the A* graphs in a box centred half a unit above the creature, with the one-second
    /// delay argument. It runs from both Start and OnDestroy, so the area is rescanned when the
    /// creature appears and again when it is gone.
    /// </summary>
    public void CheckToRecalculAstar()
    {
        if (generalParameters.recalculateAstarOnStart && AstarPath.active != null)
        {
            AstarPath.active.UpdateGraphs(new Bounds(tr.position + new Vector3(0, 0.5f, 0), generalParameters.boundsForAstarRecalculation), 1f);
        }
    }

    /// <summary>
    /// Cleanup that mirrors Start. A creature destroyed without dying still gets OnDeath's list,
    /// slot, indicator and sound cleanup, but no stats, loot or death effects.
    /// </summary>
    void OnDestroy()
    {
        if (!initialized)
        {
            return;
        }
        initialized = false;

        StopAllSound();
        SetActiveHealthBars(false);
        NmeOnList(false);
        scr_GOList.Instance.GetCurrentAvatarScript().onAvatarDie -= AvatarDied;
        RemoveFromOpti();
        // A resurrected creature is reported to the current room's enemy manager as it goes away.
        if (IsRessurected)
        {
            scr_EnemyManager manager = scr_GOList.Instance.GetCurrentRoomEnemyManager();
            if (manager != null)
            {
                manager.AddRessurectedNmeToList(this, false);
            }
        }
        CheckToRecalculAstar();
        if (!Dead)
        {
            OnDeath();
        }
    }

    #endregion
    #region Mortality

    /// <summary>
    /// Disables the root capsule colliders and hides the main bar; RegainVulnerability reverses
    /// both. Child colliders and the second bar are left as they are.
    /// </summary>
    public void LoseMortality()
    {
        foreach (CapsuleCollider col in myCapsuleColliders)
        {
            col.enabled = false;
        }
        if (healthParameters.healthBar)
        {
            healthParameters.healthBar.gameObject.SetActive(false);
        }
    }

    public void RegainVulnerability()
    {
        foreach (CapsuleCollider col in myCapsuleColliders)
        {
            col.enabled = true;
        }
        if (healthParameters.healthBar)
        {
            healthParameters.healthBar.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Allies never show bars, and hideHealth forces hiding even when asked to show. The second bar
    /// and its linked objects change only when the bar's current state differs, so the linked
    /// objects are not toggled redundantly.
    /// </summary>
    public void SetActiveHealthBars(bool activate)
    {
        if (generalParameters.creatureType == LoF.creatureTypeEnum.ally)
        {
            return;
        }
        activate &= !healthParameters.hideHealth;
        if (healthParameters.healthBar)
        {
            healthParameters.healthBar.gameObject.SetActive(activate);
        }
        if (healthParameters.useTwoHealthBar)
        {
            if (healthParameters.secondHealthBar && !healthParameters.secondHealthBar.Equals(null) &&
                healthParameters.secondHealthBar.gameObject.activeSelf != activate)
            {
                healthParameters.secondHealthBar.gameObject.SetActive(activate);

                if (healthParameters.useObjectsLinkedWithSecondHealthBar)
                {
                    healthParameters.objectsToLinkWithSecondHealthBar.ForEach(go => go.SetActive(activate));
                }
            }
        }
    }

    /// <summary>
    /// Keeps only enabled MeshRenderer and SkinnedMeshRenderer components that are not part of a
    /// health bar and not in meshRendererToIgnore. The type test leaves out other renderer kinds,
    /// such as particle renderers.
    /// </summary>
    public void CacheRenderers()
    {
        MyMeshRenderer = new List<Renderer>();
        var rendererComponents = GetComponentsInChildren<Renderer>();
        for (int i = 0; i < rendererComponents.Length; i++)
        {
            var rend = rendererComponents[i];
            if (rend.enabled && !CheckIfHealthBar(rend))
            {
                if (rend is SkinnedMeshRenderer || rend is MeshRenderer)
                {
                    if (!meshRendererToIgnore.Contains(rend))
                    {
                        MyMeshRenderer.Add(rend);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A renderer counts as part of a bar when its parent or grandparent is a bar's transform. A
    /// renderer whose parent has no parent returns false before the bars are checked.
    /// </summary>
    bool CheckIfHealthBar(Renderer rend)
    {
        if (rend.transform.parent == null)
        {
            return false;
        }
        if (rend.transform.parent.parent == null)
        {
            return false;
        }
        if (healthParameters.healthBar)
        {
            if (rend.transform.parent == healthParameters.healthBar.transform || rend.transform.parent.parent == healthParameters.healthBar.transform)
            {
                return true;
            }
        }
        if (healthParameters.secondHealthBar)
        {
            if (rend.transform.parent == healthParameters.secondHealthBar.transform || rend.transform.parent.parent == healthParameters.secondHealthBar.transform)
            {
                return true;
            }
        }
        return false;
    }
    #endregion
    #region Cache
    /// <summary>
    /// Only the root's capsules are sorted into the solid collider and the trigger, and when
    /// several of one kind exist the last one wins. Radii are scaled by the x scale, so a radius of
    /// 0.5 at scale 2 becomes 1.
    /// </summary>
    void CacheColliders()
    {
        allColliders = GetComponentsInChildren<CapsuleCollider>();
        myCapsuleColliders = GetComponents<CapsuleCollider>();

        for (int i = 0; i < myCapsuleColliders.Length; i++)
        {
            if (!myCapsuleColliders[i].isTrigger)
            {
                myColliderRadius = myCapsuleColliders[i].radius * tr.localScale.x;
            }
            else
            {
                myTriggerCollider = myCapsuleColliders[i];
                myTriggerRadius = myCapsuleColliders[i].radius * tr.localScale.x;
            }
        }
    }
    #endregion

    #region Pathfinding

    /// <summary>
    /// Must be paired with ReenableColliderForGraph. Each call starts a fresh list, so a second
    /// call before re-enabling forgets the colliders the first call turned off.
    /// </summary>
    public void DisableColliderForGraph()
    {
        collidersToReenable.Clear();
        foreach (CapsuleCollider col in allColliders)
        {
            if (col.enabled)
            {
                collidersToReenable.Add(col);
                col.enabled = false;
            }
        }
    }

    public void ReenableColliderForGraph()
    {
        foreach (CapsuleCollider col in collidersToReenable)
        {
            col.enabled = true;
        }
        collidersToReenable.Clear();
    }

    #endregion
    #region Animation 

    /// <summary>
    /// Collects every animator bool the behavior states use so SetAllAnimation can clear them
    /// together. Random-chooser and sub-state-machine states are recognized by MyName, and their
    /// inner states' lists are used instead of their own. "Stun" is appended last.
    /// </summary>
    void PopulateAnimationList()
    {
        animationNameList = new List<string>();
        animOnHoldWhenStun = new List<string>();
        for (int i = 0; i < _BehaviorList.Count; i++)
        {
            if (_BehaviorList[i].MyName == "Random Chooser State")
            {
                for (int k = 0; k < ((State_RandomChooser)_BehaviorList[i]).possibleStateToChoose.Count; k++)
                {
                    for (int j = 0; j < ((State_RandomChooser)_BehaviorList[i]).possibleStateToChoose[k].animationParameters.animationList.Count; j++)
                    {
                        animationNameList.Add(((State_RandomChooser)_BehaviorList[i]).possibleStateToChoose[k].animationParameters.animationList[j]);
                    }
                }
            }
            else if (_BehaviorList[i].MyName == "Sub State Machine")
            {
                for (int k = 0; k < ((State_SubStateMachine)_BehaviorList[i]).behaviorList.Count; k++)
                {
                    for (int j = 0; j < ((State_SubStateMachine)_BehaviorList[i]).behaviorList[k].animationParameters.animationList.Count; j++)
                    {
                        animationNameList.Add(((State_SubStateMachine)_BehaviorList[i]).behaviorList[k].animationParameters.animationList[j]);
                    }
                }
            }
            else
            {
                for (int j = 0; j < _BehaviorList[i].animationParameters.animationList.Count; j++)
                {
                    animationNameList.Add(_BehaviorList[i].animationParameters.animationList[j]);
                }
            }
        }
        animationNameList.Add("Stun");
    }
    #endregion
    #region Init

    /// <summary>
    /// Allies get no bar. The bar prefab is parented to healthBarDummy when one is set, else to the
    /// root. A resurrected creature keeps its current health; otherwise health is taken from
    /// healths at the difficulty's integer value, so that list needs an entry for every difficulty.
    /// </summary>
    void InitHealth()
    {
        if (generalParameters.creatureType == LoF.creatureTypeEnum.ally) { return; }
        Transform parent = tr;
        if (healthParameters.healthBarDummy)
        {
            parent = healthParameters.healthBarDummy.transform;
        }
        GameObject healthbarPrefab = scr_MiscellaneousManager.Instance.GetHealthBarPrefab(generalParameters.creatureType, generalParameters.realCreatureType == LoF.creatureTypeEnum.miniboss);
        GameObject healthBarGo = Instantiate(healthbarPrefab, parent.position + healthParameters.healthBarOffset, Quaternion.identity) as GameObject;
        healthParameters.healthBar = healthBarGo.GetComponentInChildren<scr_HealthBar_V2>();
        healthBarGo.transform.parent = parent;
        if (!IsRessurected)
        {
            healthParameters.realHealth = healthParameters.healths[(int)scr_GameManager.Instance.difficulty];
            MaxHealth = healthParameters.realHealth;
        }
        if (healthParameters.useTwoHealthBar)
        {
            GameObject secondHealthbarPrefab = scr_MiscellaneousManager.Instance.GetSecondHealthBarPrefab(generalParameters.creatureType == LoF.creatureTypeEnum.miniboss);
            GameObject secondHealthBarGo = Instantiate(secondHealthbarPrefab, parent.position + healthParameters.secondHealthBarOffset, Quaternion.identity) as GameObject;
            healthParameters.secondHealthBar = secondHealthBarGo.GetComponentInChildren<scr_HealthBar_V2>();
            healthParameters.secondHealthBar.dontLookAt = true;
            secondHealthBarGo.transform.parent = healthBarGo.transform;
            // The second bar always takes its value from secondHealths by difficulty, even for a
            // resurrected creature.
            healthParameters.realSecondHealth = healthParameters.secondHealths[(int)scr_GameManager.Instance.difficulty];
            SecondMaxHealth = healthParameters.realSecondHealth;
            if (healthParameters.setBoolInAnimatorWhenSecondBarIsDestroyed)
            {
                myAnimator.SetBool(healthParameters.boolNameToSet, true);
            }
        }
        // heavenOfHell makes every bar worth 1. It also overwrites the healths and secondHealths
        // lists in the parameters object, so any later InitHealth on the same parameters also
        // yields 1.
        if (healthParameters.heavenOfHell)
        {
            healthParameters.realHealth = 1;
            MaxHealth = 1;
            healthParameters.realSecondHealth = 1;
            SecondMaxHealth = 1;
            for (int i = 0; i < healthParameters.healths.Count; i++)
            {
                healthParameters.healths[i] = 1;
            }
            for (int i = 0; i < healthParameters.secondHealths.Count; i++)
            {
                healthParameters.secondHealths[i] = 1;
            }
            if (healthParameters.healthBar)
            {
                healthParameters.healthBar.SetHeavenOrHell();
            }
            if (healthParameters.secondHealthBar)
            {
                healthParameters.secondHealthBar.SetHeavenOrHell();
            }
        }
    }

    /// <summary>
    /// Restores the shield from useShield on every Start, so a shield that DestroyShield removed
    /// comes back when the creature is restarted.
    /// </summary>
    void InitShield()
    {
        shieldParams.ShieldActive = shieldParams.useShield;
    }
    #endregion
    #region Update

    /// <summary>
    /// The gates run in a fixed order: dead, interrupted, pushback, stun, frozen machine, then
    /// confusion, which replaces the state machine for the frame. Otherwise a state is chosen, its
    /// RunUpdate runs, and the result of its UpdateBehavior is stored for the next choice.
    /// </summary>
    void UpdateBehavior()
    {
        if (Dead)
        {
            return;
        }

        if (Interrupted)
        {
            return;
        }

        if (PushbackStunned)
        {
            return;
        }

        if (Stunned)
        {
            return;
        }
        if (_StateMachineFrozen)
        {
            return;
        }
        if (Confused)
        {
            if (iAmMomito)
            {
                return;
            }
            // The spin rate is in degrees per second. Example: 60 deg/s over 0.02 s at ratio 1
            // turns the creature 1.2 degrees this frame.
            tr.Rotate(Vector3.up, _CurrentConfusedRotation * SelfDeltaTime * SlowdownRatio);
            if (rigid != null)
            {
                // A confused creature walks straight along its new facing at its current speed.
                direction = tr.forward * movingParameters.Speed * SlowdownRatio;
            }
            return;
        }

        UpdateCurrentBehavior();

        if (currentBehavior == null)
        {
            return;
        }

        currentBehavior.RunUpdate();

        currentBehavior.updateResult = currentBehavior.UpdateBehavior();

        // Guards against the state's update having cleared currentBehavior, which happens when
        // EndLastBehavior runs during it.
        if (currentBehavior == null)
        {
            return;
        }

        // A frozen state is reported as RUNNING, so UpdateCurrentBehavior keeps it on the next
        // frame whatever its real result was.
        if (currentBehavior.stateFreezed)
        {
            currentBehavior.updateResult = LoF.BehaviorUpdateResult.RUNNING;
        }
    }

    #region StateMachine

    /// <summary>
    /// Picks the state to run. RUNNING keeps the current state. FAILURE ends it and may jump to its
    /// reset target. Any other result allows a re-pick; with optimized update on, that happens only
    /// on this creature's frame slot, or every Nth frame when optimization is independent. The
    /// re-pick scans behaviorList in priority order.
    /// </summary>
    protected virtual void UpdateCurrentBehavior()
    {
        if (currentBehavior != null)
        {
            switch (currentBehavior.updateResult)
            {
                case LoF.BehaviorUpdateResult.RUNNING:
                    return;

                case LoF.BehaviorUpdateResult.FAILURE:
                    currentBehavior.EndBehavior(true);

                    // On failure, a state set up to reset another state at its end jumps straight
                    // to that target if the target can run; otherwise the scan below starts with
                    // no current state.
                    if (currentBehavior.resetCooldownParams.useResetCooldown && !currentBehavior.resetCooldownParams.resetAtStartOfThisState && currentBehavior.resetCooldownParams.stateToReset.CanRun())
                    {
                        currentBehavior = currentBehavior.resetCooldownParams.stateToReset;

                        currentBehavior.StartBehavior();
                        return;
                    }
                    else
                    {
                        currentBehavior = null;
                    }
                    break;
                default:
                    if(currentBehavior==null)
                    {
                        break;
                    }
                    // Example with three slots: frameToUpdate 1 re-picks on counter values 1, 4
                    // and 7; independent optimization every 4 frames re-picks on 0, 4 and 8.
                    if (generalParameters.useOptimizedUpdate)
                    {
                        if (generalParameters.forceIndependantOptimization && generalParameters.independantOptiOnXFrame > 1)
                        {
                            if (_FrameCounter % generalParameters.independantOptiOnXFrame != 0)
                            {
                                return;
                            }
                        }
                        else if (_FrameCounter % _optiCountBeFrame.Count != frameToUpdate)
                        {
                            return;
                        }
                    }
                    break;
            }
        }

        // The first state whose CanRun holds wins, so earlier entries pre-empt later ones. If the
        // winner is already current, nothing changes.
        for (int i = 0; i < behaviorList.Count; i++)
        {
            if (!behaviorList[i].CanRun())
            {
                continue;
            }

            if (currentBehavior == behaviorList[i])
            {
                return;
            }

            if (currentBehavior != null)
            {
                currentBehavior.EndBehavior(true);

                // When the ending state names a reset target that sits before the winner in the
                // list and can run, that target is started instead of the winner.
                if (currentBehavior.resetCooldownParams.useResetCooldown && !currentBehavior.resetCooldownParams.resetAtStartOfThisState)
                {
                    var resetIndex = behaviorList.IndexOf(currentBehavior.resetCooldownParams.stateToReset);

                    if (resetIndex < i && currentBehavior.resetCooldownParams.stateToReset.CanRun())
                    {
                        currentBehavior = currentBehavior.resetCooldownParams.stateToReset;
                        currentBehavior.StartBehavior();
                        // Returning skips the fallback assignment below, so the reset target
                        // stays current.
                        return;
                    }
                }
            }

            currentBehavior = behaviorList[i];

            currentBehavior.StartBehavior();

            return;
        }

        // No state can run, so the last entry becomes current without StartBehavior being called.
        currentBehavior = behaviorList[behaviorList.Count - 1];
    }

    #endregion
    #region State Machine - Extented by not MonoBehaviour scripts
    public void EndLastBehavior()
    {
        EndLastBehavior(false);
    }

    /// <summary>
    /// Ends the current state, passing resetCool to it, and clears currentBehavior so the next
    /// UpdateCurrentBehavior scans from the top.
    /// </summary>
    public void EndLastBehavior(bool noDebug, bool resetCool = true)
    {
        if (!currentBehavior)
        {
            return;
        }

        currentBehavior.EndBehavior(resetCool);

        currentBehavior = null;
    }

    /// <summary>
    /// A delay of zero or less freezes the machine until UnfreezeStateMachine is called; a positive
    /// delay schedules the unfreeze.
    /// </summary>
    public void FreezeStateMachine(float delay)
    {
        _StateMachineFrozen = true;
        if (delay > 0)
        {
            StartCoroutine(UnfreezeStateMachineIn(delay));
        }
    }

    IEnumerator UnfreezeStateMachineIn(float delay)
    {
        yield return new WaitForSeconds(delay);
        _StateMachineFrozen = false;
    }

    public void UnfreezeStateMachine()
    {
        _StateMachineFrozen = false;
    }

    /// <summary>
    /// Clears the per-state freeze that UpdateBehavior turns into a forced RUNNING result; the
    /// machine-wide freeze is a separate flag.
    /// </summary>
    public void UnfreezeTheState()
    {
        if (currentBehavior)
        {
            currentBehavior.stateFreezed = false;
        }
    }

    /// <summary>
    /// Clears the objects of every state first, so only the given state's objects stay active.
    /// </summary>
    public void ActiveObjectForThisState(scr_BehaviorState state)
    {
        for (int i = 0; i < behaviorList.Count; i++)
        {
            behaviorList[i].CleanObjects();
        }
        state.ActivateObjects();
    }

    #endregion

    /// <summary>
    /// Per-frame order: frame counter, throttle, direction reset, touch damage, starting idle
    /// delay, hardcore regeneration, state machine, crowd-control timer, and then range timing for
    /// a few specific creatures. Touch damage runs even during the idle delay.
    /// </summary>
    void Update()
    {
        if (!initialized)
        {
            return;
        }

        if (Dead)
        {
            return;
        }
        if (iAmMomito)
        {
            MomitoBugCatcher();
        }

        // Only the first creature updated each frame gets here, and the counter advances only on
        // frames that pass the throttle.
        if (!_FrameCounterUpdated)
        {
            _FrameCounterUpdated = true;
            if (_CanUpdate)
            {
                _FrameCounter++;
            }
        }

        if (!_CanUpdate)
        {
            return;
        }

        // Keeping direction during a pushback lets FixedUpdate keep pushing with the vector
        // DoPushBack set.
        if (!PushbackStunned)
        {
            direction = Vector3.zero;
        }

        if (movingParameters.damageByCollider)
        {
            CheckForTouchDamage();
        }

        // The timer runs on SelfDeltaTime times SlowdownRatio. Example: a 1.5 s delay under a 0.5
        // slowdown takes about 3 s.
        if (generalParameters.useStartingIdleDelay && generalParameters.StartingIdleTimer < generalParameters.RealStartingIdleDelay)
        {
            generalParameters.StartingIdleTimer += SelfDeltaTime * SlowdownRatio;
            if (generalParameters.StartingIdleTimer < generalParameters.RealStartingIdleDelay)
            {
                return;
            }
        }

        // Regeneration applies only on the hardcore difficulty.
        if (scr_GameManager.Instance.difficulty == Difficulty.HardcoreMode)
        {
            ProcessRegen();
        }

        UpdateBehavior();
        UpdateCrowdControlReduction();


        // These IDs and names select the creatures whose range timing feeds the
        // TimeWithinBabyHeadRange stat, with radius 7 for the first group and 9 for the second.
        if (GetNmeID() == "023v1" || GetNmeID().StartsWith("023_Trap"))
        {
            CountTimeWithinDistance(7f);
        }
        if (name == "Miniboss_ID_004" || name == "MiniBoss_ID_006_004")
        {
            CountTimeWithinDistance(9f);
        }
    }

    private float _timeWithinDistance = 0;

    /// <summary>
    /// Adds time while the avatar is within the given flat radius and drains it at the same rate
    /// outside, never below zero. Example: 3 s in range, then 1 s out, leaves 2. The stat receives
    /// the truncated whole seconds.
    /// </summary>
    void CountTimeWithinDistance(float distance)
    {
        scr_Avatar avatarScr = scr_GOList.Instance.GetCurrentAvatarScript();
        if (LoF.MyExtensions.XZSqrMagnitude(tr.position - avatarScr.tr.position) <= distance * distance)
        {
            _timeWithinDistance += SelfDeltaTime;
        }
        else
        {
            _timeWithinDistance -= SelfDeltaTime;
            if (_timeWithinDistance < 0)
            {
                _timeWithinDistance = 0;
            }
        }
        scr_StatsManager.Instance.SetStat("TimeWithinBabyHeadRange", (int)_timeWithinDistance, StatOverride.KeepNew);
    }

    /// <summary>
    /// Heals once the creature is hurt and delayBeforeRegen has passed since the last hit. The rate
    /// is a flat hpPerSecond plus a percentage of max health; example: 2 + 0.01 × 200 = 4 health
    /// per second. Heal still runs with zero to refresh the bar.
    /// </summary>
    void ProcessRegen()
    {
        if (generalParameters.creatureType == LoF.creatureTypeEnum.ally) { return; }
        float regenAmount = 0;
        if (healthParameters.realHealth < MaxHealth && Time.time > healthParameters._LastHitTime + scr_MiscellaneousManager.Instance.delayBeforeRegen)
        {
            regenAmount = Time.deltaTime * (scr_MiscellaneousManager.Instance.hpPerSecond + (generalParameters.creatureType == LoF.creatureTypeEnum.miniboss ? scr_MiscellaneousManager.Instance.percentPerSecondBoss : scr_MiscellaneousManager.Instance.percentPerSecond) * MaxHealth);
        }
        healthParameters.healthBar.SetRegen(generalParameters.creatureType == LoF.creatureTypeEnum.miniboss, regenAmount > 0);
        Heal(regenAmount);
    }

    /// <summary>
    /// Clamps health to the range 0 to MaxHealth. A result at or below 0.001 kills with an empty
    /// hit, so a negative amount can kill without going through ReceiveDamage.
    /// </summary>
    void Heal(float health)
    {
        healthParameters.realHealth = Mathf.Clamp(healthParameters.realHealth + health, 0, MaxHealth);
        if (healthParameters.realHealth <= 0.001f)
        {
            NMEDeath(false, new LoF.HitData(false, 0f, false, false, false, Vector3.zero));
        }
        healthParameters.healthBar.SetBar(healthParameters.realHealth / MaxHealth);
    }

    /// <summary>
    /// Per-frame proximity damage measured from toAim. The avatar is hit when its flat distance is
    /// inside the trigger radius. A bait that is not the avatar is tested with its full distance,
    /// height included.
    /// </summary>
    private void CheckForTouchDamage()
    {
        if (iAmMomito)
        {
            return;
        }
        var bait = scr_GOList.Instance.GetAvatarOrBait(tr.position);

        var avatar = scr_GOList.Instance.GetCurrentAvatar();
        var direction = avatar.transform.position - generalParameters.toAim.transform.position;
        direction.y = 0;
        var dist = direction.sqrMagnitude;

        // Squared distances avoid a square root. Example: a radius of 1.5 compares against 2.25.
        if (dist < myTriggerRadius * myTriggerRadius)
        {
            DamageByCollision(avatar);
        }
        
        if (bait == avatar) { return; }

        dist = (bait.transform.position - generalParameters.toAim.transform.position).sqrMagnitude;

        if (dist < myTriggerRadius * myTriggerRadius)
        {
            DamageByCollision(bait);
        }
    }

    /// <summary>
    /// Kills this creature with a 10000-damage hit when its parts come apart or wander off: the aim
    /// object is missing or is the root, the aim is more than 10 units (100 squared) from the
    /// mover, or the mover or aim is more than 40 units from the avatar. Several checks can fire in
    /// one frame.
    /// </summary>
    private void MomitoBugCatcher()
    {
        if (!generalParameters.toAim || generalParameters.toAim.Equals(null) || generalParameters.toAim == gameObject)
        {
            Debug.LogError("ERROR MOMITO 3 - Momito lost a part of himself");
            ReceiveDamage(new LoF.HitData(false, 10000f, false, false, false, new Vector3(0, 0, 0)));
        }
        if (XZSquaredDist(generalParameters.toAim.transform.position, movingParameters.momitoMoverRigid.transform.position) > 100)
        {
            Debug.LogError("ERROR MOMITO 1 - Momito went all gigelly : " + XZSquaredDist(generalParameters.toAim.transform.position, movingParameters.momitoMoverRigid.transform.position));
            ReceiveDamage(new LoF.HitData(false, 10000f, false, false, false, new Vector3(0, 0, 0)));
        }
        if (XZSquaredDist(movingParameters.momitoMoverRigid.transform.position, scr_GOList.Instance.GetCurrentAvatarScript().tr.position) > 40 * 40)
        {
            Debug.LogError("ERROR MOMITO 2 - Momito went out of range");
            ReceiveDamage(new LoF.HitData(false, 10000f, false, false, false, new Vector3(0, 0, 0)));
        }
        if (XZSquaredDist(generalParameters.toAim.transform.position, scr_GOList.Instance.GetCurrentAvatarScript().tr.position) > 40 * 40)
        {
            Debug.LogError("ERROR MOMITO 2.5 - Momito went out of range, while giggeling");
            ReceiveDamage(new LoF.HitData(false, 10000f, false, false, false, new Vector3(0, 0, 0)));
        }
    }

    /// <summary>
    /// Squared distance on the ground plane. Example: (3,5,4) and (0,0,0) give 9 + 16 = 25.
    /// </summary>
    float XZSquaredDist(Vector3 p1, Vector3 p2)
    {
        var deltaX = p1.x - p2.x;
        var deltaZ = p1.z - p2.z;
        return deltaX * deltaX + deltaZ * deltaZ;
    }

    /// <summary>
    /// During a pushback the raw pushback vector is applied and the stun timer advances by fixed
    /// steps; otherwise the state's direction is scaled by the global speedMultiplier.
    /// </summary>
    void FixedUpdate()
    {
        if (!initialized)
        {
            return;
        }

        if (Dead)
        {
            return;
        }

        if (PushbackStunned)
        {
            PushbackStunTimer += Time.fixedDeltaTime;
            if (PushbackStunTimer >= PushbackStunDelay)
            {
                PushbackStunned = false;
            }
            ApplyNewVelocity(direction);
            return;
        }

        ApplyNewVelocity(direction * scr_MiscellaneousManager.Instance.speedMultiplier);
    }

    /// <summary>
    /// Last velocity set, used for smoothing. ResetVelocity clears it so the next step starts from
    /// rest.
    /// </summary>
    Vector3 _OldVel = Vector3.zero;

    public void ResetVelocity()
    {
        _OldVel = Vector3.zero;
    }

    /// <summary>
    /// Blends the requested velocity with the previous one. Example with 0.5 weights: old 0 and
    /// requested 4 give 2, then 3, then 3.5, approaching 4. On ice the old velocity's weight is
    /// icinessFactor. Immovable creatures are held at zero, and the blended paths add separation
    /// from nearby creatures first.
    /// </summary>
    void ApplyNewVelocity(Vector3 vel)
    {
        if (iAmMomito)
        {
            var totalVel = (vel * 0.5f + _OldVel * 0.5f);
            _OldVel = totalVel;
            movingParameters.momitoMoverRigid.velocity = totalVel;
            return;
        }
        Vector3 force = GetProximityForce();
        vel += force;

        if (generalParameters.pushbackType == LoF.creaturePushbackType.immovable)
        {
            rigid.velocity = Vector3.zero;
            return;
        }

        if (movingParameters.OnIceFloor)
        {
            var totalVel = (vel * (1f - scr_ChallengeData.instance.icinessFactor) + _OldVel * scr_ChallengeData.instance.icinessFactor);
            rigid.velocity = totalVel;
            _OldVel = totalVel;
        }
        else
        {
            var totalVel = (vel * 0.5f + _OldVel * 0.5f);
            rigid.velocity = totalVel;
            _OldVel = totalVel;
        }
    }

    /// <summary>
    /// Sums push-away vectors from every other listed creature closer than about 1.41 units. It
    /// returns zero for immovable, nearly stationary, vortex-affected or other-ignoring creatures,
    /// and the normal pushback type doubles the sum.
    /// </summary>
    Vector3 GetProximityForce()
    {
        var zeroVector = Vector3.zero;

        if (generalParameters.pushbackType == LoF.creaturePushbackType.immovable || Math.Abs(movingParameters.Speed) < 0.1f)
        {
            return zeroVector;
        }

        if (movingParameters.ignoreOthers)
        {
            return zeroVector;
        }

        if (this.FindBuffByType<Nme_BuffItem_Vortex>() != null)
        {
            return zeroVector;
        }

        for (int i = 0; i < scr_GOList.Instance.nmes.Count; i++)
        {
            if (scr_GOList.Instance.nmes[i].movingParameters.ignoreOthers)
            {
                continue;
            }

            if (scr_GOList.Instance.nmes[i] == this)
            {
                continue;
            }

            if (scr_GOList.Instance.nmes[i].FindBuffByType<Nme_BuffItem_Vortex>() != null)
            {
                continue;
            }

            var diff = tr.position - scr_GOList.Instance.nmes[i].tr.position;
            var sqrDist = diff.sqrMagnitude;

            // A squared distance above 2 means the creatures are more than about 1.41 units apart.
            if (sqrDist > 2f)
            {
                continue;
            }

            else if (sqrDist < 0.1f)
            {
                // Nearly overlapping creatures get a random heading, since their difference vector
                // is too short to give a usable direction.
                zeroVector += Quaternion.Euler(0, UnityEngine.Random.value * 360f, 0) * Vector3.one;
            }
            else if (sqrDist < 0.5f)
            {
                // Between 0.1 and 0.5 squared, the push is the unit vector away from the other
                // creature, scaled by 1.5.
                var realDist = Mathf.Sqrt(sqrDist);
                diff /= realDist;
                zeroVector += diff * 1.5f;
            }
            else
            {
                // Otherwise the push falls off as one over the distance: dividing by the squared
                // length leaves a magnitude of 1/d. Example: d = 1.2 gives about 0.83.
                diff /= sqrDist;
                zeroVector += diff;
            }
        }

        if (generalParameters.pushbackType == LoF.creaturePushbackType.normal)
        {
            zeroVector *= 2f;
        }
        if (generalParameters.pushbackType == LoF.creaturePushbackType.heavy)
        {
            zeroVector *= 1f;
        }

        return zeroVector;
    }

    #region LateUpdate
    /// <summary>
    /// Buffs update after all Update calls, and the shared counter flag is reset here for the next
    /// frame.
    /// </summary>
    void LateUpdate()
    {
        if (!initialized)
        {
            return;
        }
        if (Dead)
        {
            return;
        }

        ManageBuff();
        _FrameCounterUpdated = false;
    }

    #endregion

    /// <summary>
    /// Allies and creatures marked dontPutOnList never appear in the shared list used for targeting
    /// and separation. Adding is refused while the creature is dead; removal always goes through.
    /// </summary>
    public void NmeOnList(bool add)
    {
        if (generalParameters.creatureType == LoF.creatureTypeEnum.ally) { return; }
        if (generalParameters.dontPutOnList) { return; }
        if (add && !Dead)
        {
            scr_GOList.Instance.AddNmeToList(this);
        }
        else if (!add)
        {
            scr_GOList.Instance.DeleteNmeFromList(this);
        }
    }

    private bool _MomitoIsStunned = false;

    public void MomitoStun(bool stun)
    {
        _MomitoIsStunned = stun;
    }

    /// <summary>
    /// Active slow ratios; only the lowest, which is the strongest, is applied at any time.
    /// </summary>
    List<double> _Slowdowns = new List<double>();

    /// <summary>
    /// Undoes the current strongest slow, adds the new ratio, then applies the new strongest.
    /// Example: with 0.5 active, adding 0.8 multiplies by 2, back to 1, and then by 0.5, so 0.5
    /// stays in effect.
    /// </summary>
    public void AddSlowdown(double ratio)
    {
        if (_Slowdowns.Count > 0)
        {
            AffectSpeed(1 / GetLowestSlow());
        }

        _Slowdowns.Add(ratio);

        AffectSpeed(GetLowestSlow());
        if (iAmMomito)
        {
            MomitoStun(true);
        }
    }

    /// <summary>
    /// Undoes the strongest slow, removes one entry equal to the ratio, then applies the strongest
    /// that remains. Example: with [0.5, 0.8], removing 0.5 multiplies by 2 and then by 0.8.
    /// </summary>
    public void RemoveSlowdown(double ratio)
    {
        AffectSpeed(1 / GetLowestSlow());

        _Slowdowns.Remove(ratio);
        if (_Slowdowns.Count > 0)
        {
            AffectSpeed(GetLowestSlow());
        }

        if (iAmMomito)
        {
            MomitoStun(false);
        }
    }

    /// <summary>
    /// Returns 1 for an empty list, so undoing and applying are no-ops then.
    /// </summary>
    float GetLowestSlow()
    {
        if (_Slowdowns.Count == 0)
        {
            return 1;
        }
        double max = _Slowdowns[0];

        for (int i = 1; i < _Slowdowns.Count; i++)
        {
            max = Math.Min(max, _Slowdowns[i]);
        }
        return (float)max;
    }

    /// <summary>
    /// Scales the ratio, movement speed and animator speed together so the three stay in
    /// proportion; dividing by the same ratio later restores them.
    /// </summary>
    public void AffectSpeed(float ratio)
    {
        SlowdownRatio *= ratio;
        movingParameters.Speed *= ratio;
        myAnimator.speed *= ratio;
    }

    /// <summary>
    /// Recovers base speed by dividing out the accumulated ratio; example: speed 2 at ratio 0.5
    /// becomes 4. Animator speed is set to 1 directly, and _Slowdowns is left as it is.
    /// </summary>
    public void ResetSlowdown()
    {
        movingParameters.Speed /= SlowdownRatio;
        SlowdownRatio = 1;
        myAnimator.speed = 1;

        if (iAmMomito)
        {
            MomitoStun(false);
        }
    }

    /// <summary>
    /// Coroutine that re-picks the confused spin every 0.2 s while Confused. It probes one unit
    /// ahead on the pathfinding graph and with a raycast against obstacle and boundary layers. A
    /// blocked path doubles the change, turns it with the current spin, and allows spins up to
    /// twice confusedRotationRate.
    /// </summary>
    public IEnumerator ChangeConfusionRotation()
    {
        if (iAmMomito)
        {
            yield break;
        }
        myAnimator.SetBool("Move", true);

        var exitTime = Time.time + .2f;

        var pathBlocked = false;
        for (int i = 0; i < 3; i++)
        {
            // Walking creatures also treat the inner boundary as a wall, while flying creatures
            // test only obstacles and the outer boundary.
            LayerMask layerMask = 1 << LoF.Layer.Obstacle;
            layerMask += 1 << LoF.Layer.OuterBoundary;
            if (movingParameters.movementType == LoF.nmeMovementTypeEnum.Walking)
            {
                layerMask += 1 << LoF.Layer.InnerBoundary;
            }
            var nninfo = AstarPath.active.GetNearest(transform.position + transform.forward, myNNConstraint);
            if (!nninfo.node.Walkable || Physics.Raycast(transform.position + Vector3.up, transform.forward, 1f, layerMask))
            {
                pathBlocked = true;
            }
        }

        // The random change rate is pushed away from zero, so its magnitude ends between 50 and
        // 130.
        var rotationChangeRate = UnityEngine.Random.Range(-80f, 80f);
        rotationChangeRate += rotationChangeRate > 0 ? 50F : -50F;

        //accelerated rotation if path blocked
        if (pathBlocked)
        {
            // When the path is blocked, the rate is doubled and given the sign of the current
            // spin, so the creature turns harder the way it is already turning. Example: a current
            // spin of -30 and a rate of 90 give -180.
            rotationChangeRate *= _CurrentConfusedRotation * rotationChangeRate > 0 ? 2F : -2F;
        }
        while (Time.time < exitTime)
        {
            _CurrentConfusedRotation += rotationChangeRate * SelfDeltaTime;
            //bounce back if needed
            if (_CurrentConfusedRotation < -confusedRotationRate || _CurrentConfusedRotation > confusedRotationRate)
            {
                // Unblocked spins that cross the limit reverse direction; blocked spins are only
                // clamped below.
                if (!pathBlocked)
                {
                    _CurrentConfusedRotation *= -1;
                }
            }
            var maxRotRate = confusedRotationRate * (pathBlocked ? 2 : 1);
            _CurrentConfusedRotation = Mathf.Clamp(_CurrentConfusedRotation, -maxRotRate, maxRotRate);

            yield return null;
        }
        // Restarts for the next 0.2 s window only while the creature is still confused.
        if (Confused)
        {
            StartCoroutine(ChangeConfusionRotation());
        }
    }

    #region optimization

    /// <summary>
    /// Puts the creature in the first of the three slots below the fair share floor(count / 3) + 1.
    /// Example: 4 creatures in slots [2, 1, 1] give a share of 2, so the newcomer goes to slot 1.
    /// Independently optimized creatures are not placed.
    /// </summary>
    void SetOpti()
    {
        if (!generalParameters.useOptimizedUpdate)
        {
            return;
        }
        if (generalParameters.forceIndependantOptimization && generalParameters.independantOptiOnXFrame > 1)
        {
            return;
        }

        int maxPerFrame = Mathf.FloorToInt(_optiDict.Count / _optiCountBeFrame.Count) + 1;
        for (int i = 0; i < _optiCountBeFrame.Count; i++)
        {
            if (_optiCountBeFrame[i] >= maxPerFrame)
            {
                continue;
            }
            frameToUpdate = i;
            _optiCountBeFrame[i]++;
            _optiDict.Add(this, i);
            break;
        }
    }

    /// <summary>
    /// After a removal, moves one creature from the fullest slot to the emptiest when either lies
    /// outside the rounded average. Example: [3, 1, 2] with 6 creatures averages 2, so one creature
    /// moves from slot 0 to slot 1.
    /// </summary>
    void BalanceOpti()
    {
        if(_optiDict.Count < 2)
        {
            return;
        }
        int max = 0;
        int min = 0;
        for (int i = 1; i < _optiCountBeFrame.Count; i++)
        {
            if (_optiCountBeFrame[i] > _optiCountBeFrame[max])
            {
                max = i;
            }
            if (_optiCountBeFrame[i] < _optiCountBeFrame[min])
            {
                min = i;
            }
        }

        var average = (float)_optiDict.Count / _optiCountBeFrame.Count;
        var maxAverage = Mathf.CeilToInt(average);
        var minAverage = Mathf.FloorToInt(average);

        if (_optiCountBeFrame[max] > maxAverage || _optiCountBeFrame[min] < minAverage)
        {
            scr_NmeMain toChange = this;
            // Takes the first creature found in the fullest slot; this creature is used only when
            // none is found.
            foreach (var v in _optiDict)
            {
                if (v.Value != max)
                    continue;
                toChange = v.Key;
                break;
            }
            toChange.frameToUpdate = min;
            _optiDict[toChange] = min;
            _optiCountBeFrame[max]--;
            _optiCountBeFrame[min]++;
        }
    }

    /// <summary>
    /// Does nothing for creatures that were never placed, so both OnDeath and OnDestroy can call
    /// it.
    /// </summary>
    void RemoveFromOpti()
    {
        if (!_optiDict.Remove(this))
        {
            return;
        }
        _optiCountBeFrame[frameToUpdate]--;
        BalanceOpti();
    }

    #endregion

    #region Intern method
    /// <summary>
    /// Lets an animation event call any method on this object by name. SendMessage reaches private
    /// methods too, and a missing receiver is ignored.
    /// </summary>
    public void CallAnimEvent(string eventName)
    {
        SendMessage(eventName, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Sets every collected animator bool at once and skips empty names.
    /// </summary>
    public void SetAllAnimation(bool enable)
    {
        if (animationNameList == null)
        {
            Debug.LogError("Animation list not set! : " + name);
            return;
        }
        for (int i = 0; i < animationNameList.Count; i++)
        {
            string animName = animationNameList[i];
            if (animName == string.Empty)
            {
                continue;
            }
            myAnimator.SetBool(animName, enable);
        }
    }

    /// <summary>
    /// Clears all bools, waits to the end of the frame so the animator sees them false, then sets
    /// only the requested one.
    /// </summary>
    public IEnumerator ChangeAnimationCo(string animName)
    {
        SetAllAnimation(false);
        yield return new WaitForEndOfFrame();
        if (myAnimator)
        {
            myAnimator.SetBool(animName, true);
        }
    }

    /// <summary>
    /// Returns true when the shield absorbs the hit. While the shield is active, relic, mobility,
    /// trap and obstacle hits are absorbed: they break a shield that only power can destroy, or
    /// else stagger the creature. Other hits pass through unless the total shield is up, which
    /// absorbs everything.
    /// </summary>
    public bool HitShield(LoF.HitData hData)
    {
        if (shieldParams.ShieldActive)
        {
            if (hData.isRelic || hData.isMobility || hData.source == "Trap" || hData.source == "Obstacle")
            {
                if (shieldParams.destroyOnlyByPower)
                {
                    AddBrokenShieldIcon();
                    DestroyShield();
                }
                else if (myAnimator)
                {
                    AddShieldIcon();
                    // On a shield that ignores damage over time, DoT hits are absorbed without the
                    // hit animation or a stagger.
                    if (shieldParams.ignoreDoT && !string.IsNullOrEmpty(hData.source) && hData.source.EndsWith("DoT"))
                    {
                        return true;
                    }
                    myAnimator.SetBool("ShieldHit", true);
                    if (hData.usingPushBack)
                    {
                        var direction = hData.hitPosition - tr.position;
                        direction.y = 0;
                        // Turns the creature to face the hit on the ground plane.
                        tr.forward = direction;
                    }
                    // A new hit restarts the stagger timer, and a pushback hit also restarts the
                    // shield-hit animation from its first frame.
                    if (ShieldStager != null)
                    {
                        StopCoroutine(ShieldStager);
                        if (hData.usingPushBack)
                        {
                            myAnimator.Play("Shield Hit", 0, 0);
                        }
                    }
                    ShieldStager = StartCoroutine(ShieldStagerCo());
                }
                return true;
            }
            else if (name.StartsWith("Enemy_Phase4"))
            {
                // This named creature plays a block animation for other hits, but the hit is still
                // not absorbed unless the total-shield check below holds.
                AddShieldIcon();
                myAnimator.Play("Block", 0, 0);
            }
        }

        if (shieldParams.totalShieldUntilBreaked)
        {
            AddShieldIcon();
            Play_NmeSound(11);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Adds a marker buff that does not stack and refreshes its duration when applied again. With
    /// onlyOnTotalShield, the icon is shown only while the total shield is up.
    /// </summary>
    public void AddShieldIcon(bool onlyOnTotalShield = false)
    {
        if (onlyOnTotalShield && !shieldParams.totalShieldUntilBreaked)
        {
            return;
        }
        AddBuff(new Nme_BuffItem_AddPrefabMarker("ShieldIcon", scr_MiscellaneousManager.Instance.iconShield, scr_MiscellaneousManager.Instance.iconShieldLenght), true, true);
    }

    /// <summary>
    /// Uses the same buff name as the shield icon but stacks, so it is added even when a shield
    /// icon is already present.
    /// </summary>
    public void AddBrokenShieldIcon()
    {
        AddBuff(new Nme_BuffItem_AddPrefabMarker("ShieldIcon", scr_MiscellaneousManager.Instance.iconBrokenShield, 1), false, false);
    }

    Coroutine ShieldStager = null;

    /// <summary>
    /// Interrupts the creature for staggerDelay, then clears the hit bool and the interruption.
    /// </summary>
    IEnumerator ShieldStagerCo()
    {
        SetInterrupted(true);
        yield return new WaitForSeconds(shieldParams.staggerDelay);
        myAnimator.SetBool("ShieldHit", false);
        ShieldStager = null;
        SetInterrupted(false);
    }

    /// <summary>
    /// Replays a hit that arrived before Start at the end of the frame; if the creature is still
    /// not initialized, the hit is deferred again.
    /// </summary>
    public IEnumerator ReceiveDamageLater(LoF.HitData hData)
    {
        yield return new WaitForEndOfFrame();
        ReceiveDamage(hData);
    }

    public override bool ReceiveDamage(LoF.HitData hData)
    {
        return ReceiveDamage(hData, false);
    }

    /// <summary>
    /// Returns true when the hit lands on health or the second bar, and false when it is blocked.
    /// The first block only logs, mirroring the checks below for debugging. opMode turns any hit
    /// into a 10000-damage special-impact hit.
    /// </summary>
    public bool ReceiveDamage(LoF.HitData hData, bool linkedDamage)
    {
        if (scr_DevManager.Instance.showDamage)
        {
            Debug.Log(name + " receive damage : " + hData.damage + " From " + hData.source);
            if (shieldParams.ShieldActive)
            {
                Debug.Log("shieldParams.ShieldActive");
            }
            else if (shieldParams.totalShieldUntilBreaked)
            {
                Debug.Log("shieldParams.totalShieldUntilBreaked");
            }
            else if (Dead)
            {
                Debug.Log("Dead");
            }
            else if (scr_DevManager.Instance.DontDamage)
            {
                Debug.Log("scr_DevManager.Instance.DontDamage");
            }
            else if (!initialized)
            {
                Debug.Log("!initialized");
            }
            else if (IsImmuneNoWeakness)
            {
                Debug.Log("IsImmuneNoWeakness");
            }
            else if (SuspendDamage)
            {
                Debug.Log("SuspendDamage");
            }
            else if (healthParameters.realSecondHealth > 0)
            {
                Debug.Log("healthParameters.realSecondHealth > 0");
            }
            else if (OnShadowWalk)
            {
                Debug.Log("OnShadowWalk");
            }
            else if (generalParameters.creatureType == LoF.creatureTypeEnum.ally)
            {
                Debug.Log("generalParameters.creatureType == creatureTypeEnum.ally");
            }
            else if (IsImmune && !immunityWeaknesses.Contains(hData.source))
            {
                Debug.Log("IsImmune && !immunityWeaknesses.Contains(" + hData.source + ")");
            }
            else if (hData.damage <= 0)
            {
                Debug.Log("hData.damage <= 0");
            }
            else
            {
                Debug.Log("Nothing blocks it");
            }
        }

        if (Dead)
        {
            return false;
        }

        if (scr_DevManager.Instance.DontDamage)
        {
            return false;
        }
        
        if (scr_DevManager.Instance.opMode)
        {
            hData.damage = 10000;
            hData.usingSpecialImpact = true;
        }
        
        if (!initialized)
        {
            StartCoroutine(ReceiveDamageLater(hData));
            return false;
        }

        // The linked creature is damaged before this creature's immunities are checked, so it
        // still takes the hit when this creature is immune.
        if (DmgLinkedTarget && !linkedDamage)
        {
            DmgLinkedTarget.ReceiveDamage(hData, true);
        }

        if (IsImmuneNoWeakness || (IsImmune && !immunityWeaknesses.Contains(hData.source)))
        {
            return false;
        }

        if (generalParameters.creatureType == LoF.creatureTypeEnum.ally)
        {
            return false;
        }

        if (OnShadowWalk)
        {
            return false;
        }

        // Power-type hits wipe the whole second bar at once and deal no further damage.
        if (healthParameters.useTwoHealthBar && healthParameters.realSecondHealth > 0)
        {
            if (hData.isRelic || hData.isMobility || hData.source == "Trap" || hData.source == "Obstacle")
            {
                healthParameters.realSecondHealth = 0;
                Destroy(healthParameters.secondHealthBar.gameObject);
                healthParameters.secondHealthBar = null;
                return false;
            }
        }

        if (HitShield(hData))
        {
            return false;
        }

        // SuspendDamage is checked after the shield, so a suspended creature with a shield still
        // gives shield feedback.
        if (SuspendDamage || Dead)
        {
            return false;
        }

        if (hData.usingPushBack)
        {
            StartCoroutine(DoPushBack(hData));
        }

        // ProcessRegen measures its regeneration delay from this last-hit time.
        healthParameters._LastHitTime = Time.time;

        PlayHurtSFX();

        StartCoroutine(GetVisuallyHit());

        // The second bar soaks damage first, and its overflow continues to main health through the
        // modified hData.
        if (healthParameters.useTwoHealthBar && healthParameters.secondHealthBar != null)
        {
            if (SecondLifeDamage(ref hData))
            {
                return true;
            }
        }

        // Measured before the damage for the one-shot kill stat. A hit that breaks the second bar
        // and then kills still counts if main health was full.
        bool wasAtMaxHealth = healthParameters.realHealth == MaxHealth;

        healthParameters.realHealth -= hData.damage;

        if (healthParameters.healthBar && !healthParameters.healthBar.Equals(null))
        {
            healthParameters.healthBar.SetBar(healthParameters.realHealth / MaxHealth);
        }

        if (scr_DevManager.Instance.showDamage)
        {
            Debug.Log("Final Damage : " + hData.damage);
        }

        if (healthParameters.realHealth > 0)
        {
            return true;
        }
        // Health is clamped to zero before death, so the stored value is never negative.
        healthParameters.realHealth = 0;
        NMEDeath(hData.usingExplosvieDeath, hData);
        
        if (wasAtMaxHealth && generalParameters.creatureType != LoF.creatureTypeEnum.ally && !deathParameters.dontSendStats)
        {
            scr_StatsManager.Instance.AddStat("CreatureKilledOneShot_Any");
            scr_StatsManager.Instance.AddStat("CreatureKilledOneShot_" + GetNmeID());
        }
        return true;
    }

    private bool _VisuallyGettingHit = false;

    /// <summary>
    /// Tints all cached renderers red for 0.2 s, then white, and blocks new flashes for another 0.1
    /// s. Reading .material gives each renderer its own material instance.
    /// </summary>
    private IEnumerator GetVisuallyHit()
    {
        if (_VisuallyGettingHit)
        {
            yield break;
        }
        _VisuallyGettingHit = true;
        for (int i = 0; i < MyMeshRenderer.Count; i++)
        {
            if (MyMeshRenderer[i])
            {
                MyMeshRenderer[i].material.SetColor("_Color", Color.red);
            }
        }
        yield return new WaitForSeconds(0.2f);
        for (int i = 0; i < MyMeshRenderer.Count; i++)
        {
            if (MyMeshRenderer[i])
            {
                MyMeshRenderer[i].material.SetColor("_Color", Color.white);
            }
        }
        yield return new WaitForSeconds(0.1f);
        _VisuallyGettingHit = false;
    }

    /// <summary>
    /// Returns true while the second bar survives. When it breaks, the overflow becomes the new
    /// damage; example: 30 left and a 50 hit leave -20, so main health takes 20.
    /// </summary>
    bool SecondLifeDamage(ref LoF.HitData hData)
    {
        healthParameters.realSecondHealth -= hData.damage;

        if (healthParameters.realSecondHealth > 0)
        {
            healthParameters.secondHealthBar.SetBar(healthParameters.realSecondHealth / SecondMaxHealth);
            return true;
        }
        NGUITools.Destroy(healthParameters.secondHealthBar.gameObject);
        healthParameters.secondHealthBar = null;

        hData.damage = healthParameters.realSecondHealth * -1;
        return false;
    }

    /// <summary>
    /// Hides the shield parts and disables their colliders, then releases the debris objects:
    /// activated, reparented to the creature's parent so they outlive it, pushed by a random
    /// explosion force, and put on the ragdoll layer. Both shield flags are cleared.
    /// </summary>
    void DestroyShield()
    {
        for (int i = 0; i < shieldParams.shieldObjectsToDesactivate.Length; i++)
        {
            var go = shieldParams.shieldObjectsToDesactivate[i];
            if (go == null)
            {
                continue;
            }
            var collider = go.GetComponent<Collider>();
            if (collider)
            {
                collider.enabled = false;
            }
            go.SetActive(false);
        }

        for (int i = 0; i < shieldParams.shieldObjectsToActivate.Length; i++)
        {
            var go = shieldParams.shieldObjectsToActivate[i];
            if (go != null)
            {
                go.SetActive(true);
                go.transform.parent = tr.parent;
                if (shieldParams.useExplosionForceOnShield)
                {
                    float force = UnityEngine.Random.Range(shieldParams.minForceOnShield, shieldParams.maxForceOnShield);
                    float upwardsmodifier = UnityEngine.Random.Range(shieldParams.minUpwardForceOnShield, shieldParams.maxUpwardForceOnShield);
                    foreach (Rigidbody rig in go.GetComponentsInChildren<Rigidbody>())
                    {
                        rig.AddExplosionForce(force, tr.position, 5f, upwardsmodifier);
                        rig.isKinematic = false;
                    }
                }
                go.layer = LoF.Layer.Ragdoll;
                if (scr_GameManager.Instance.inTutorial == LoF.InTutorialEnum.ControlsTutorial && name.Contains("Phase4"))
                {
                    scr_TutorialManager.Instance.phase5Shield.Add(go);
                }
            }
        }
        LoF_AudioUtilities.PlaySFX(audioParams.specialAbilities1, false);
        shieldParams.ShieldActive = false;
        shieldParams.totalShieldUntilBreaked = false;
    }

    /// <summary>
    /// Takes effect only while the regular shield is active; the total shield makes HitShield
    /// absorb every hit.
    /// </summary>
    private void ActiveTotalShield()
    {
        if (!shieldParams.ShieldActive)
        {
            return;
        }
        shieldParams.totalShieldUntilBreaked = true;
    }

    private void DesactiveTotalShield()
    {
        if (!shieldParams.ShieldActive)
        {
            return;
        }
        shieldParams.totalShieldUntilBreaked = false;
    }

    /// <summary>
    /// Contains no wait, so it runs to completion when started. It skips immovable creatures and
    /// frozen stunned ones. It uses the hit's own pushback, else the special or standard default,
    /// with the heavy force range for heavy creatures. It sets direction away from the hit point on
    /// the ground plane.
    /// </summary>
    IEnumerator DoPushBack(LoF.HitData hData)
    {
        if (generalParameters.pushbackType == LoF.creaturePushbackType.immovable)
        {
            yield break;
        }
        if (Stunned && IsFrozen())
        {
            yield break;
        }

        scr_Pushback pushback = hData.pushback ?? (hData.usingSpecialImpact ? scr_MiscellaneousManager.Instance.specialPushback : scr_MiscellaneousManager.Instance.standardPushback);

        var iteAmount = pushback.duration;

        float pushBackForce = (generalParameters.pushbackType == LoF.creaturePushbackType.normal) ?
                                                        UnityEngine.Random.Range(pushback.minimumForceOnNormal, pushback.maximumForceOnNormal) :
                                                        UnityEngine.Random.Range(pushback.minimumForceOnHeavy, pushback.maximumForceOnHeavy);

        if (iteAmount == 0 || pushBackForce <= 0.0001f)
        {
            yield break;
        }

        // The duration counts fixed steps. Example: 10 steps of 0.02 s stun the creature for 0.2
        // s.
        ActivePushbackStun(true, iteAmount * Time.fixedDeltaTime);
        PushbackForce = pushBackForce;

        Vector3 dir = tr.position - hData.hitPosition;
        dir.y = 0;
        dir = dir.normalized;
        direction = (pushBackForce) * (dir);

        scr_StatsManager.Instance.AddStat("CreaturePushedBackBy_Any");
        scr_StatsManager.Instance.AddStat("CreaturePushedBackBy_" + hData.source);

    }

    /// <summary>
    /// Requires a rigidbody; without one the pushback direction is still set but no stun starts.
    /// </summary>
    private void ActivePushbackStun(bool enable, float stunDelai)
    {
        if (rigid)
        {
            PushbackStunned = enable;
            PushbackStunTimer = 0;
            PushbackStunDelay = stunDelai;
        }
    }

    /// <summary>
    /// A call during an active suspension is ignored, so the window is not extended.
    /// </summary>
    public virtual void SuspendDamageFor(float delai)
    {
        if (SuspendDamage)
        {
            return;
        }
        SuspendDamage = true;
        StartCoroutine(ResetDamage(delai));
    }

    IEnumerator ResetDamage(float delai)
    {
        yield return new WaitForSeconds(delai);
        SuspendDamage = false;
    }

    /// <summary>
    /// Shared cleanup for both dying and being destroyed alive: leave the shared list, the frame
    /// slots and the indicator, and stop looping sounds.
    /// </summary>
    private void OnDeath()
    {
        NmeOnList(false);
        RemoveFromOpti();
        RemoveIndicator();
        for (int i = 0; i < 12; i++)
        {
            Stop_NmeSound(i);
        }
    }

    /// <summary>
    /// Runs once: Dead is set right after cleanup, so calls made again from buffs or callbacks
    /// return at once. Order: stats, tutorial, buffs and markers, global effects, last-hit
    /// handling, callbacks and score, owned objects, shield, sound, effects, camera, ragdoll or
    /// death animation, and loot.
    /// </summary>
    public virtual void NMEDeath(bool explosiveDeath, LoF.HitData hitData)
    {
        if (Dead)
        {
            return;
        }
        OnDeath();

        bool lastHit = hitData.usingSpecialImpact;
        Dead = true;
        SendDeathStats(hitData);

        ProcessInTutorialDeath(hitData);

        if (healthParameters.healthBar)
        {
            healthParameters.healthBar.gameObject.SetActive(false);
        }

        // A reserved dead point is handed back so other creatures can use it.
        if (securedDead != null)
        {
            securedDead.Free();
            scr_GOList.Instance.deadList.Add(securedDead);
        }

        // A Hunted buff makes the death count as a last hit even without a special impact.
        // Ending a buff removes it (and the buffs it owns) from buffList, so the first one is
        // ended until none is left.
        while (buffParameters.buffList.Count > 0)
        {
            if (buffParameters.buffList[0].buffType == LoF.nmeBuffTypeEnum.Hunted)
            {
                lastHit = true;
            }
            buffParameters.buffList[0].EndBuff(this);
        }

        foreach (var markers in _Markers.Values)
        {
            Destroy(markers);
        }
        foreach (var bomb in _BombMarkers)
        {
            Destroy(bomb);
        }

        // When this creature type dies, the avatar regains its powers unless another creature of
        // the same name still holds them through its buff.
        if (name == "Enemy_ID_015")
        {
            bool avatarStillPowered = false;
            foreach (var v in scr_GOList.Instance.nmes)
            {
                if (v == this)
                    continue;
                if (v.name != "Enemy_ID_015")
                    continue;
                if (v.FindBuffByType<Nme_BuffItem_HaveAvatarPower>() != null)
                {
                    avatarStillPowered = true;
                    break;
                }
            }
            if (!avatarStillPowered)
            {
                scr_GOList.Instance.GetCurrentAvatarScript().RegainPowers();
            }
        }

        // Only the four sources listed in CheckIfSourceCanGenerateDeathCloud create the cloud, and
        // only while that power is active.
        if (scr_PowerInfoManager.instance.attack.deathCloud.IsActive && CheckIfSourceCanGenerateDeathCloud(hitData.source))
        {
            scr_PowerInfoManager.instance.attack.deathCloud.CreateCloud(this);
        }

        if (lastHit)
        {
            scr_GOList.Instance.GetCurrentAvatarScript().OnLastHit();
        }

        onDie(this, lastHit);

        scr_ScoreManager.instance.EnemyDead(this, lastHit);

        if (DestroyOwnedAssetOnDeath)
        {
            foreach (var go in MyCurrentOwnedAsset)
            {
                if (go)
                {
                    Destroy(go);
                }
            }
        }

        DesactivatePartOnDeath();

        if (shieldParams.ShieldActive)
        {
            DestroyShield();
        }

        if (myAggroZone)
        {
            myAggroZone.RemoveMeFromList(gameObject);
        }

        // Index 4 plays the last-hit death sound only when that sound has an asset; index 3 is the
        // basic death sound. Stop_NmeSound ignores 3 and 4, so the stop loop below leaves them
        // playing.
        Play_NmeSound(lastHit && audioParams.deathLasthit.eventAsset != null ? 4 : 3);

        for (int i = 0; i < 12; i++)
        {
            Stop_NmeSound(i);
        }

        if (deathParameters.useDeathFX && deathParameters.normalDFX)
        {
            var position = tr.position;
            position.y += deathParameters.normalDeathFxHeight;
            scr_Pooler.instance.InstantiateFXFromPool(deathParameters.normalDFX, position, tr.rotation, tr.parent, deathParameters.normalDeathFxDuration, false);
        }

        scr_GOList.Instance.GetCameraScript().ShakeCam(explosiveDeath);

        // The returned object, if any, receives the explosion force below.
        GameObject ragdoll = SpawnRagdoll();

        // The force is applied when the hit pushes back or a minimum death force is configured.
        if (hitData.usingPushBack || deathParameters.explosionForceMinimum > 0)
        {
            StartCoroutine(CreateExplosionForce(ragdoll, hitData, lastHit));
        }
        TrySpawnLoot(lastHit);
    }

    /// <summary>
    /// The cloud's own source and missing sources return false; only four basic and lightning
    /// sources return true.
    /// </summary>
    bool CheckIfSourceCanGenerateDeathCloud(string source)
    {
        if (string.IsNullOrEmpty(source)) { return false; }
        if (source == "SpiritCloud") { return false; }
        if (source == "BasicAttack") { return true; }
        if (source == "BasicAttackChargedShot") { return true; }
        if (source == "BasicAttackPower") { return true; }
        if (source == "LightningStrike") { return true; }

        return false;
    }

    /// <summary>
    /// No loot drops when dontDropLoop is set or during the controls tutorial.
    /// </summary>
    public void TrySpawnLoot(bool lastHit)
    {
        if (!deathParameters.dontDropLoop && scr_GameManager.Instance.inTutorial != LoF.InTutorialEnum.ControlsTutorial)
        {
            scr_LootManager.instance.SpawnNMELoot(generalParameters.creatureType, lastHit, tr.position, generalParameters.realCreatureType == LoF.creatureTypeEnum.miniboss, generalParameters.DropGoldenLoot);
        }
    }

    /// <summary>
    /// With maxRagdoll at zero, ragdoll creatures leave only a dead point and are destroyed.
    /// Kinetic ragdolls turn this object into the ragdoll. Prefab ragdolls replace the creature and
    /// are returned unless they are animated. Other creatures play the death animation, may get a
    /// timed destroy, and lose this component after 2.5 s.
    /// </summary>
    GameObject SpawnRagdoll()
    {
        if (scr_MiscellaneousManager.Instance.maxRagdoll == 0)
        {
            if (deathParameters.useKineticRagdollSystem || deathParameters.useRagdoll)
            {
                scr_GOList.Instance.deadList.Add(new LoF.deadPoint(this));
                Disappear();
                SelfDestroy();
                return null;
            }
        }

        if (deathParameters.useKineticRagdollSystem)
        {
            TurnToRagdoll();
            return gameObject;
        }

        if (deathParameters.useRagdoll && deathParameters.ragdoll)
        {
            Disappear();
            GameObject ragdollGO = (GameObject)Instantiate(deathParameters.ragdoll, tr.position, tr.rotation);
            ragdollGO.transform.parent = transform.parent;
            SelfDestroy();
            return deathParameters.animatedRagdoll ? null : ragdollGO;
        }
        scr_GOList.Instance.deadList.Add(new LoF.deadPoint(this));

        if (iAmMomito)
        {
            return gameObject;
        }
        if (!myAnimator)
        {
            return null;
        }
        else
        {
            myAnimator.SetBool("Death", true);

            if (Math.Abs(deathParameters.destroyIn) > 0.01f)
            {
                Destroy(gameObject, deathParameters.destroyIn);
            }
            StartCoroutine(DesactiveMySelf());
        }
        return null;
    }

    private void MomitoDeath()
    {
    }

    /// <summary>
    /// Nothing happens outside tutorials. A kill without special impact fires the failed effect
    /// when the last-hit tutorial manager exists, and in the controls tutorial every kill counts
    /// toward the phase.
    /// </summary>
    static void ProcessInTutorialDeath(LoF.HitData hitData)
    {
        if (scr_GameManager.Instance.inTutorial == LoF.InTutorialEnum.NotInTutorial)
        {
            return;
        }

        if (!hitData.usingSpecialImpact && scr_LastHit_Tutorial_Manager.Instance != null)
        {
            scr_LastHit_Tutorial_Manager.Instance.FireFailedFx();
        }

        if (scr_GameManager.Instance.inTutorial == LoF.InTutorialEnum.ControlsTutorial)
        {
            scr_TutorialManager.Instance.amountOfNmesKilledThisPhase++;
        }
    }

    #region Helper

    /// <summary>
    /// Minibosses are identified by level rather than by name. Example: levelIndex 3 gives "003".
    /// </summary>
    public string GetNmeID()
    {
        if (generalParameters.creatureType == LoF.creatureTypeEnum.miniboss)
        {
            return "00" + scr_GameManager.levelIndex;
        }
        else
        {
            return GetRealNmeID();
        }
    }

    /// <summary>
    /// Takes the text after the last "ID_", dropping a trailing seven-character suffix when the
    /// name contains "(". Example: "Enemy_ID_015(Clone)" starts at 9 with length 19 − 8 − 7 − 1 =
    /// 3, giving "015".
    /// </summary>
    public string GetRealNmeID()
    {
        var idIndex = name.LastIndexOf("ID_");
        var endIndex = name.IndexOf('(') == -1 ? 0 : 7;
        var nmeId = name.Substring(idIndex + 3, name.Length - (idIndex + 2) - endIndex - 1);
        return nmeId;
    }

    /// <summary>
    /// Allies send nothing. Resurrected kills are counted even when dontSendStats is set, but every
    /// other stat is skipped in that case.
    /// </summary>
    private void SendDeathStats(LoF.HitData hitData)
    {
        if (generalParameters.creatureType == LoF.creatureTypeEnum.ally) { return; }

        var creatureId = GetNmeID();
        if (IsRessurected)
        {
            scr_StatsManager.Instance.AddStat("CreatureKilled_Resurected_" + creatureId);
        }

        if (deathParameters.dontSendStats)
        {
            return;
        }
        var isMiniBoss = generalParameters.creatureType == LoF.creatureTypeEnum.miniboss;
        var isEliteLol = generalParameters.creatureType == LoF.creatureTypeEnum.sergeant;
        var currentAvatar = scr_GOList.Instance.GetCurrentAvatarScript();
        scr_StatsManager.Instance.AddStat("SteamStats_AnyCreatureKilled");
        scr_StatsManager.Instance.AddStat("AnyCreatureKilled");
        scr_StatsManager.Instance.AddStat("CreatureKilled_" + creatureId);
        scr_StatsManager.Instance.AddStat("InARow_AnyCreatureKilled_Hurt");

        // A special-impact hit counts as a last hit for these stats.
        if (hitData.usingSpecialImpact)
        {
            scr_StatsManager.Instance.AddStat("SteamStats_LastHit");
            scr_StatsManager.Instance.AddStat("LastHit");
            if (scr_StatsManager.Instance.GetStat("CurrentRelic", LoF.achievementPeriod.Playthrough, LoF.CharacterEnum.All) != -1)
            {
                scr_StatsManager.Instance.AddStat("LastHitWithoutBasicGlyphEquipped");
            }
            if(isMiniBoss)
            {
                scr_StatsManager.Instance.AddStat("LastHitOnSpecificCreature_Miniboss" + GetNmeID());
            }
            else
            {
                if (isEliteLol)
                {
                    scr_StatsManager.Instance.AddStat("LastHitElite");
                }
                scr_StatsManager.Instance.AddStat("LastHitOnSpecificCreature_" + GetNmeID());
            }
        }
        else
        {
            scr_StatsManager.Instance.AddStat("RegularKill");
        }

        // On the hardcore difficulty, every miniboss kill goes to one fixed stat name instead of a
        // per-creature one.
        if(scr_GameManager.Instance.currentDifficulty == Difficulty.HardcoreMode)
        {
            if(isMiniBoss)
            {
                scr_StatsManager.Instance.AddStat("CreatureKilledAtHard_MB_002");
            }
            else
            {
                scr_StatsManager.Instance.AddStat("CreatureKilledAtHard_" + creatureId);
            }
            scr_StatsManager.Instance.AddStat("CreatureKilledAtHard_Any");
        }

        if (!String.IsNullOrEmpty(hitData.source))
        {
            scr_StatsManager.Instance.AddStat("CreatureKilledBy_"+ hitData.source);

            if (scr_GameManager.Instance.currentDifficulty == Difficulty.HardcoreMode)
            {
                scr_StatsManager.Instance.AddStat("CreatureKilledAtHardBy_" + hitData.source);
                if(hitData.source == "Trap" || hitData.source == "Obstacle")
                {
                    scr_StatsManager.Instance.AddStat("CreatureKilledAtHardBy_ObstacleAndTrap");
                }
            }

            if (hitData.source == "Trap" || hitData.source == "Obstacle")
            {
                scr_StatsManager.Instance.AddStat("CreatureKilledBy_ObstacleAndTrap");
            }

            if (isEliteLol)
            {
                scr_StatsManager.Instance.AddStat("AnyCreatureEliteKilledBy_" + hitData.source);
            }
            if(hitData.source == "Retribution")
            {
                scr_StatsManager.Instance.AddStat("CreatureKilledWithPower_Retribution");
            }
            if (hitData.source == "ReturningBoomerang")
            {
                scr_StatsManager.Instance.AddStat("CreatureKilledByReturningBoomerang_" + creatureId);
            }
            if (hitData.source == "ReturningBoomerang" || hitData.source == "Boomerang")
            {
                if(isMiniBoss)
                {
                    scr_StatsManager.Instance.AddStat("CreatureKilledByBoomerang_Miniboss" + creatureId);
                }
                else
                {
                    scr_StatsManager.Instance.AddStat("CreatureKilledByBoomerang_" + creatureId);
                }
            }
            if (hitData.source.EndsWith("_MukaiReflectedProjectile"))
            {
                scr_StatsManager.Instance.AddStat("CreatureKilledBy_ReflectedProjectile");
                if (isEliteLol)
                {
                    scr_StatsManager.Instance.AddStat("CreatureKilledByReflectedProjectile_AnyElite");
                }
                if (isMiniBoss)
                {
                    scr_StatsManager.Instance.AddStat("CreatureKilledByReflectedProjectile_Miniboss" + creatureId);
                    scr_StatsManager.Instance.AddStat("MinibossKilledBy_ReflectedProjectile");
                }
                else
                {
                    scr_StatsManager.Instance.AddStat("CreatureKilledByReflectedProjectile_" + creatureId);
                }
            }
            if (hitData.source.StartsWith("BasicAttack") || hitData.source == "LightningStrike" || hitData.source == "SpiritCloud")
            {
                scr_StatsManager.Instance.AddStat("CreatureKilledWithBasicAttack_Any");
                if (isEliteLol)
                {
                    scr_StatsManager.Instance.AddStat("CreatureKilledWithBasicAttack_AnyElite");
                }
                if (isMiniBoss)
                {
                    scr_StatsManager.Instance.AddStat("CreatureKilledWithBasicAttack_Miniboss" + creatureId);
                }
                else
                {
                    scr_StatsManager.Instance.AddStat("CreatureKilledWithBasicAttack_" + creatureId);
                }

                if (scr_PowerInfoManager.instance.mobility.timeSlowAmplifier.IsAmplifierAlive)
                {
                    scr_StatsManager.Instance.AddStat("AnyCreatureKilledWithMobility");
                }
            }

            if (hitData.source == "ExplosiveShield")
            {
                scr_StatsManager.Instance.AddStat("CreatureKilledWithExplosiveShield_Any");
                if (isMiniBoss)
                {
                    scr_StatsManager.Instance.AddStat("CreatureKilledWithExplosiveShield_Miniboss" + creatureId);
                }
                else
                {
                    scr_StatsManager.Instance.AddStat("CreatureKilledWithExplosiveShield_" + creatureId);
                }
            }
        }

        if (hitData.isMobility)
        {
            scr_StatsManager.Instance.AddStat("AnyCreatureKilledWithMobility");
            if (isMiniBoss)
            {
                scr_StatsManager.Instance.AddStat("CreatureKilledWithMobility_Miniboss" + creatureId);
            }
            else
            {
                scr_StatsManager.Instance.AddStat("CreatureKilledWithMobility_" + creatureId);
            }
        }

        if (scr_PowerInfoManager.instance.mobility.onTimeSlow)
        {
            scr_StatsManager.Instance.AddStat("AnyCreatureKilledWhile_TimeWalk");
            scr_StatsManager.Instance.AddStat("CreatureKilledWhileInTimeWalk_" + creatureId);
        }

        if (hitData.source == "BaseRelicAttack")
        {
            scr_StatsManager.Instance.AddStat("CreatureKillWithShadowBolt_" + creatureId);
        }

        if (hitData.source == "RelicGrenade")
        {
            scr_StatsManager.Instance.AddStat("CreatureKillWithGrenade_" + creatureId);
        }

        if (isMiniBoss)
        {
            scr_StatsManager.Instance.AddStat("AnyMiniBossKilled");
            scr_StatsManager.Instance.AddStat("MiniBossKilled_" + creatureId);
            if (!string.IsNullOrEmpty(hitData.source))
            {
                scr_StatsManager.Instance.AddStat("MinibossKilledBy_" + hitData.source);
            }
            if (Stunned)
            {
                scr_StatsManager.Instance.AddStat("MinibossKilledWhile_Stunned");
            }
            if (scr_PowerInfoManager.instance.mobility.onTimeSlow)
            {
                scr_StatsManager.Instance.AddStat("MinibossKilledWhile_TimeWalk");
            }
            if (GetBuff("MaskChainStun") != null)
            {
                scr_StatsManager.Instance.AddStat("MinibossKilledWhile_SpiritLink");
            }
            if (IsAffectedByDebuff())
            {
                scr_StatsManager.Instance.AddStat("MinibossKilledWhileDebuff_Any");
                scr_StatsManager.Instance.AddStat("MinibossKilledWhileDebuff_" + creatureId);
            }
            if (currentAvatar.IsInvisibleForBait())
            {
                scr_StatsManager.Instance.AddStat("MinibossKilledWhile_Invisible");
            }
            if (creatureId == "003")
            {
                if (!String.IsNullOrEmpty(hitData.source))
                {
                    scr_StatsManager.Instance.AddStat("MiniBoss003KilledWith_" + hitData.source);
                }
                if (Stunned)
                {
                    scr_StatsManager.Instance.AddStat("MiniBoss003KilledWhileStunned");
                }
                if (buffParameters.buffList.Count > 0)
                {
                    scr_StatsManager.Instance.AddStat("MiniBoss003KilledWhileBuffed");
                }
            }
        }
        else
        {
            if (isEliteLol)
            {
                scr_StatsManager.Instance.AddStat("CreatureEliteKilled");
                scr_StatsManager.Instance.AddStat("InARow_EliteKilled_Overheating");
                if (!string.IsNullOrEmpty(hitData.source))
                {
                    scr_StatsManager.Instance.AddStat("CreatureEliteKilledBy_" + hitData.source);
                }
            }
            // Kills of creature 006 extend a streak, and any other non-miniboss kill resets that
            // streak to zero.
            if (creatureId == "006")
            {
                scr_StatsManager.Instance.AddStat("InARow_StalkerKill_OtherKill");
            }
            else
            {
                scr_StatsManager.Instance.SetStat("InARow_StalkerKill_OtherKill", 0, StatOverride.KeepNew);
            }
        }

        // Sliding one-second window. Example: kills at 10.0, 10.4, 10.9 and 11.2 drop 10.0 and
        // report 3.
        while (s_timeOfLastCreatureKilled.Count > 0 && Time.time - s_timeOfLastCreatureKilled.Peek() > 1.0f)
        {
            s_timeOfLastCreatureKilled.Dequeue();
        }
        s_timeOfLastCreatureKilled.Enqueue(Time.time);
        scr_StatsManager.Instance.SetStat("CreatureKilledAtOnce", s_timeOfLastCreatureKilled.Count, StatOverride.KeepNew);
        if (creatureId == "013" || creatureId == "013_Elite")
        {
            scr_StatsManager.Instance.AddStat("InARow_Cultist_Damage");
        }
        if (creatureId == "014" || creatureId == "014_Elite")
        {
            scr_StatsManager.Instance.AddStat("InARow_Artifact_Damage");
            scr_StatsManager.Instance.AddStat("CreatureKilled_Artifact");
        }
        if (creatureId == "012" || creatureId == "012_Elite" || creatureId == "012v2" || creatureId == "012v2_Elite" || creatureId == "012v2_Elite")
        {
            scr_StatsManager.Instance.AddStat("InARow_Artifact_Damage");
            scr_StatsManager.Instance.AddStat("CreatureKilled_NeedleHead");
        }
        if (creatureId == "018" || creatureId == "018v2" || creatureId == "018_Elite" || (isMiniBoss && creatureId == "002"))
        {
            scr_StatsManager.Instance.AddStat("InARow_Snake_Acid");
        }
        if (creatureId == "012" || creatureId == "012v2" || creatureId == "012_Elite" || creatureId == "012v2_Elite" || (isMiniBoss && creatureId == "002"))
        {
            scr_StatsManager.Instance.AddStat("InARow_NeedleHead_Damage");
        }

        // The cast holds because the current character is checked first.
        if (scr_GOList.Instance.currentCharacter == LoF.CharacterEnum.BigMo)
        {
            var bigmo = (scr_Avatar_BigMo)currentAvatar;
            if (bigmo.IsOverHeating)
            {
                scr_StatsManager.Instance.AddStat("AnyCreatureKilledWhileOverheating");
            }
        }
        if (currentAvatar.IsInvisibleForBait())
        {
            scr_StatsManager.Instance.AddStat("AnyCreatureKilledWhile_Invisible");
        }
        if (currentAvatar.IsInDamagingAura)
        {
            scr_StatsManager.Instance.AddStat("AnyCreatureKilledWhile_InDamagingAura");
        }
        if (GetBuff("DmgThroughLink") != null)
        {
            scr_StatsManager.Instance.AddStat("AnyCreatureKilledWhile_Shadowbind");
            if (isEliteLol)
            {
                scr_StatsManager.Instance.AddStat("AnyEliteKilledWhile_Shadowbind");
            }
        }
        if (GetBuff("MaskChainStun") != null)
        {
            scr_StatsManager.Instance.AddStat("AnyCreatureKilledWhile_SpiritLink");
            if (isEliteLol)
            {
                scr_StatsManager.Instance.AddStat("AnyEliteKilledWhile_SpiritLink");
            }
        }
        if (IsAffectedByDebuff())
        {
            scr_StatsManager.Instance.AddStat("AnyCreatureKilledWhile_Debuff");
        }
        if (scr_StatsManager.Instance.GetStat("CurrentRelic", LoF.achievementPeriod.Playthrough, LoF.CharacterEnum.All) >= 0)
        {
            scr_StatsManager.Instance.AddStat("AnyCreatureKilledWhile_NoBasicGlyph");
        }
    }

    /// <summary>
    /// True when any buff reports itself as a debuff; used by the stats and by the boss
    /// crowd-control timer.
    /// </summary>
    bool IsAffectedByDebuff()
    {
        for (int i = 0; i < buffParameters.buffList.Count; i++)
        {
            if (buffParameters.buffList[i].IsDebuff())
            {
                return true;
            }
        }
        return false;
    }

    private void Disappear()
    {
    }


    /// <summary>
    /// Part A is destroyed and part B is only deactivated.
    /// </summary>
    void DesactivatePartOnDeath()
    {
        if (deathParameters.toDesactivateWhenDie_A)
        {
            Destroy(deathParameters.toDesactivateWhenDie_A);
        }
        if (deathParameters.toDesactivateWhenDie_B)
        {
            deathParameters.toDesactivateWhenDie_B.SetActive(false);
        }
    }

    /// <summary>
    /// Disables the root capsules at once, then removes this component, not the GameObject, after
    /// 2.5 s; the object itself goes only through the timed destroy when destroyIn is set.
    /// </summary>
    IEnumerator DesactiveMySelf()
    {
        foreach (CapsuleCollider col in GetComponents<CapsuleCollider>())
        {
            col.enabled = false;
        }
        yield return new WaitForSeconds(2.5f);
        Destroy(this);
    }
    #endregion

    /// <summary>
    /// Puts the animator into idle, interrupts, and removes this component, which runs OnDestroy's
    /// cleanup and unsubscribes from the avatar.
    /// </summary>
    public void AvatarDied()
    {
        if (myAnimator)
        {
            SetAllAnimation(false);
            myAnimator.SetBool("Idle", true);
            myAnimator.Play("Idle");
        }
        SetInterrupted(true);
        Destroy(this);
    }
    #region If ragdoll CreateExplosionForce

    /// <summary>
    /// Waits to the end of the frame so a freshly spawned or converted ragdoll is ready. The force
    /// is random in the ragdoll range and at least explosionForceMinimum, and exactly that minimum
    /// when the hit had no pushback. A zero hit position is replaced by a point in front of and
    /// above the creature.
    /// </summary>
    private IEnumerator CreateExplosionForce(GameObject ragdoll, LoF.HitData hitData, bool lastHit)
    {
        yield return new WaitForEndOfFrame();

        if (ragdoll == null)
        {
            yield break;
        }

        var ragScr = ragdoll.GetComponent<scr_Ragdoll>();
        if (!ragScr && !iAmMomito)
        {
            yield break;
        }

        scr_Pushback pushback = hitData.pushback ?? (lastHit ? scr_MiscellaneousManager.Instance.specialPushback : scr_MiscellaneousManager.Instance.standardPushback);

        float force = UnityEngine.Random.Range(pushback.minimumForceRagdoll, pushback.maximumForceRagdoll);

        force = Mathf.Max(force, deathParameters.explosionForceMinimum);
        if (!hitData.usingPushBack)
        {
            force = deathParameters.explosionForceMinimum;
        }

        if (scr_DevManager.Instance.showDamage)
        {
            Debug.Log("Explosion Force on " + name + " : " + force);
        }

        onDiePushback(hitData, force);

        var hitPos = hitData.hitPosition;
        if (hitPos == Vector3.zero)
        {
            hitPos = tr.position + tr.forward * 0.5f + tr.up * 0.5f;
        }

        hitPos += new Vector3(0, deathParameters.explosionHeightAdded, 0);

        // This body pushes each child rigidbody with half the force as a direct velocity change.
        if (iAmMomito)
        {
            force = force * 0.5f;
            var rigids = GetComponentsInChildren<Rigidbody>();
            foreach (var rb in rigids)
            {
                rb.AddExplosionForce(force, hitPos, 0f, 0.25f, ForceMode.VelocityChange);
            }
        }
        else
        {
            ragScr.TakeExplosionForce(hitPos, force);
        }
    }

    /// <summary>
    /// Disables every cached capsule at once, then destroys the GameObject 0.05 s later.
    /// </summary>
    void SelfDestroy()
    {
        StartCoroutine(DestroyCo());
    }

    IEnumerator DestroyCo()
    {
        for (int i = 0; i < allColliders.Length; i++)
        {
            allColliders[i].enabled = false;
        }
        yield return new WaitForSeconds(.05f);
        Destroy(gameObject);
    }

    /// <summary>
    /// Stops the creature's own physics and logic and hands control to the ragdoll component.
    /// Renderers and deathMaterials are paired by index, so deathMaterials needs at least as many
    /// entries.
    /// </summary>
    void TurnToRagdoll()
    {
        myAnimator.enabled = false;
        SetInterrupted(true);
        for (int i = 0; i < myCapsuleColliders.Length; i++)
        {
            myCapsuleColliders[i].enabled = false;
        }
        rigid.velocity = Vector3.zero;
        rigid.isKinematic = true;
        var sms = GetComponent<Pathfinding.SimpleSmoothModifier>();
        if (sms)
        {
            sms.enabled = false;
        }
        for (int i = 0; i < behaviorList.Count; i++)
        {
            behaviorList[i].enabled = false;
        }
        deathParameters.ragdollComponent.enabled = true;
        deathParameters.ragdollComponent.EnableRagdoll(true);

        gameObject.layer = LoF.Layer.Ragdoll;
        gameObject.tag = "Untagged";

        for (int i = 0; i < deathParameters.renderers.Count; i++)
        {
            deathParameters.renderers[i].material = deathParameters.deathMaterials[i];
        }
    }

    IEnumerator destroyRigid()
    {
        while (!rigid.IsSleeping())
        {
            yield return null;
        }
        enabled = false;
    }

    #endregion
    #region Damage creature
    /// <summary>
    /// The avatar is looked up on the collided object or any parent, a bait only on the object
    /// itself. A bait gets a plain hit with no amount. The impact effect needs a successful avatar
    /// hit, while the material flash happens either way.
    /// </summary>
    public void DamageByCollision(GameObject collided)
    {
        var avatarComponent = collided.GetComponentInParent<scr_Avatar>();
        if (!avatarComponent)
        {
            var baitComponent = collided.GetComponent<scr_BaitClone>();
            if (!baitComponent)
            {
                return;
            }

            Play_NmeSound(1);

            baitComponent.ReceiveDamage();
            return;
        }
        
        Play_NmeSound(1);

        bool successfulHit = avatarComponent.ReceiveDamage(generalParameters.MeleeDamageDealed + BonusDamage, name, this);

        if (successfulHit && movingParameters.useImpactFxOnDamageByCollision)
        {
            var fxPosition = avatarComponent.transform.position + new Vector3(0, movingParameters.impactHeightForDamageByCollision, 0);
            scr_Pooler.instance.InstantiateFXFromPool(movingParameters.impactFxForDamageByCollision, fxPosition, Quaternion.identity, null);
        }

        if (movingParameters.damageByColliderChangeMaterial)
        {
            StartCoroutine(ChangeMaterialFor(movingParameters.damageByColliderChangeMaterialMaterial, movingParameters.damageByColliderChangeMaterialTime));
        }
    }

    /// <summary>
    /// The first renderer's current material is saved into RegularMaterial and put back on every
    /// renderer after the delay; the tint is reset to white both times.
    /// </summary>
    IEnumerator ChangeMaterialFor(Material material, float delay)
    {
        movingParameters.RegularMaterial = MyMeshRenderer[0].material;
        foreach (Renderer rend in MyMeshRenderer)
        {
            rend.material = material;
            rend.material.SetColor("_Color", Color.white);
        }
        yield return new WaitForSeconds(delay);
        foreach (Renderer rend in MyMeshRenderer)
        {
            rend.material = movingParameters.RegularMaterial;
            rend.material.SetColor("_Color", Color.white);
        }
    }

    /// <summary>
    /// Index i matches MyMeshRenderer[i], which ChangeMaterial(Material[]) relies on to restore the
    /// same order.
    /// </summary>
    public Material[] GetMaterials()
    {
        List<Material> mats = new List<Material>();
        for (int i = 0; i < MyMeshRenderer.Count; i++)
        {
            mats.Add(MyMeshRenderer[i].material);
        }
        return mats.ToArray();
    }

    /// <summary>
    /// Pairs materials and renderers by index, stopping at the shorter of the two.
    /// </summary>
    public void ChangeMaterial(Material[] materials)
    {
        for (int i = 0; i < MyMeshRenderer.Count && i < materials.Length; i++)
        {
            if (!MyMeshRenderer[i])
            {
                continue;
            }

            MyMeshRenderer[i].material = materials[i];
            MyMeshRenderer[i].material.SetColor("_Color", Color.white);
        }
    }

    public void ChangeMaterial(Material material)
    {
        foreach (Renderer rend in MyMeshRenderer)
        {
            if (!rend)
            {
                continue;
            }

            rend.material = material;
            rend.material.SetColor("_Color", Color.white);
        }
    }

    #endregion

    #region Animation event

    /// <summary>
    /// Animation event that hits the target of the first behavior's head-to settings. A bait takes
    /// a plain hit, and an avatar in shadow walk is skipped without sound.
    /// </summary>
    public void DealDamage()
    {
        if (Dead)
        {
            return;
        }
        var target = GetTarget(null);
        var avatarComponent = target.GetComponent<scr_Avatar>();
        if (!avatarComponent)
        {
            var baitComponent = target.GetComponent<scr_BaitClone>();
            if (!baitComponent)
            {
                return;
            }

            Play_NmeSound(1);

            baitComponent.ReceiveDamage();

            return;
        }

        if (avatarComponent.ReturnShadowWalkStatus())
        {
            return;
        }
        
        Play_NmeSound(1);

        avatarComponent.ReceiveDamage(generalParameters.MeleeDamageDealed + BonusDamage, name, this);
    }

    /// <summary>
    /// Animation event routed to the current state, so that state's own damage rules apply.
    /// </summary>
    private void DealDamageTo()
    {
        if (currentBehavior)
        {
            currentBehavior.TryDealDamage();
        }
    }

    private void DealDamageToWithoutEndBehavior()
    {
        Debug.Log("TODO : change the anim event of " + name + " to use 'DealDamageTo' instead of DealDamageToWithoutEndBehavior");
        if (currentBehavior)
        {
            currentBehavior.TryDealDamage();
        }
    }

    /// <summary>
    /// Kills through the explosive death path with a zero-damage hit.
    /// </summary>
    public void KamikazeExplosion()
    {
        NMEDeath(true, new LoF.HitData(false, 0f, false, false, false, Vector3.zero));
    }

    #endregion
    #region DropLoot

    /// <summary>
    /// Adds a non-stacking buff; NMEDeath looks for it on other creatures of this type before
    /// giving the avatar its powers back.
    /// </summary>
    public void SetHaveAvatarPower()
    {
        var buff = new Nme_BuffItem_HaveAvatarPower("HaveAvatarPower");

        AddBuff(buff, true);
    }

    /// <summary>
    /// Plays the large-loot sound only above miniManaValue, then spawns one mana pickup per unit
    /// half a unit above the creature.
    /// </summary>
    public void DropMana(int amount = 1)
    {
        if (amount != 0 && amount > LoF_AudioManager.Instance.loots.miniManaValue)
        {
            LoF_AudioUtilities.PlaySFX_withCombatParam(LoF_AudioManager.Instance.loots.lootExplosionLarge, -1);
        }
        for (int i = 0; i < amount; i++)
        {
            scr_LootManager.instance.SpawnLoot(LoF.lootType.Mana, tr.position + new Vector3(0, .5f, 0));
        }
    }

    /// <summary>
    /// Unlike DropMana, this spawns the pickups at the nearest ground and plays the sound for any
    /// nonzero amount.
    /// </summary>
    public void DropXp(int amount = 1)
    {
        if (amount != 0)
        {
            LoF_AudioUtilities.PlaySFX_withCombatParam(LoF_AudioManager.Instance.loots.lootExplosionLarge, -1);
        }
        for (int i = 0; i < amount; i++)
        {
            scr_LootManager.instance.SpawnLoot(LoF.lootType.LifeEssence, LoF.Utils.FindNearestGround(tr.position) + new Vector3(0, .5f, 0));
        }
    }

    /// <summary>
    /// Does nothing in Release builds.
    /// </summary>
    public void DropLastHitMana(float multiple)
    {
        if (scr_GameManager.Instance.buildType == LoF.buildTypeEnum.Release)
        {
            return;
        }

        scr_LootManager.instance.SpawnNMEMana(generalParameters.creatureType, true, tr.position + new Vector3(0, .5f, 0), multiple);
    }

    /// <summary>
    /// Does nothing in Release builds.
    /// </summary>
    public void DropExtraLoot()
    {
        if (scr_GameManager.Instance.buildType == LoF.buildTypeEnum.Release)
        {
            return;
        }
        scr_LootManager.instance.SpawnNMEExtraLoot(generalParameters.creatureType, tr.position + new Vector3(0, .5f, 0));
    }

    #endregion
    #region Look Method

    /// <summary>
    /// Animation events forwarded to the current state.
    /// </summary>
    private void LockLookAt()
    {
        if (currentBehavior)
        {
            currentBehavior.State_LockLookAt();
        }
    }

    private void UnlockLookAt()
    {
        if (currentBehavior)
        {
            currentBehavior.State_UnlockLookAt();
        }
    }

    #endregion
    #region Touch damage

    /// <summary>
    /// Touch damage on trigger entry adds to the per-frame check in Update; only colliders tagged
    /// Player are hit here.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (Dead)
        {
            return;
        }

        TriggerEnter(this, other);

        if (!movingParameters.damageByCollider)
        {
            return;
        }

        if (other.tag == "Player")
        {
            DamageByCollision(other.gameObject);
        }
    }

    /// <summary>
    /// For this body, the mover's position with its height set to zero.
    /// </summary>
    internal Vector3 GetFeetPosition()
    {
        if (iAmMomito)
        {
            return movingParameters.momitoMoverRigid.transform.position - new Vector3(0, movingParameters.momitoMoverRigid.transform.position.y, 0);
        }
        return tr.position;
    }

    #endregion

    #region bait

    bool _AffectedByBait;

    /// <summary>
    /// BigMo is always affected. Otherwise a creature is affected with probability 1 −
    /// chanceBaitImmune; for example, 0.3 gives 70%.
    /// </summary>
    public void RerollAffectedByBait()
    {
        if (scr_GOList.Instance.currentCharacter == LoF.CharacterEnum.BigMo)
        {
            _AffectedByBait = true;
        }
        else
        {
            _AffectedByBait = UnityEngine.Random.value > scr_MiscellaneousManager.Instance.chanceBaitImmune;
        }
    }
    #endregion
    #region SFX

    /// <summary>
    /// Plays the hurt sound only when the audio manager allows another one.
    /// </summary>
    private void PlayHurtSFX()
    {
        if (LoF_AudioManager.Instance.CanPlayHurt(audioParams.hurt))
        { Play_NmeSound(2); }
    }

    /// <summary>
    /// Index map used by the callers here: 1 attack, 2 hurt, 3 basic death, 4 last-hit death, 11
    /// second special ability. The current state's dontPlaySFX mutes every index.
    /// </summary>
    public void Play_NmeSound(int index)
    {
        if (currentBehavior != null && currentBehavior.dontPlaySFX)
        {
            return;
        }
        switch (index)
        {
            case 0:
                LoF_AudioUtilities.PlaySFX(audioParams.move, false); break;
            case 1:
                LoF_AudioUtilities.PlaySFX(audioParams.attack, false); break;
            case 2:
                LoF_AudioUtilities.PlaySFX(audioParams.hurt, false); break;
            case 3:
                LoF_AudioUtilities.PlaySFX(audioParams.deathBasic, false); break;
            case 4:
                LoF_AudioUtilities.PlaySFX(audioParams.deathLasthit, false); break;
            case 5:
                LoF_AudioUtilities.PlaySFX(audioParams.spawn, false); break;
            case 6:
                LoF_AudioUtilities.PlaySFX(audioParams.bark, false); break;
            case 7:
                LoF_AudioUtilities.PlaySFX(audioParams.stunned, false); break;
            case 8:
                LoF_AudioUtilities.PlaySFX(audioParams.unstunned, false); break;
            case 9:
                LoF_AudioUtilities.PlaySFX(audioParams.charge, false); break;
            case 10:
                LoF_AudioUtilities.PlaySFX(audioParams.specialAbilities1, false); break;
            case 11:
                LoF_AudioUtilities.PlaySFX(audioParams.specialAbilities2, false); break;
            case 12:
                LoF_AudioUtilities.PlaySFX(audioParams.specialAbilities3, false); break;
            default:
                break;
        }
    }

    /// <summary>
    /// The death sounds, 3 and 4, are never stopped here, so they keep playing after the death loop
    /// stops the rest.
    /// </summary>
    public void Stop_NmeSound(int index)
    {
        switch (index)
        {
            case 0:
                LoF_AudioUtilities.StopSFX(audioParams.move, false); break;
            case 1:
                LoF_AudioUtilities.StopSFX(audioParams.attack, false); break;
            case 2:
                LoF_AudioUtilities.StopSFX(audioParams.hurt, false); break;
            case 3: break;
            case 4: break;
            case 5:
                LoF_AudioUtilities.StopSFX(audioParams.spawn, false); break;
            case 6:
                LoF_AudioUtilities.StopSFX(audioParams.bark, false); break;
            case 7:
                LoF_AudioUtilities.StopSFX(audioParams.stunned, false); break;
            case 8:
                LoF_AudioUtilities.StopSFX(audioParams.unstunned, false); break;
            case 9:
                LoF_AudioUtilities.StopSFX(audioParams.charge, false); break;
            case 10:
                LoF_AudioUtilities.StopSFX(audioParams.specialAbilities1, false); break;
            case 11:
                LoF_AudioUtilities.StopSFX(audioParams.specialAbilities2, false); break;
            case 12:
                LoF_AudioUtilities.StopSFX(audioParams.specialAbilities3, false); break;
            default:
                break;
        }
    }

    /// <summary>
    /// Unlike Stop_NmeSound, this also stops both death sounds; OnDestroy uses it.
    /// </summary>
    private void StopAllSound()
    {
        LoF_AudioUtilities.StopSFX(audioParams.move, false);
        LoF_AudioUtilities.StopSFX(audioParams.attack, false);
        LoF_AudioUtilities.StopSFX(audioParams.hurt, false);
        LoF_AudioUtilities.StopSFX(audioParams.deathBasic, false);
        LoF_AudioUtilities.StopSFX(audioParams.deathLasthit, false);
        LoF_AudioUtilities.StopSFX(audioParams.spawn, false);
        LoF_AudioUtilities.StopSFX(audioParams.bark, false);
        LoF_AudioUtilities.StopSFX(audioParams.stunned, false);
        LoF_AudioUtilities.StopSFX(audioParams.unstunned, false);
        LoF_AudioUtilities.StopSFX(audioParams.charge, false);
        LoF_AudioUtilities.StopSFX(audioParams.specialAbilities1, false);
        LoF_AudioUtilities.StopSFX(audioParams.specialAbilities2, false);
        LoF_AudioUtilities.StopSFX(audioParams.specialAbilities3, false);
    }

    public void PauseSounds(bool pause)
    {
        LoF_AudioUtilities.PauseSFX(audioParams.move, pause);
        LoF_AudioUtilities.PauseSFX(audioParams.attack, pause);
        LoF_AudioUtilities.PauseSFX(audioParams.hurt, pause);
        LoF_AudioUtilities.PauseSFX(audioParams.deathBasic, pause);
        LoF_AudioUtilities.PauseSFX(audioParams.deathLasthit, pause);
        LoF_AudioUtilities.PauseSFX(audioParams.spawn, pause);
        LoF_AudioUtilities.PauseSFX(audioParams.bark, pause);
        LoF_AudioUtilities.PauseSFX(audioParams.stunned, pause);
        LoF_AudioUtilities.PauseSFX(audioParams.unstunned, pause);
        LoF_AudioUtilities.PauseSFX(audioParams.charge, pause);
        LoF_AudioUtilities.PauseSFX(audioParams.specialAbilities1, pause);
        LoF_AudioUtilities.PauseSFX(audioParams.specialAbilities2, pause);
        LoF_AudioUtilities.PauseSFX(audioParams.specialAbilities3, pause);
    }

    #endregion


    #region Buff

    /// <summary>
    /// Counts buff applications: the death-cloud buff by name, any debuff, any buff on a miniboss
    /// by buff name, and confusion by type. Minibosses use their own stat key prefix.
    /// </summary>
    private void SendBuffStats(Nme_BuffItem buff)
    {
        if (buff.buffName == "DeathCloud")
        {
            scr_StatsManager.Instance.AddStat("CreatureHitBySpiritCloud_Any");
            if (generalParameters.creatureType == LoF.creatureTypeEnum.miniboss)
            {
                scr_StatsManager.Instance.AddStat("CreatureHitBySpiritCloud_Miniboss" + GetNmeID());
            }
            else
            {
                scr_StatsManager.Instance.AddStat("CreatureHitBySpiritCloud_" + GetNmeID());
            }
        }
        if (buff.IsDebuff())
        {
            scr_StatsManager.Instance.AddStat("AnyCreatureAffectedBy_AnyDebuff");
            if (generalParameters.creatureType == LoF.creatureTypeEnum.miniboss)
            {
                scr_StatsManager.Instance.AddStat("CreatureAffectedByDebuff_Miniboss" + GetNmeID());
            }
            else
            {
                scr_StatsManager.Instance.AddStat("CreatureAffectedByDebuff_" + GetNmeID());
            }
        }
        if (generalParameters.creatureType == LoF.creatureTypeEnum.miniboss)
        {
            scr_StatsManager.Instance.AddStat("MinibossAffectedBy_" + buff.buffName);
        }
        if (buff is Nme_BuffItem_Confusing)
        {
            scr_StatsManager.Instance.AddStat("AnyCreatureAffectedBy_Confusion");
        }
    }


    /// <summary>
    /// Diminishing crowd-control factor for minibosses; it is always 1 for other creatures.
    /// </summary>
    public float BossCrowdControlRatio
    {
        get { return _bossCrowdControlRatio; }
    }

    /// <summary>
    /// The timer runs only while the miniboss has no debuff. Once it passes
    /// bossCrowdControlRatioCooldown, the count and ratio reset to step 1.
    /// </summary>
    void UpdateCrowdControlReduction()
    {
        if (generalParameters.creatureType == LoF.creatureTypeEnum.miniboss)
        {
            if (_crowdControlTimer > scr_MiscellaneousManager.Instance.bossCrowdControlRatioCooldown)
            {
                _crowdControlCount = 0;
                _bossCrowdControlRatio = scr_MiscellaneousManager.Instance.bossCrowdControlRatioStep1;
                _crowdControlTimer = 0;
            }
            if (!IsAffectedByDebuff())
            {
                _crowdControlTimer += Time.deltaTime;
            }
        }
        else
        {
            _bossCrowdControlRatio = 1f;
        } 
    }

    /// <summary>
    /// Starts high so the first update of a miniboss resets it to step 1.
    /// </summary>
    private float _crowdControlTimer = 9999;
    private float _crowdControlCount = 0;
    private float _bossCrowdControlRatio = 1f;

    /// <summary>
    /// Returns the buff now in effect, or null when the creature is dead or the buff is null. A
    /// non-stacking buff returns any existing buff of the same name, optionally refreshing its
    /// timer with the new buff's remaining time. A miniboss debuff sets the ratio to step 2 for the
    /// first and step 3 after that.
    /// </summary>
    public Nme_BuffItem AddBuff(Nme_BuffItem buff, bool doesntStack = false, bool resetStats = false)
    {
        if (Dead)
        {
            return null;
        }

        if (buff == null)
        {
            return null;
        }

        if (doesntStack)
        {
            Nme_BuffItem foundBuff = GetBuff(buff.buffName);

            if (foundBuff != null)
            {
                if (resetStats)
                {
                    foundBuff.ResetBuffDurationTimer(buff.GetDurationLeft());
                }
                return foundBuff;
            }
        }

        if (generalParameters.creatureType == LoF.creatureTypeEnum.miniboss && buff.IsDebuff()) 

        {
            _crowdControlCount++;
            _bossCrowdControlRatio = _crowdControlCount == 1 ? scr_MiscellaneousManager.Instance.bossCrowdControlRatioStep2 : scr_MiscellaneousManager.Instance.bossCrowdControlRatioStep3;
            _crowdControlTimer = 0;
        }

        // The buff is in the list before EnteringBuff runs, so it can find or remove itself there.
        buffParameters.buffList.Add(buff);

        buff.EnteringBuff(this);

        SendBuffStats(buff);

        return buff;
    }

    /// <summary>
    /// Restarts the crowd-control cooldown whenever a miniboss debuff ends.
    /// </summary>
    public void OnBuffEnd(Nme_BuffItem buff)
    {
        if (generalParameters.creatureType == LoF.creatureTypeEnum.miniboss && buff.IsDebuff())
        {
            _crowdControlTimer = 0;
        }
    }

    public bool ResetBuff(string buffName)
    {
        Nme_BuffItem foundBuff = GetBuff(buffName);

        if (foundBuff == null)
        {
            return false;
        }

        foundBuff.ResetBuffDurationTimer(-1);

        return true;
    }

    /// <summary>
    /// Iterates over a copy because UpdateBuff can end buffs, and ending a buff removes it from
    /// buffList.
    /// </summary>
    private void ManageBuff()
    {
        if (buffParameters.buffList == null || buffParameters.buffList.Count == 0)
        {
            return;
        }
        List<Nme_BuffItem> listBuffCopy = new List<Nme_BuffItem>(buffParameters.buffList);

        foreach (Nme_BuffItem buff in listBuffCopy)
        {
            buff.UpdateBuff(this);
        }
    }

    /// <summary>
    /// Returns the first buff with a matching name.
    /// </summary>
    public Nme_BuffItem GetBuff(string buffName)
    {
        foreach (Nme_BuffItem buff in buffParameters.buffList)
        {
            if (buff.buffName == buffName)
            {
                return buff;
            }
        }
        return null;
    }


    public Nme_BuffItem FindBuffByType<T>()
    {
        foreach (var buff in buffParameters.buffList)
        {
            if (buff is T)
            {
                return buff;
            }
        }
        return null;
    }

    public bool IsFrozen()
    {
        for (int i = 0; i < buffParameters.buffList.Count; i++)
        {
            if (buffParameters.buffList[i] is Nme_BuffItem_Frozen)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Removal goes through EndBuff, so the buff's own cleanup runs.
    /// </summary>
    public bool RemoveBuff(string buffName)
    {
        Nme_BuffItem foundBuff = GetBuff(buffName);

        if (foundBuff == null)
        {
            return false;
        }

        foundBuff.EndBuff(this);

        return true;
    }

    public bool RemoveBuff(Nme_BuffItem buff)
    {
        int index = buffParameters.buffList.IndexOf(buff);

        if (index == -1)
        {
            return false;
        }

        buffParameters.buffList[index].EndBuff(this);

        return true;
    }

    #region BUFF : ADD prefab fx


    /// <summary>
    /// Parents the effect to toAim so it follows the aim object; the scale is uniform.
    /// </summary>
    public GameObject AddPrefabFXByBuff(GameObject prefab, Vector3 position, float scale = 1)
    {
        if (!prefab)
        {
            return null;
        }

        GameObject fxGo = Instantiate(prefab, position, Quaternion.identity) as GameObject;

        fxGo.transform.localScale = Vector3.one * scale;

        fxGo.transform.parent = generalParameters.toAim.transform;

        return fxGo;
    }

    public void DeletePrefabFXByBuff(GameObject mark)
    {
        Destroy(mark);
    }

    /// <summary>
    /// Per-prefab reference count, and the single instance shown for each prefab.
    /// </summary>
    private Dictionary<GameObject, int> _MarkerCount = new Dictionary<GameObject, int>();
    private Dictionary<GameObject, GameObject> _Markers = new Dictionary<GameObject, GameObject>();

    /// <summary>
    /// Buffs that share a prefab share one instance; only the first one creates it and lays out the
    /// row again.
    /// </summary>
    public void AddPrefabMarkerByBuff(GameObject prefab)
    {
        if (!prefab)
        {
            return;
        }

        if (_MarkerCount.ContainsKey(prefab))
        {
            _MarkerCount[prefab]++;
        }
        else
        {
            Vector3 newPos = healthParameters.healthBarDummy ? healthParameters.healthBarDummy.transform.position : tr.position;

            // The marker sits 0.35 above the bar offset when a dummy exists, otherwise at a fixed
            // height of 3.5.
            float height = healthParameters.healthBarDummy ? healthParameters.healthBarDummy.transform.position.y + healthParameters.healthBarOffset.y + 0.35f : 3.5f;

            newPos.y = height;

            GameObject fxGo = Instantiate(prefab, newPos, Quaternion.identity) as GameObject;

            fxGo.transform.localScale = Vector3.one;

            fxGo.transform.parent = healthParameters.healthBarDummy ? healthParameters.healthBarDummy.transform : transform;

            if (!_Markers.ContainsKey(prefab))
                _Markers.Add(prefab, fxGo);

            if (!_MarkerCount.ContainsKey(prefab))
                _MarkerCount.Add(prefab, 1);

            RepositionMarkers();
        }
    }

    /// <summary>
    /// The instance is destroyed only when its last user releases it.
    /// </summary>
    public void DeletePrefabMarkerByBuff(GameObject prefab)
    {
        if (prefab == null)
        {
            return;
        }

        if (!_MarkerCount.ContainsKey(prefab))
        {
            return;
        }

        _MarkerCount[prefab]--;

        if (_MarkerCount[prefab] <= 0)
        {
            Destroy(_Markers[prefab]);
            _Markers.Remove(prefab);
            _MarkerCount.Remove(prefab);
            RepositionMarkers();
        }
    }

    /// <summary>
    /// Lays the markers in a row across the screen, using the camera vector rotated 90 degrees on
    /// the ground plane as the sideways axis. Example: 3 markers with an offset of 1 sit at −1, 0
    /// and +1 from the centre.
    /// </summary>
    private void RepositionMarkers()
    {
        Vector3 newPos = healthParameters.healthBarDummy ? healthParameters.healthBarDummy.transform.position : tr.position;
        float height = healthParameters.healthBarDummy ? healthParameters.healthBarDummy.transform.position.y + healthParameters.healthBarOffset.y + 0.35f : 3.5f;
        newPos.y = height;

        Vector3 scrDir = scr_GOList.Instance.GetCameraScript().GetVectorFromTarget();
        scrDir = new Vector3(scrDir.z, 0, -scrDir.x);

        scrDir = scrDir.normalized * MARKER_OFFSET;

        float difference = (_Markers.Count - 1) / 2f;
        int i = 0;
        foreach (var v in _Markers.Values)
        {
            v.transform.position = newPos + ((i - difference) * scrDir);
            // ResetOffset is sent to each marker after it moves.
            v.SendMessage("ResetOffset");
            i++;
        }
    }

    private const float MARKER_OFFSET = 1f;

    private const float BOMBMARKER_OFFSET = 0.66f;

    private List<GameObject> _BombMarkers = new List<GameObject>();

    /// <summary>
    /// Each call adds one bomb marker under the health-bar dummy, or under the root, and lays out
    /// the stack again.
    /// </summary>
    public void AddBombMarker(GameObject bombPrefab)
    {
        if (!bombPrefab)
        {
            return;
        }

        GameObject fxGo = Instantiate(bombPrefab);

        fxGo.transform.localScale = Vector3.one;

        fxGo.transform.parent = healthParameters.healthBarDummy ? healthParameters.healthBarDummy.transform : transform;

        _BombMarkers.Add(fxGo);

        RepositionBombMarkers();
    }

    /// <summary>
    /// Removes the oldest bomb marker first.
    /// </summary>
    public void RemoveBombMarker()
    {
        if (_BombMarkers.Count <= 0)
        {
            return;
        }

        Destroy(_BombMarkers[0]);

        _BombMarkers.RemoveAt(0);

        RepositionBombMarkers();
    }

    /// <summary>
    /// Stacks the bombs from the base point in steps of 0.66 along the camera vector turned by (60,
    /// 90, 0) degrees, with the first bomb at the base.
    /// </summary>
    private void RepositionBombMarkers()
    {
        Vector3 newPos = (healthParameters.healthBarDummy ? healthParameters.healthBarDummy.transform : transform).position;
        newPos.y += healthParameters.healthBarOffset.y + 0.45f;

        Vector3 scrDir = scr_GOList.Instance.GetCameraScript().GetVectorFromTarget();
        scrDir = Quaternion.Euler(60, 90, 0) * scrDir;

        scrDir = scrDir.normalized * BOMBMARKER_OFFSET;

        int i = 0;
        foreach (var bomb in _BombMarkers)
        {
            bomb.transform.position = newPos + (i * scrDir);
            bomb.SendMessage("ResetOffset");
            i++;
        }
    }

    #endregion
    #endregion
    #endregion
    #endregion
}
