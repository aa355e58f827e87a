/*
 * Drives one playable avatar's shooting and soul-based leveling on top of scr_Avatar. Each frame
 * UpdateBasicAttack reads aim input through CheckForAttackDir, a press/hold/release state machine
 * that can hold fire back while a charged big shot is pending. UpdateBasicAttackRas then fires
 * either a big shot or flame shots, and UpdateBigState grows the charge mesh from _BigTimer.
 * FireFlameAttack raises _ShouldPlayMuzzle, and LateUpdate turns that flag into the flamethrower
 * particles and loop sound. Souls picked up go through LootLifeEssence into CheckForLevelUp, which
 * raises the threshold and grants upgrade cards and health loot; SaveState and LoadState persist
 * level and souls and rebuild the threshold with the same progression.
 */
using UnityEngine;
using rewired = Rewired;
using System.Collections;
using System.Collections.Generic;

public class scr_Avatar_Rasimov : scr_Avatar
{
    public GameObject shadowTrail;
    public BasicAttack_Rasimov basicAttackParameters;
    public BasicAttack bigAttackParameters;

    /// <summary>
    /// Per-level soul thresholds indexed by _LevelupCount; past the last entry each level adds
    /// levelUpEssenceProgression instead. SetStartingResource reads entry 0, so the array needs at
    /// least one element.
    /// </summary>
    public int[] baseLevelUpEssence;
    public int levelUpEssenceProgression;
    public int levelUPHealthBonus;

    /// <summary>
    /// Undiscounted threshold; it is read through LevelUpSouls so the passive discount applies.
    /// </summary>
    private int _LevelUpLifeEssence;
    private int _CurrentLifeEssence;
    private int _LevelupCount;

    public GameObject levelUpFX;
    
    public Texture xpBarFrame;
    public Texture xpBarFill;

    public bool useReserve;
    public List<GameObject> reservedProjectiles = new List<GameObject>();

    public float timeBetweenProjectileAcquisition;

    public float minTimeFiringNormal;
    public float maxTimeToFireBig;
    public bool waitEvenWhenNotCharged;

    public GameObject chargingBigMesh;
    public GameObject chargedBigFx;
    public float chargedScale;
    public float chargedScaleSpeed;

    /// <summary>
    /// Displayed charge-mesh scale and the scale it is easing toward in UpdateBigState.
    /// </summary>
    private float _CurrentChargingScale;
    private float _ChargingScaleGoal;
    /// <summary>
    /// Seconds spent grounded since the last shot; a big shot is ready once this reaches
    /// timeBetweenProjectileAcquisition.
    /// </summary>
    private float _BigTimer;
    public float chargedFxPreDelay;

    public Material deathMat;
    public float deathFadeOutDelay;
    public GameObject deathPelvisFxPrefab;
    public float deathFxDuration;
    public bool attachDeathFx;

    private bool _ShouldPlayMuzzle = false;
    private bool _MuzzleIsPlaying = false;
    /// <summary>
    /// Starts true so the charge-indicator sound plays only on a false-to-true change, never on the
    /// very first frame.
    /// </summary>
    private bool _LastChargeState = true;
    /// <summary>
    /// Last non-zero aim, reused to fire after the input has been released.
    /// </summary>
    private Vector3 _LastValidAttackDir;
    private Vector3 _OldAttackDir;

    /// <summary>
    /// Remaining time a press keeps firing flames after release; _BigAttackTimer is the window
    /// during which fire is held back waiting for a big shot.
    /// </summary>
    private float _MinimumAttackTimer;
    private float _BigAttackTimer;

    public int CurrentSouls
    {
        get
        {
            return _CurrentLifeEssence;
        }
    }

    public int LevelUpSouls
    {
        get
        {
            if ( passive.discount.IsActive ) 
            {
                // The truncating cast rounds down: a threshold of 100 with a 0.25 discount gives
                // 75, and 99 with 0.25 gives 74.25, returned as 74.
                float ratio = _LevelUpLifeEssence * (1 - passive.discount.LevelUpXpDiscount);
                int discountLevelUp = (int) ratio;
                return discountLevelUp;
            }
                
            return _LevelUpLifeEssence;

        }
    }
    
    protected override void LateUpdate()
    {
        base.LateUpdate();
        // The muzzle should run only while a flame shot has been fired, controls are not paused
        // and attacking is allowed.
        var needsPlaying = _ShouldPlayMuzzle && (!GetOnPauseControls()) && (CanBasicAttack());

        // needs stopping first
        if (basicAttackParameters.muzzle.isPlaying && !needsPlaying)
        {
            // Stop muzzle
            basicAttackParameters.muzzle.Stop(true);

            // The end sound plays only if this code started the loop, not for a muzzle that was
            // playing for another reason.
            if (_MuzzleIsPlaying)
            {
                LoF_AudioUtilities.StopSFX(audioParameters.basicAttack_Rasimov.flamethrower);
                LoF_AudioUtilities.PlaySFX(audioParameters.basicAttack_Rasimov.flamethrowerEnd);
            }

            _MuzzleIsPlaying = false;
        }
        else if (!basicAttackParameters.muzzle.isPlaying && needsPlaying)
        {
            // Flamethrower FX
            _MuzzleIsPlaying = true;
            basicAttackParameters.muzzle.Play(true);
            LoF_AudioUtilities.PlaySFX(audioParameters.basicAttack_Rasimov.flamethrower);
        }
    }

    public override void SetStartingResource()
    {
        base.SetStartingResource();

        _LevelupCount = 0;
        _CurrentLifeEssence = 0;
        _LevelUpLifeEssence = baseLevelUpEssence[_LevelupCount];
    }

    public override void LoadState(scr_SaveState load)
    {
        base.LoadState(load);

        _LevelupCount = load.rasimovCurrentLevel;
        _CurrentLifeEssence = load.rasimovCurrentSouls;
        // Rebuilds the threshold that CheckForLevelUp would have reached: with table {10,20,30}
        // and progression 5, level 4 gives 30 + (4 - 3 + 1) * 5 = 40, the same as stepping 30, 35,
        // 40.
        if (_LevelupCount < baseLevelUpEssence.Length)
            _LevelUpLifeEssence = baseLevelUpEssence[_LevelupCount];
        else
            _LevelUpLifeEssence = baseLevelUpEssence[baseLevelUpEssence.Length - 1] + (_LevelupCount - baseLevelUpEssence.Length + 1) * levelUpEssenceProgression;

        // Replays the sacrifice so the passive is on again after loading.
        if (load.rasimovBloodyKarmaActive)
            passive.rasimovBloodKarma.OnHealthSacrifice();

        if (load.rasimovHardToKillUsed)
        {
            passive.rasimovHardToKill.SkipRefreshUsage = true;
            passive.rasimovHardToKill.AlreadyUsed = true;
        }
        var panel = scr_PanelManager.Instance.GetPanelLevel();
        if (panel != null)
            panel.hudComponents.xpSouls.LoadState(load);
    }

    public override void SaveState(scr_SaveState save)
    {
        base.SaveState(save);
        save.rasimovCurrentLevel = _LevelupCount;
        save.rasimovCurrentSouls = CurrentSouls;
        // Stored as active only when the passive is both enabled and currently on.
        save.rasimovBloodyKarmaActive = passive.rasimovBloodKarma.IsActive && passive.rasimovBloodKarma.CheckIfOn();
        save.rasimovHardToKillUsed = passive.rasimovHardToKill.AlreadyUsed;
        var panel = scr_PanelManager.Instance.GetPanelLevel();
        if (panel != null)
            panel.hudComponents.xpSouls.SaveState(save);
    }

    public override void Awake()
    {
        // Assigned before base.Awake so the base field already holds these parameters while base
        // setup runs.
        basicAttackParam = basicAttackParameters;
        base.Awake();
    }

    public override void PrepareForRoom()
    {
        base.PrepareForRoom();
        // Stops leftover flame particles when a new room is prepared.
        if (basicAttackParameters.muzzle.isPlaying)
        {
            basicAttackParameters.muzzle.Stop(true);
        }
    }

    private void SpawnDeathFx()
    {
        if (deathPelvisFxPrefab)
        {
            scr_Pooler.instance.InstantiateFXFromPool(deathPelvisFxPrefab, pelvis.transform, attachDeathFx, deathFxDuration);
        }

        chargingBigMesh.SetActive(false);
    }

    private void DeathFadeOut()
    {
        StartCoroutine(DeathFadeOutCo());
    }

    private IEnumerator DeathFadeOutCo()
    {
        // Fades _Fade from 1 to 0 over deathFadeOutDelay seconds: with a delay of 2 the step is
        // 0.5 per second, and because Mathf.Lerp clamps, the last frame lands exactly on 0 even if
        // t passes 1.
        AddBaseMaterial(deathMat);
        float t = 0;
        float step = 1f/deathFadeOutDelay;
        while (t < 1)
        {
            t += step * Time.deltaTime;
            deathMat.SetFloat("_Fade", Mathf.Lerp(1, 0, t));
            yield return null;
        }
    }
    
    public override void Start()
    {
        base.Start();
    }

    public override void OnEnable()
    {
        base.OnEnable();
    }

    public override void Update()
    {
        base.Update();

        // The cheat key requests exactly the souls still missing to reach the current discounted
        // threshold.
        if (scr_DevManager.Instance.cheatMode && Input.GetKeyDown(KeyCode.Backspace))
            scr_ResourceManager.Instance.SetResourceChanges(LoF.resourceType.LifeEssence, LevelUpSouls - _CurrentLifeEssence);
    }

    public override void OnDisable()
    {
        base.OnDisable();
    }

    public override void OnDrawGizmos()
    {
        base.OnDrawGizmos();
    }

    public override void ActivateShadowTrail(bool active)
    {
        shadowTrail.SetActive(active);
    }

    public void LootLifeEssence(int amount)
    {
        // Stats track only gains; a negative amount still lowers _CurrentLifeEssence below.
        if (amount > 0)
        {
            scr_StatsManager.Instance.AddStat("RasimovXP_SoulsCollected", amount);
            scr_StatsManager.Instance.AddStat("InARow_SoulCollected_SoulDisapear", amount);
            var room = scr_GOList.Instance.GetCurrentRoomScript();
            if (room != null)
            {
                if (room.myConfig.HadBoss)
                    scr_StatsManager.Instance.AddStat("RasimovXP_SoulsCollectedInBossRoom", amount);
                if (room.myConfig.combat == LoF.combatType.Easy)
                    scr_StatsManager.Instance.AddStat("RasimovXP_SoulsCollectedInEasyCombat", amount);
            }
        }
        _CurrentLifeEssence += amount;
        // In hard-to-kill mode every pickup call also heals.
        if (isInHardToKillMode)
            Heal(passive.rasimovHardToKill.healthRestoreOnOrbPickup);
        CheckForLevelUp();
    }

    public void CheckForLevelUp()
    {
        // Handles at most one level per call: with 25 souls and a threshold of 10, souls drop to
        // 15 and any further level waits for the next call, even if 15 already meets the new
        // threshold.
        if (_CurrentLifeEssence >= LevelUpSouls)
        {
            _LevelupCount++;
            // Subtracts the discounted threshold before _LevelUpLifeEssence changes, so the cost
            // is the one just met.
            _CurrentLifeEssence -= LevelUpSouls;

            if (baseLevelUpEssence.Length <= _LevelupCount)
                _LevelUpLifeEssence += levelUpEssenceProgression;
            else
                _LevelUpLifeEssence = baseLevelUpEssence[_LevelupCount];
            
            var currentLvl = scr_ResourceManager.Instance.currentLevel;

            if (currentLvl != null)
            {
                currentLvl.cardTable.AddExtraCard(LoF.extraCardType.Upgrade);
                currentLvl.cardTable.resetCarpet = true;
            }
            else
            {
                Debug.LogError("Cannot find card list");
            }
            
         
            // FX and sound play only when there is no level object or it is in the room state.
            if (currentLvl == null || currentLvl.currentLevelState == LoF.inGameState.Room)
            {
                scr_Pooler.instance.InstantiateFXFromPool(levelUpFX, tr.position, Quaternion.identity, tr, 3f);
                LoF_AudioUtilities.PlaySFX(audioParameters.special_Rasimov.levelUp);
            }

            // One health pickup per healthRestore point, spawned at a set height above the nearest
            // ground.
            Vector3 lootPos = LoF.Utils.FindNearestGround(tr.position);
            lootPos.y += passive.rasimovLevelupBonus.healthSpawnHeight;
            for (int i = 0; i < passive.rasimovLevelupBonus.healthRestore; i++)
                scr_LootManager.instance.SpawnLoot(LoF.lootType.HealthRasimov, lootPos, 0, 2, true);
            
            if (passive.rasimovLevelupBonus.resetCharges)
                ResetCharges();

            scr_StatsManager.Instance.AddStat("RasimovXP_LevelUp", 1);
        }
    }

    public override void ShowMaterial(bool activate)
    {
        base.ShowMaterial(activate);
        chargingBigMesh.SetActive(activate);
    }

    protected override void UpdateBasicAttack()
    {
        UpdateBasicAttackRas();
        UpdateBigState();
    }

    private void UpdateBigState()
    {
        // Mathf.Lerp clamps its factor, so the goal grows from 0 to chargedScale as _BigTimer
        // fills and then stays there.
        _ChargingScaleGoal = Mathf.Lerp(0, chargedScale, _BigTimer / timeBetweenProjectileAcquisition);
        float diffScale = _ChargingScaleGoal - _CurrentChargingScale;
        float moveScale = chargedScaleSpeed * Time.deltaTime * GetReverseTimeRatio();
        // Caps the step: with goal 1, current 0.2 and a move of 0.1, the 0.8 difference becomes
        // 0.1, so the goal is reached over several frames.
        if (Mathf.Abs(diffScale) > moveScale)
            diffScale *= moveScale / Mathf.Abs(diffScale);
        _CurrentChargingScale += diffScale;
        chargingBigMesh.transform.localScale = Vector3.one * _CurrentChargingScale;

        // Particle effect
        var willPlay = _BigTimer + chargedFxPreDelay > timeBetweenProjectileAcquisition;
        // The FX turns on chargedFxPreDelay seconds before the charge is full, and the sound plays
        // only on the frame it turns on.
        chargedBigFx.SetActive(willPlay);
        if (willPlay && !_LastChargeState)
            LoF_AudioUtilities.PlaySFX(audioParameters.basicAttack_Rasimov.chargeIndicator);
        _LastChargeState = willPlay;

    }

    private void UpdateBasicAttackRas()
    {
        // Both timers follow GetReverseTimeRatio; the charge builds only while grounded.
        basicAttackTimer -= Time.deltaTime * GetReverseTimeRatio();
        if (grounded)
            _BigTimer += Time.deltaTime * GetReverseTimeRatio();
        // Reset every frame and set again only when an aim direction survives CheckForAttackDir.
        isBasicAttacking = false;
        if (!CanBasicAttack()) return;

        CheckForAttackDir();


        // Fire attack
        if (AttackDir == Vector3.zero) return;

        _LastBasicAttackTime = Time.time;

        if (_InvertedControls)
        {
            AttackDir *= -1;
        }
        isBasicAttacking = true;
        // Drops the vertical part so the avatar turns only around the vertical axis.
        AttackDir -= new Vector3(0, AttackDir.y, 0);

        tr.forward = AttackDir;

        // Still on "cooldown"
        if (basicAttackTimer > 0) return;
        // _BigTimer is cleared only after FireBasicAttack has used it to choose the shot type.
        FireBasicAttack();
        _BigTimer = 0;
    }

    private void CheckForAttackDir()
    {
        // Compares this frame's input with last frame's AttackDir to tell press, hold and release
        // apart; a pending big-shot window counts as still held, so release handling keeps
        // running.
        _OldAttackDir = AttackDir;
        AttackDir = _InputManager.AttackDirection;

        // Timer are separated to avoid being override
        bool olDirIsRelease = _OldAttackDir != Vector3.zero || _BigAttackTimer > 0;
        bool newDirExist = AttackDir != Vector3.zero;

        if (newDirExist)
            _LastValidAttackDir = AttackDir;

        if (!olDirIsRelease && newDirExist)
        {
            StartAttackAim();
        }
        else if (olDirIsRelease && newDirExist)
        {
            DuringAttackAim();
        }
        else if(olDirIsRelease)
        {
            StopAttackAim();
        }
    }

    private void StartAttackAim()
    {
        // Every press starts the minimum flame time. When big shots are enabled and the charge is
        // ready, or waitEvenWhenNotCharged is set, fire is withheld and a window of
        // maxTimeToFireBig opens.
        _MinimumAttackTimer = minTimeFiringNormal;

        // Can sniper fire
        if (maxTimeToFireBig > 0 && (waitEvenWhenNotCharged || _BigTimer >= timeBetweenProjectileAcquisition))
        {
            AttackDir = Vector3.zero;
            _BigAttackTimer = maxTimeToFireBig;
        }
        else if(maxTimeToFireBig > 0 || _BigTimer < timeBetweenProjectileAcquisition)
        {
            _BigAttackTimer = 0;
        }
    }

    private void DuringAttackAim()
    {
        // While the window is open, fire stays withheld; once it has run out, holding on fires
        // flames, counts down the minimum time and discards the charge.
        _BigAttackTimer -= Time.deltaTime * GetReverseTimeRatio();
        if (_BigAttackTimer > 0)
        {
            AttackDir = Vector3.zero;
        }
        else
        {
            _MinimumAttackTimer -= Time.deltaTime * GetReverseTimeRatio();
            _BigTimer = 0;
        }
    }

    private void StopAttackAim()
    {
        // Releasing inside the window with a full charge fires the big shot this frame along the
        // last aim.
        if (_BigAttackTimer > 0 && _BigTimer >= timeBetweenProjectileAcquisition)
        {
            AttackDir = _LastValidAttackDir;
            _BigAttackTimer = 0;
            _MinimumAttackTimer = 0;

        }
        else if (_MinimumAttackTimer > 0)
        {
            // Otherwise a short press keeps firing along the last aim; restoring AttackDir keeps
            // the held check true next frame, so this repeats until any open window and then the
            // minimum time have run out.
            AttackDir = _LastValidAttackDir;
            DuringAttackAim();
        }
        else
        {
            // Once nothing remains to fire, LateUpdate stops the muzzle.
            _ShouldPlayMuzzle = false;
        }
    }

    public bool IsTimeForBigAttack()
    {
        return _BigTimer >= timeBetweenProjectileAcquisition;
    }
    public override void FireBasicAttack()
    {
        bool big = IsTimeForBigAttack();

        if (big)
        {
            FireBigAttack();
        }
        else
        {
            FireFlameAttack();
            // A second flame shot is fired in the same frame only if the first reset left the
            // timer at or below zero.
            if (basicAttackTimer <= 0)
                FireFlameAttack();
        }

        base.FireBasicAttack();
    }

    public void FireBigAttack()
    {
        animator.SetBool("BigAttack", true);
        attack.pulse.RasimovBigShot(this);

        scr_BasicAttackGroupProjectile.instance.RasimovShootBigNonPooled(_ShootingHand.position, tr.rotation);
        LoF_AudioUtilities.PlaySFX(audioParameters.basicAttack);
        // Big shots use their own delay before the next shot.
        ResetBasicAttackTimer(bigAttackParameters.delayBetweenShot);
    }

    public void FireFlameAttack()
    {
        animator.SetBool("BigAttack", false);
        scr_BasicAttackGroupProjectile.instance.RasimovShootNormal(_ShootingHand.position, tr.rotation, basicAttackParameters);
        // Tells LateUpdate to start or keep the flamethrower muzzle and sound.
        _ShouldPlayMuzzle = true;
        ResetRapidBasicAttackTimer(basicAttackParameters.delayBetweenShot);
    }

    protected override void ResetBasicAttack()
    {
        // Passes the current parameters to the projectile classes' static fields and clears the
        // charge and muzzle state.
        scr_BasicAttackProjectile.InitParameter(this);
        scr_BasicAttackProjectile_RasimovBig.bigParam = bigAttackParameters;
        _BigTimer = 0;
        _ShouldPlayMuzzle = false;
    }
}

/// <summary>
/// Serializable, so these flame settings are edited and saved in the inspector as part of the
/// avatar.
/// </summary>
[System.Serializable]
public class BasicAttack_Rasimov : BasicAttack
{
    public float maxAngleOffset;
    public ParticleSystem muzzle;
    /// <summary>
    /// Inspector values are limited to the range 0 to 1.
    /// </summary>
    [Range(0,1)]
    public float durationRandom = 0.25f;

    public bool useAutoAimOnBigShot;
    public float bigShotAutoAimAngle;
    public float bigShotAutoAimDistance;
    public float bigShotAutoAimWeight;
}
