/*
 * Holds the serializable settings groups for an enemy and a family of buff items that change a
 * scr_NmeMain while they are active. Each buff applies its change in EnteringBuff and undoes it in
 * EndingBuff, usually by saving the original value or reversing the same arithmetic. UpdateBuff
 * advances a timer only for DurationTimer buffs and calls EndBuff once that timer passes the
 * duration. EndBuff then runs EndingBuff, removes the item from the enemy's
 * buffParameters.buffList and invokes endCallback, in that order. Several buffs add helper marker
 * or FX buffs through AddBuff and remove them again when they end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LoF;

//NME List Général
[Serializable]
public class scr_Nme_GeneralParameter
{
	public string myName = string.Empty;
	public creatureTypeEnum realCreatureType;
	public creatureTypeEnum creatureType;
	public List<GameObject> lights = new List<GameObject>();
	public GameObject spawnVFX;
	public bool dontPutOnList;
	public bool kamikaze;
	public int MeleeDamageDealed {
		// Lazy cache: the first read fills _MeleeDamageDealed from meleeDamageDealedByDifficulty
		// through DifficultyUtil, and later reads return the cached value. A set replaces the
		// cache, so after a buff does += 5 every read returns the modified value, not the list
		// entry.
		get{ return (int)(_MeleeDamageDealed ?? (_MeleeDamageDealed = DifficultyUtil.GetIntInList(meleeDamageDealedByDifficulty))); }
		set{ _MeleeDamageDealed = value; }
	}
	/// <summary>
	/// Null until the first read or write of MeleeDamageDealed, which is what triggers the lookup
	/// from the difficulty list.
	/// </summary>
	int? _MeleeDamageDealed;
	public List<DifficultyToInt> meleeDamageDealedByDifficulty;
	public GameObject toAim;
	public creaturePushbackType pushbackType;
	public bool useOptimizedUpdate;
	public bool forceIndependantOptimization;
	public int independantOptiOnXFrame;
	public bool useStartingIdleDelay;
	public float minStartingIdleDelay;
	public float maxStartingIdleDelay;

	/// <summary>
	/// Runtime state held in auto-properties rather than public fields, so Unity does not show or
	/// save it with the serialized fields around it.
	/// </summary>
	public bool DropGoldenLoot {
		get;
		set;
	}
	public float RealStartingIdleDelay {
		get;
		set;
	}
	public float StartingIdleTimer {
		get;
		set;
	}
	public bool dontShowIndicator;
	public bool recalculateAstarOnStart;
	public Vector3 centerForAstarRecalculation = Vector3.zero;
	public Vector3 boundsForAstarRecalculation = Vector3.one;
}

//NME List Health
[Serializable]
public class scr_Nme_HealthParameters
{
	public float realHealth;
	public List<float> healths = new List<float>();
	public scr_HealthBar_V2 healthBar;
	public bool useTwoHealthBar;
	public float realSecondHealth;
	public scr_HealthBar_V2 secondHealthBar;
	public List<float> secondHealths = new List<float>();
	public bool useObjectsLinkedWithSecondHealthBar;
	public List<GameObject> objectsToLinkWithSecondHealthBar = new List<GameObject>();
	public float minForceAppliedOnObjectDropped;
	public float maxForceAppliedOnObjectDropped;
	public bool setBoolInAnimatorWhenSecondBarIsDestroyed;
	public string boolNameToSet;
	public Color hitTint;
	public GameObject healthBarDummy;
	public Vector3 healthBarOffset;
	public Vector3 secondHealthBarOffset;
	/// <summary>
	/// Runtime flags and timestamps; like the properties above, they are not serialized by Unity.
	/// </summary>
	public bool heavenOfHell { get; set; }
	public bool hideHealth { get; set; }
	public bool _ShowHealthParameters { get; set; }
	public float _LastHitTime { get; set; }
}

//NME List Death
[Serializable]
public class scr_Nme_DeathParameters
{
	public bool showDeathParam;
	public bool useKineticRagdollSystem;
	public scr_Ragdoll ragdollComponent;
	public bool useRagdoll;
	public bool animatedRagdoll;
	public GameObject ragdoll;
	public float explosionHeightAdded;
	public int explosionForceMinimum;
	public bool useDeathFX;
	public GameObject normalDFX;
	public float normalDeathFxDuration = 2.0f;
	public float normalDeathFxHeight = 1.5f;
	public GameObject toDesactivateWhenDie_A;
	public GameObject toDesactivateWhenDie_B;
	public bool dontDropLoop;
	public bool dontSendStats;
	public float destroyIn = 0.4f;
	public List<Renderer> renderers;
	public List<Material> deathMaterials;
}

//NME List Audio
[Serializable]
public class scr_Nme_AudioParameters
{
	public bool showNMEAudio;
	public LoF_AudioItem move;
	public LoF_AudioItem attack;
	public LoF_AudioItem charge;
	public LoF_AudioItem hurt;
	public LoF_AudioItem deathBasic;
	public LoF_AudioItem deathLasthit;
	public LoF_AudioItem spawn;
	public LoF_AudioItem bark;
	public LoF_AudioItem stunned;
	public LoF_AudioItem unstunned;
	public LoF_AudioItem specialAbilities1;
	public LoF_AudioItem specialAbilities2;
	public LoF_AudioItem specialAbilities3;

	/// <summary>
	/// Fills the eventInstance of all thirteen audio slots with LoF_AudioUtilities.LoadSFX. A new
	/// slot added to this class is not loaded unless it gets a line here.
	/// </summary>
	public void LoadAllSounds()
	{
		move.eventInstance = LoF_AudioUtilities.LoadSFX(move);
		attack.eventInstance = LoF_AudioUtilities.LoadSFX(attack);
		charge.eventInstance = LoF_AudioUtilities.LoadSFX(charge);
		hurt.eventInstance = LoF_AudioUtilities.LoadSFX(hurt);
		deathBasic.eventInstance = LoF_AudioUtilities.LoadSFX(deathBasic);
		deathLasthit.eventInstance = LoF_AudioUtilities.LoadSFX(deathLasthit);
		spawn.eventInstance = LoF_AudioUtilities.LoadSFX(spawn);
		bark.eventInstance = LoF_AudioUtilities.LoadSFX(bark);
		stunned.eventInstance = LoF_AudioUtilities.LoadSFX(stunned);
		unstunned.eventInstance = LoF_AudioUtilities.LoadSFX(unstunned);
		specialAbilities1.eventInstance = LoF_AudioUtilities.LoadSFX(specialAbilities1);
		specialAbilities2.eventInstance = LoF_AudioUtilities.LoadSFX(specialAbilities2);
		specialAbilities3.eventInstance = LoF_AudioUtilities.LoadSFX(specialAbilities3);
	}
}

//NME List Shield
[Serializable]
public class scr_Nme_ShieldParameters
{
	public bool showShieldParam;
	public bool useShield;
	public bool ShieldActive { get; set; }

	public GameObject[] shieldObjectsToDesactivate;
	public GameObject[] shieldObjectsToActivate;
	public bool destroyOnlyByPower;
	public bool totalShieldUntilBreaked;
	public float staggerDelay;
	public bool useExplosionForceOnShield;
	public bool ignoreDoT;
	public float minForceOnShield;
	public float maxForceOnShield;
	public float minUpwardForceOnShield;
	public float maxUpwardForceOnShield;
}

//NME List Buff
[Serializable]
public class scr_Nme_BuffParameters
{
	/// <summary>
	/// Buff items remove themselves from this list in RemoveBuff when they end, so the list holds
	/// only buffs that have not yet ended.
	/// </summary>
	public List<Nme_BuffItem> buffList = new List<Nme_BuffItem>();
}

//----------------------------------------------- Debuff item -------------------------------------------
#region DEBUFF
[Serializable]
public abstract class Nme_BuffItem
{
	public string buffName;
	public nmeBuffTypeEnum buffType;
	public endBuffOptionsEnum endBuffOptions;
	/// <summary>
	/// durationParam is the lifetime for DurationTimer buffs and durationTimer is the elapsed time.
	/// Both are compared in UpdateBuff and reset in ResetBuffDurationTimer.
	/// </summary>
	protected float durationParam;
	protected float durationTimer;
	protected bool ignoreTimeSlow;
	/// <summary>
	/// Defaults to an empty lambda so EndBuff can invoke it without a null check. Callers can
	/// replace it or chain onto it with +=.
	/// </summary>
	public Action<Nme_BuffItem> endCallback = (a) => { };

	/// <summary>
	/// Most subclasses pick UntilDeath when duration is 0 and DurationTimer otherwise, then pass
	/// the result here. This constructor stores whatever it is given without checking.
	/// </summary>
	public Nme_BuffItem(string name, nmeBuffTypeEnum type, endBuffOptionsEnum endBuffby = endBuffOptionsEnum.UntilDeath, float duration = 0, bool timeSlowIgnore = false)
	{
		buffName = name;
		buffType = type;
		durationParam = duration;
		endBuffOptions = endBuffby;
		ignoreTimeSlow = timeSlowIgnore;
	}

	public int TotalDamage { get; protected set; }

	public virtual void EnteringBuff(scr_NmeMain nmeScript) { }

	/// <summary>
	/// Only DurationTimer buffs age here. Each frame adds Time.deltaTime, multiplied by the
	/// avatar's GetReverseTimeRatio when ignoreTimeSlow is set and by 1 otherwise. The comparison
	/// is strict: with duration 3, the buff ends on the first frame where the timer goes above 3.
	/// </summary>
	public virtual void UpdateBuff(scr_NmeMain nmeScript) 
	{
		if (endBuffOptions != endBuffOptionsEnum.DurationTimer)
			return;
		durationTimer += Time.deltaTime * (ignoreTimeSlow ? scr_GOList.Instance.GetCurrentAvatarScript().GetReverseTimeRatio() : 1);
		if (durationTimer > durationParam)
		{
			EndBuff(nmeScript);
		}
	}

	/// <summary>
	/// This base version notifies the enemy through OnBuffEnd. Overrides reach that notification
	/// only when they call base.
	/// </summary>
	protected virtual void EndingBuff(scr_NmeMain nmeScript) { nmeScript.OnBuffEnd(this); }

	/// <summary>
	/// Removes by reference, so only this exact instance leaves the list.
	/// </summary>
	protected virtual void RemoveBuff(scr_NmeMain nmeScript)
	{
		nmeScript.buffParameters.buffList.Remove(this);
	}

	/// <summary>
	/// Returns 0 for buffs that are not timed. For example, duration 5 with 1.2 elapsed returns
	/// 3.8.
	/// </summary>
	public float GetDurationLeft()
	{
		if (endBuffOptions != endBuffOptionsEnum.DurationTimer)
			return 0;
		else
			return (durationParam - durationTimer);
	}

	/// <summary>
	/// The default of -1 keeps the current duration and only restarts the timer. Passing 0 switches
	/// the buff to UntilDeath. A positive value sets a new duration but leaves endBuffOptions as it
	/// is, so an UntilDeath buff stays untimed.
	/// </summary>
	public virtual void ResetBuffDurationTimer(float newDuration = -1)
	{
		if (newDuration > -1)
		{
			if (newDuration == 0)
			{
				endBuffOptions = endBuffOptionsEnum.UntilDeath;
			}
			durationParam = newDuration;
		}
		durationTimer = 0f;
	}

	/// <summary>
	/// The effect is undone while the buff is still in the list, then the buff is removed, then
	/// endCallback runs. A callback therefore sees the buff already gone from buffList.
	/// </summary>
	public void EndBuff(scr_NmeMain nmeScript)
	{
		EndingBuff(nmeScript);
		RemoveBuff(nmeScript);
		endCallback(this);
	}

	/// <summary>
	/// Each subclass returns a fixed value, so this reports the kind of buff rather than anything
	/// about its current state.
	/// </summary>
	public abstract bool IsDebuff();
}

/// <summary>
/// Scales movingParameters.Speed on entry and divides by the same ratio on exit. For example, speed
/// 4 with ratio 1.5 becomes 6, then returns to 4. A ratio of 0 would make the exit divide by zero.
/// </summary>
public class Nme_BuffItem_SpeedItem : Nme_BuffItem
{
	public Nme_BuffItem_SpeedItem(string name, float speedRatio, float duration = 0)
		: base(name, nmeBuffTypeEnum.SpeedUp, (duration == 0 ? endBuffOptionsEnum.UntilDeath : endBuffOptionsEnum.DurationTimer), duration)
	{
		_SpeedRatio = speedRatio;
	}

	float _SpeedRatio;

	public override void EnteringBuff(scr_NmeMain nmeScript)
	{
		base.EnteringBuff(nmeScript);
		nmeScript.movingParameters.Speed = nmeScript.movingParameters.Speed * _SpeedRatio;
	}

	/// <summary>
	/// Does not call base, so OnBuffEnd is not invoked when this buff ends.
	/// </summary>
	protected override void EndingBuff(scr_NmeMain nmeScript)
	{
		nmeScript.movingParameters.Speed = nmeScript.movingParameters.Speed / _SpeedRatio;
	}

	public override bool IsDebuff()
	{
		return false;
	}
}

/// <summary>
/// The constructor passes true for timeSlowIgnore, so both the duration and the tick timer advance
/// using the avatar's reverse time ratio.
/// </summary>
public class Nme_BuffItem_DoT : Nme_BuffItem
{
	public HitData hitParam;
	public float tickRate;
	public float _TickTimer;

	/// <summary>
	/// A tick of 0 becomes 0.01 seconds, so the while loop in UpdateBuff always has a positive
	/// step.
	/// </summary>
	public Nme_BuffItem_DoT(string name, HitData hitData, float tick = 0, float duration = 0) : base(name, nmeBuffTypeEnum.DoT, (duration == 0 ? endBuffOptionsEnum.UntilDeath : endBuffOptionsEnum.DurationTimer), duration, true)
	{
		hitParam = hitData;
		tickRate = (tick == 0 ? 0.01f : tick);
	}

	/// <summary>
	/// Applies one hit immediately on entry, before the first tick interval has passed.
	/// </summary>
	public override void EnteringBuff(scr_NmeMain nmeScript)
	{
		base.EnteringBuff(nmeScript);
		nmeScript.ReceiveDamage(hitParam);
	}

	/// <summary>
	/// While the shield ignores damage over time, no damage is dealt and the shield icon is added
	/// every frame. The tick timer is frozen during that time, but the duration still runs.
	/// </summary>
	public override void UpdateBuff(scr_NmeMain nmeScript)
	{
		if (nmeScript.shieldParams.ignoreDoT)
		{
			nmeScript.AddShieldIcon();
			base.UpdateBuff(nmeScript);
			return;
		}
		_TickTimer += Time.deltaTime * (ignoreTimeSlow ? scr_GOList.Instance.GetCurrentAvatarScript().GetReverseTimeRatio() : 1);
		// Several ticks can fire in one long frame. For example, with tickRate 0.5 and an
		// accumulated 1.2, two hits land and 0.2 carries over to the next frame.
		while (_TickTimer > tickRate)
		{
			nmeScript.ReceiveDamage(hitParam);
			_TickTimer -= tickRate;
		}
		base.UpdateBuff(nmeScript);
	}

	protected override void EndingBuff(scr_NmeMain nmeScript)
	{
		base.EndingBuff(nmeScript);
	}

	public override bool IsDebuff()
	{
		return false;
	}
}

/// <summary>
/// Defaults ignoreTimeSlow to true, unlike most other buffs in this file.
/// </summary>
public class Nme_BuffItem_Slowdown : Nme_BuffItem
{
	double _SpeedRatio;
	Nme_BuffItem_AddFX _FXBuff;
	Nme_BuffItem_AddPrefabMarker _MarkerBuff;

	public Nme_BuffItem_Slowdown(string name, float speedRatio, float duration = 0, bool ignoreTimeSlow = true)
		: base(name, nmeBuffTypeEnum.SlowDown, (duration == 0 ? endBuffOptionsEnum.UntilDeath : endBuffOptionsEnum.DurationTimer), duration, ignoreTimeSlow)
	{
		// Ratios of zero or below are clamped to 0.01, so the value passed to AddSlowdown and
		// later to RemoveSlowdown stays positive and matches.
		_SpeedRatio = speedRatio > 0 ? speedRatio : 0.01f;
	}
	public override void EnteringBuff(scr_NmeMain nmeScript)
	{
		base.EnteringBuff(nmeScript);
		nmeScript.AddSlowdown(_SpeedRatio);
		// The FX and icon helper buffs are created with duration 0, so they are UntilDeath and
		// stay until this buff's EndingBuff removes them.
		_FXBuff = new Nme_BuffItem_AddFX(buffName + "SlowFX", scr_GOList.Instance.GetCurrentAvatarScript().mobilityParameters.slowedNMEFX, true, 0f);
		nmeScript.AddBuff(_FXBuff);
		_MarkerBuff = new Nme_BuffItem_AddPrefabMarker(buffName + "SlowIcon", scr_MiscellaneousManager.Instance.iconSlow, 0f);
		nmeScript.AddBuff(_MarkerBuff);
	}

	/// <summary>
	/// Uses the same stored ratio and helper references that EnteringBuff set, so this only works
	/// after EnteringBuff has run.
	/// </summary>
	protected override void EndingBuff(scr_NmeMain nmeScript)
	{
		base.EndingBuff(nmeScript);
		nmeScript.RemoveSlowdown(_SpeedRatio);
		nmeScript.RemoveBuff(_FXBuff);
		nmeScript.RemoveBuff(_MarkerBuff);
	}

	public override bool IsDebuff()
	{
		return true;
	}
}

public class Nme_BuffItem_Frozen : Nme_BuffItem
{
	public Nme_BuffItem_Frozen(string name, float duration = 0)
		: base(name, nmeBuffTypeEnum.Frozen, (duration == 0 ? endBuffOptionsEnum.UntilDeath : endBuffOptionsEnum.DurationTimer), duration)
	{ }

	/// <summary>
	/// The animator speed saved on entry, restored when the buff ends.
	/// </summary>
	float _AnimatorSpeed;
	/// <summary>
	/// Stuns the enemy and sets the animator speed to 0, saving the previous speed so EndingBuff
	/// can restore it.
	/// </summary>
	public override void EnteringBuff(scr_NmeMain nmeScript)
	{
		base.EnteringBuff(nmeScript);
		nmeScript.SetStun(true);
		_AnimatorSpeed = nmeScript.myAnimator.speed;
		nmeScript.myAnimator.speed = 0f;
	}

	protected override void EndingBuff(scr_NmeMain nmeScript)
	{
		base.EndingBuff(nmeScript);
		nmeScript.SetStun(false);
		nmeScript.myAnimator.speed = _AnimatorSpeed;
	}

	public override bool IsDebuff()
	{
		return true;
	}
}

/// <summary>
/// Carries no effect of its own. Its presence in the list, through the Hunted type, is the whole
/// behaviour.
/// </summary>
public class Nme_BuffItem_Hunted : Nme_BuffItem
{
	public Nme_BuffItem_Hunted(string name, float duration = 0)
		: base(name, nmeBuffTypeEnum.Hunted, (duration == 0 ? endBuffOptionsEnum.UntilDeath : endBuffOptionsEnum.DurationTimer), duration)
	{ }
	public override bool IsDebuff()
	{
		return false;
	}
}

/// <summary>
/// Always UntilDeath, so it ends only when something calls EndBuff.
/// </summary>
public class Nme_BuffItem_HaveAvatarPower : Nme_BuffItem
{
	public Nme_BuffItem_HaveAvatarPower(string name)
		: base(name, nmeBuffTypeEnum.haveAvatarPower, endBuffOptionsEnum.UntilDeath)
	{ }

	/// <summary>
	/// Marks both the avatar's relic and mobility abilities as stolen, records a stat, plays a
	/// sound and flags this enemy on the off-screen indicator. HUD updates happen only when a level
	/// panel exists.
	/// </summary>
	public override void EnteringBuff(scr_NmeMain nmeScript)
	{
		base.EnteringBuff(nmeScript);
		scr_GOList.Instance.GetCurrentAvatarScript().relics.relicAbilityStolen = true;
		scr_GOList.Instance.GetCurrentAvatarScript().mobility.mobilityAbilityStolen = true;
		scr_StatsManager.Instance.AddStat("AvatarPowerStolen", 1);
		scr_PanelLevel panel = scr_PanelManager.Instance.GetPanelLevel();
		LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.gameplayElements.playerLostPower);
		scr_OffScreen_Indicator_Manager.Instance.SetStolen(true, ((Component)nmeScript).gameObject);
		if (panel)
		{
			panel.hudGlyphScript.PowerGetStolen(((Component)nmeScript).gameObject);
			panel.hudMobilityScript.PowerGetStolen(((Component)nmeScript).gameObject);
		}
	}

	public override void UpdateBuff(scr_NmeMain nmeScript)
	{
		base.UpdateBuff(nmeScript);
	}

	/// <summary>
	/// Gives the powers back and clears the stolen flag for this enemy's indicator.
	/// </summary>
	protected override void EndingBuff(scr_NmeMain nmeScript)
	{
		base.EndingBuff(nmeScript);
		scr_GOList.Instance.GetCurrentAvatarScript().RegainPowers();
		scr_OffScreen_Indicator_Manager.Instance.SetStolen(false, ((Component)nmeScript).gameObject);
	}

	public override bool IsDebuff()
	{
		return false;
	}
}

/// <summary>
/// Always timed, whatever duration is given. A duration of 0 ends it on the first frame with any
/// positive elapsed time.
/// </summary>
public class Nme_BuffItem_Confusing : Nme_BuffItem
{
	bool _showDebuffEffect;

	public Nme_BuffItem_Confusing(string name, float duration, bool showDebuffFX = false)
		: base(name, nmeBuffTypeEnum.Confusing, endBuffOptionsEnum.DurationTimer, duration)
	{
		_showDebuffEffect = showDebuffFX;
	}

	/// <summary>
	/// Momito enemies only get MomitoStun and return early, with no rotation, behaviour change or
	/// icon. The icon buff is added only when showDebuffFX was requested and the icon prefab
	/// exists.
	/// </summary>
	public override void EnteringBuff(scr_NmeMain nmeScript)
	{
		base.EnteringBuff(nmeScript);
		if (nmeScript.iAmMomito)
		{
			nmeScript.MomitoStun(true);
			return;
		}
		// Random yaw between 0 and 360 degrees, applied before the confusion rotation coroutine
		// starts.
		nmeScript.tr.localRotation = Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f);
		nmeScript.EndLastBehavior(true);
		nmeScript.SetConfuse(true);
		nmeScript.StartCoroutine(nmeScript.ChangeConfusionRotation());
		nmeScript.StartCoroutine(nmeScript.ChangeAnimationCo("Move"));
		if(_showDebuffEffect)
		{
			if (scr_MiscellaneousManager.Instance.iconConfused)
				nmeScript.AddBuff(new Nme_BuffItem_AddPrefabMarker(buffName + "ConfuseIcon", scr_MiscellaneousManager.Instance.iconConfused, 0f));
		}		
	}
	/// <summary>
	/// Removes the confusion icon by name even if it was never added.
	/// </summary>
	protected override void EndingBuff(scr_NmeMain nmeScript)
	{
		base.EndingBuff(nmeScript);
		if (nmeScript.iAmMomito)
		{
			nmeScript.MomitoStun(false);
			return;
		}
		nmeScript.SetConfuse(false);
		nmeScript.myAnimator.SetBool("Move", false);
		nmeScript.RemoveBuff(buffName + "ConfuseIcon");
	}
		
	public override bool IsDebuff()
	{
		return true;
	}
}

/// <summary>
/// Ends the current behaviour, stuns the enemy, starts the Stun animation and adds the stun icon
/// when its prefab exists. EndingBuff clears the animator bool and removes the icon by name.
/// </summary>
public class Nme_BuffItem_Stun : Nme_BuffItem
{
	public Nme_BuffItem_Stun(string name, float duration = 0f)
		: base(name, nmeBuffTypeEnum.Stun, (duration == 0 ? endBuffOptionsEnum.UntilDeath : endBuffOptionsEnum.DurationTimer), duration)
	{ }

	public override void EnteringBuff(scr_NmeMain nmeScript)
	{
		base.EnteringBuff(nmeScript);
		nmeScript.EndLastBehavior(true);
		nmeScript.SetStun(true);
		nmeScript.StartCoroutine(nmeScript.ChangeAnimationCo("Stun"));
		if (scr_MiscellaneousManager.Instance.iconStunned)
			nmeScript.AddBuff(new Nme_BuffItem_AddPrefabMarker(buffName + "StunIcon", scr_MiscellaneousManager.Instance.iconStunned, 0f));
	}
	protected override void EndingBuff(scr_NmeMain nmeScript)
	{
		base.EndingBuff(nmeScript);
		nmeScript.SetStun(false);
		nmeScript.myAnimator.SetBool("Stun", false);
		nmeScript.RemoveBuff(buffName + "StunIcon");
	}

	public override bool IsDebuff()
	{
		return true;
	}
}

/// <summary>
/// The size is read from localScale.x and applied to all three axes, so a non-uniform scale becomes
/// uniform. Movement is added as a percentage of the original speed. For example, speed 4 with
/// addedMoveSpeed 25 gives 4 × 0.25 = 1, so the new speed is 5.
/// </summary>
public class Nme_BuffItem_SoulOfAncestor : Nme_BuffItem
{
	float _SizeRatio;
	float _AddedHp;
	float _AddedMovementSpeed;
	float _AddedDamage;

	float _OriginalSize;
	float _OriginalSpeed;

	public Nme_BuffItem_SoulOfAncestor(string name, endBuffOptionsEnum endOption, float duration, float newSizeArg, float addedHpArg , float addedMoveSpeedArg, float addedDmgArg)
		: base(name, nmeBuffTypeEnum.SoulOfAncestor, endOption, duration)
	{
		_SizeRatio = newSizeArg;
		_AddedHp = addedHpArg;
		_AddedMovementSpeed = addedMoveSpeedArg;
		_AddedDamage = addedDmgArg;
	}

	public override void EnteringBuff(scr_NmeMain nmeScript)
	{
		base.EnteringBuff(nmeScript);

		_OriginalSize = nmeScript.transform.localScale.x;
		_OriginalSpeed = nmeScript.movingParameters.Speed;		

		nmeScript.transform.localScale = new Vector3(_OriginalSize * _SizeRatio, _OriginalSize * _SizeRatio, _OriginalSize * _SizeRatio);
		nmeScript.healthParameters.realHealth += _AddedHp;
		float health = nmeScript.GetMaxHealth();
		nmeScript.SetMaxHealth(health + _AddedHp);
		float speedRatio = _OriginalSpeed * (_AddedMovementSpeed * 0.01f);
		nmeScript.movingParameters.Speed += speedRatio;
		// The (int) cast truncates, so 2.7 adds 2. The exit subtracts the same truncated 2, which
		// keeps the two steps symmetric.
		nmeScript.generalParameters.MeleeDamageDealed += (int)_AddedDamage;
	}

	/// <summary>
	/// Speed is reset to the saved absolute value rather than reduced by the amount added, so any
	/// other speed change made during the buff is also overwritten. The position's y is then
	/// snapped to 0.
	/// </summary>
	protected override void EndingBuff(scr_NmeMain nmeScript)
	{
		base.EndingBuff(nmeScript);
		nmeScript.transform.localScale = new Vector3(_OriginalSize, _OriginalSize, _OriginalSize);
		nmeScript.healthParameters.realHealth -= _AddedHp;
		nmeScript.SetMaxHealth(nmeScript.GetMaxHealth() - _AddedHp);
		nmeScript.movingParameters.Speed = _OriginalSpeed;
		nmeScript.generalParameters.MeleeDamageDealed -= (int)_AddedDamage;
		nmeScript.transform.position = new Vector3(nmeScript.transform.position.x, 0, nmeScript.transform.position.z);
	}

	public override bool IsDebuff()
	{
		return false;
	}
}

/// <summary>
/// Carries no effect beyond the base timer logic. Its haveLifeDrained type is what other code can
/// check.
/// </summary>
public class Nme_BuffItem_HaveLifeDrained : Nme_BuffItem
{
	public Nme_BuffItem_HaveLifeDrained(string name)
		: base(name, nmeBuffTypeEnum.haveLifeDrained, endBuffOptionsEnum.UntilDeath)
	{ }

	public override void EnteringBuff(scr_NmeMain nmeScript)
	{
		base.EnteringBuff(nmeScript);
	}

	public override void UpdateBuff(scr_NmeMain nmeScript)
	{
		base.UpdateBuff(nmeScript);
	}

	protected override void EndingBuff(scr_NmeMain nmeScript)
	{
		base.EndingBuff(nmeScript);
	}

	public override bool IsDebuff()
	{
		return false;
	}
}

/// <summary>
/// Timed with ignoreTimeSlow set to true. It places a bomb marker on entry and removes it on exit.
/// </summary>
public class Nme_BuggItem_AddBombMarker : Nme_BuffItem
{
	GameObject _BuffMarkerToAdd;

	public Nme_BuggItem_AddBombMarker(string name, GameObject prefab, float duration)
		: base(name, nmeBuffTypeEnum.AddPrefabMarker, (duration == 0 ? endBuffOptionsEnum.UntilDeath : endBuffOptionsEnum.DurationTimer), duration, true)
	{
		_BuffMarkerToAdd = prefab;
	}

	public override void EnteringBuff(scr_NmeMain nmeScript)
	{
		base.EnteringBuff(nmeScript);
		nmeScript.AddBombMarker(_BuffMarkerToAdd);
	}

	public override void UpdateBuff(scr_NmeMain nmeScript)
	{
		base.UpdateBuff(nmeScript);
	}

	protected override void EndingBuff(scr_NmeMain nmeScript)
	{
		base.EndingBuff(nmeScript);
		nmeScript.RemoveBombMarker();
	}

	public override bool IsDebuff()
	{
		return false;
	}
}

public class Nme_BuffItem_AddPrefabMarker : Nme_BuffItem
{
	GameObject _BuffMarkerToAdd;

	public Nme_BuffItem_AddPrefabMarker(string name, GameObject prefab, float duration)
		: base(name, nmeBuffTypeEnum.AddPrefabMarker, (duration == 0 ? endBuffOptionsEnum.UntilDeath : endBuffOptionsEnum.DurationTimer), duration)
	{
		_BuffMarkerToAdd = prefab;
	}

	/// <summary>
	/// When dontShowIndicator is set, no marker is created, but EndingBuff still calls
	/// DeletePrefabMarkerByBuff with the same prefab.
	/// </summary>
	public override void EnteringBuff(scr_NmeMain nmeScript)
	{
		base.EnteringBuff(nmeScript);
		if (nmeScript.generalParameters.dontShowIndicator)
		{
			return;
		}
		nmeScript.AddPrefabMarkerByBuff(_BuffMarkerToAdd);
	}

	public override void UpdateBuff(scr_NmeMain nmeScript)
	{
		base.UpdateBuff(nmeScript);
	}

	protected override void EndingBuff(scr_NmeMain nmeScript)
	{
		base.EndingBuff(nmeScript);
		nmeScript.DeletePrefabMarkerByBuff(_BuffMarkerToAdd);
	}

	public override bool IsDebuff()
	{
		return false;
	}
}

public class Nme_BuffItem_AddFX : Nme_BuffItem
{
	GameObject _FXPrefab;
	GameObject _FX;
	bool _FitScale;

	public Nme_BuffItem_AddFX(string name, GameObject prefab, bool fitScale,float duration, bool ignoreTimeSlow = false)
		: base(name, nmeBuffTypeEnum.AddPrefabMarker, (duration == 0 ? endBuffOptionsEnum.UntilDeath : endBuffOptionsEnum.DurationTimer), duration, ignoreTimeSlow)
	{
		_FitScale = fitScale;
		_FXPrefab = prefab;
	}

	public override void EnteringBuff(scr_NmeMain nmeScript)
	{
		base.EnteringBuff(nmeScript);
		if (nmeScript.generalParameters.dontShowIndicator)
		{
			return;
		}
		Vector3 pos = nmeScript.generalParameters.toAim.transform.position;
		// The scale is capped at 2.5. With fitScale it is twice the trigger radius, otherwise 1.
		// For example, radius 0.8 gives 1.6, and radius 2 gives 4, which is capped to 2.5.
		_FX = nmeScript.AddPrefabFXByBuff(_FXPrefab, pos, Mathf.Min(2.5f, (_FitScale ? nmeScript.myTriggerRadius * 2 : 1)));
	}

	/// <summary>
	/// If dontShowIndicator skipped the spawn, _FX is still null when it is passed here.
	/// </summary>
	protected override void EndingBuff(scr_NmeMain nmeScript)
	{
		base.EndingBuff(nmeScript);
		nmeScript.DeletePrefabFXByBuff(_FX);
	}

	public override bool IsDebuff()
	{
		return false;
	}
}

/// <summary>
/// Neither override calls base. The enemy's materials are saved before the swap and restored as an
/// array on exit.
/// </summary>
public class Nme_BuffItem_ChangeMat : Nme_BuffItem
{
	Material newMat;
	Material[] oldMats;
	public Nme_BuffItem_ChangeMat(string name, float duration, Material newMaterial)
		: base(name, nmeBuffTypeEnum.SoulOfAncestor, (duration == 0 ? endBuffOptionsEnum.UntilDeath : endBuffOptionsEnum.DurationTimer), duration)
	{
		newMat = newMaterial;
	}

	public override void EnteringBuff(scr_NmeMain nmeScript)
	{
		oldMats = nmeScript.GetMaterials();
		nmeScript.ChangeMaterial(newMat);
	}

	protected override void EndingBuff(scr_NmeMain nmeScript)
	{
		nmeScript.ChangeMaterial(oldMats);
	}

	public override bool IsDebuff()
	{
		return false;
	}
}

/// <summary>
/// Adds a flat amount to BonusDamage and subtracts the same amount on exit. The berserk icon buff
/// is added without checking that its prefab exists.
/// </summary>
public class Nme_BuffItem_InfarktBuff : Nme_BuffItem
{
	int _AddedDamage;

	float _OriginalSize;
	float _OriginalSpeed;

	public Nme_BuffItem_InfarktBuff(string name, endBuffOptionsEnum endOption, float duration, int addedDmgArg)
		: base(name, nmeBuffTypeEnum.SoulOfAncestor, endOption, duration)
	{
		_AddedDamage = addedDmgArg;
	}

	public override void EnteringBuff(scr_NmeMain nmeScript)
	{
		base.EnteringBuff(nmeScript);
		nmeScript.BonusDamage += _AddedDamage;
		nmeScript.AddBuff(new Nme_BuffItem_AddPrefabMarker(buffName + "BerserkIcon", scr_MiscellaneousManager.Instance.iconBerserk, 0f));
	}

	protected override void EndingBuff(scr_NmeMain nmeScript)
	{
		base.EndingBuff(nmeScript);
		nmeScript.BonusDamage -= _AddedDamage;
		nmeScript.RemoveBuff(buffName + "BerserkIcon");
	}

	public override bool IsDebuff()
	{
		return false;
	}
}

/// <summary>
/// Tagged Immune, but adds no effect beyond the base timer.
/// </summary>
public class Nme_BuffItem_Vortex : Nme_BuffItem
{
	public Nme_BuffItem_Vortex(string name, float duration)
		: base(name, nmeBuffTypeEnum.Immune, (duration == 0 ? endBuffOptionsEnum.UntilDeath : endBuffOptionsEnum.DurationTimer), duration)
	{ }

	public override void EnteringBuff(scr_NmeMain nmeScript)
	{
		base.EnteringBuff(nmeScript);
	}

	public override void UpdateBuff(scr_NmeMain nmeScript)
	{
		base.UpdateBuff(nmeScript);
	}

	protected override void EndingBuff(scr_NmeMain nmeScript)
	{
		base.EndingBuff(nmeScript);
	}

	public override bool IsDebuff()
	{
		return false;
	}
}

/// <summary>
/// Adds its weakness string to immunityWeaknesses on entry and removes that same string on exit.
/// </summary>
public class Nme_BuffItem_Immunity : Nme_BuffItem
{
	string _Weakness;
	public Nme_BuffItem_Immunity(string name, string weakness, float duration)
		: base(name, nmeBuffTypeEnum.Immune, (duration == 0 ? endBuffOptionsEnum.UntilDeath : endBuffOptionsEnum.DurationTimer), duration)
	{
		_Weakness = weakness;
	}

	public override void EnteringBuff(scr_NmeMain nmeScript)
	{
		base.EnteringBuff(nmeScript);
		nmeScript.immunityWeaknesses.Add(_Weakness);
	}

	public override void UpdateBuff(scr_NmeMain nmeScript)
	{
		base.UpdateBuff(nmeScript);
	}

	protected override void EndingBuff(scr_NmeMain nmeScript)
	{
		base.EndingBuff(nmeScript);
		nmeScript.immunityWeaknesses.Remove(_Weakness);
	}

	public override bool IsDebuff()
	{
		return false;
	}
}

/// <summary>
/// IsImmuneNoWeakness is a single bool, so ending any one of these buffs clears it, even if another
/// one is still active.
/// </summary>
public class Nme_BuffItem_ImmunityNoWeakness : Nme_BuffItem
{
	public Nme_BuffItem_ImmunityNoWeakness(string name, float duration)
		: base(name, nmeBuffTypeEnum.Immune, (duration == 0 ? endBuffOptionsEnum.UntilDeath : endBuffOptionsEnum.DurationTimer), duration)
	{ }

	public override void EnteringBuff(scr_NmeMain nmeScript)
	{
		base.EnteringBuff(nmeScript);
		nmeScript.IsImmuneNoWeakness = true;
	}

	public override void UpdateBuff(scr_NmeMain nmeScript)
	{
		base.UpdateBuff(nmeScript);
	}

	protected override void EndingBuff(scr_NmeMain nmeScript)
	{
		base.EndingBuff(nmeScript);
		nmeScript.IsImmuneNoWeakness = false;
	}

	public override bool IsDebuff()
	{
		return false;
	}
}

/// <summary>
/// Links the enemy to a target for the lifetime of the buff.
/// </summary>
public class Nme_BuffItem_DmgLink : Nme_BuffItem
{
	private scr_NmeMain _Target;

	public Nme_BuffItem_DmgLink(string name, scr_NmeMain target, float duration = 0)
		: base(name, nmeBuffTypeEnum.DmgLink, (duration == 0 ? endBuffOptionsEnum.UntilDeath : endBuffOptionsEnum.DurationTimer), duration)
	{
		_Target = target;
	}

	public override void EnteringBuff(scr_NmeMain nmeScript)
	{
		base.EnteringBuff(nmeScript);
		nmeScript.DmgLinkedTarget = _Target;
	}

	public override void UpdateBuff(scr_NmeMain nmeScript)
	{
		base.UpdateBuff(nmeScript);
		// Unity's overloaded bool and Equals(null) both count a destroyed target as null. In that
		// case the buff ends itself even though its time has not run out.
		if (!_Target || ((UnityEngine.Object)_Target).Equals(null))
		{
			EndBuff(nmeScript);
		}
	}

	/// <summary>
	/// Clears the link and, when the enemy also has a buff named DmgThroughLinkFX, ends that buff
	/// as well.
	/// </summary>
	protected override void EndingBuff(scr_NmeMain nmeScript)
	{
		base.EndingBuff(nmeScript);
		nmeScript.DmgLinkedTarget = null;
		Nme_BuffItem linkedFXBuff = nmeScript.GetBuff("DmgThroughLinkFX");
		if(linkedFXBuff != null)
		{
			linkedFXBuff.EndBuff(nmeScript);
		}
	}

	public override bool IsDebuff()
	{
		return true;
	}
}



#endregion
