/*
 * Holds one field per mobility power, grouped by branch (jump, burst, bait, damage-through ghost,
 * missile, time slow), with each base power followed by its upgrades. GetAllPower builds a fresh
 * list of them on every call, and the flag properties hold shared state, such as onTimeSlow, which
 * the time slow reads.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The mobility (shadow walk) powers of the talent tree.
/// </summary>
[System.Serializable]
public class scr_MobilityManager : scr_PowerManager
{
	public scr_MobilityJump jump;
	public scr_MobilityJumpBuff jumpBuff;
	public scr_MobilityJumpPushBack jumpPushBack;
	public scr_MobilityJumpBladeRing jumpBladeRing;
	public scr_MobilityBurst burst;
	public scr_MobilityBurstFrozen burstFrozen;
	public scr_MobilityBurstVortex burstVortex;
	public scr_MobilityBurstRemaining burstRemaining;
	public scr_MobilityBait bait;
	public scr_MobilityBaitExplosive baitExplosive;
	public scr_MobilityBaitPinata baitPinata;
	public scr_MobilityBaitReflective baitReflective;
	public scr_MobilityDmgThrough dmgThrough;
	public scr_MobilityDmgThroughHunterMark dmgThroughHunterMark;
	public scr_MobilityDmgThroughSlow dmgThroughSlow;
	public scr_MobilityDmgThroughLink dmgThroughLink;
	public scr_MobilityDmgThroughFlame dmgThroughFlame;
	public scr_MobilityMissile missile;
	public scr_MobilityMissileExtra missileExtra;
	public scr_MobilityMissileConfusion missileConfusion;
	public scr_MobilityMissileExplosive missileExplosive;
	public scr_MobilityTimeSlow timeSlow;
	public scr_MobilityTimeSlowDoT timeSlowDoT;
	public scr_MobilityTimeSlowAmplifier timeSlowAmplifier;

	/// <summary>
	/// Mobility damage is multiplied by this in hardcore mode.
	/// </summary>
	public float damageMultipleHard = 1f;

	public bool needClickOnPC { get; set; }
	public bool mobilityAbilityStolen { get; set; }
	/// <summary>
	/// While true, scr_MobilityTimeSlow.GetCurrentTimeScale returns the slow's timeScale; while
	/// false it returns 1.
	/// </summary>
	public bool onTimeSlow { get; set; }

	public override List<scr_Power> GetAllPower()
	{
		return new List<scr_Power>
		{
			jump, jumpBuff, jumpPushBack, jumpBladeRing,
			burst, burstFrozen, burstVortex, burstRemaining,
			bait, baitExplosive, baitPinata, baitReflective,
			dmgThrough, dmgThroughHunterMark, dmgThroughSlow, dmgThroughLink, dmgThroughFlame,
			missile, missileExtra, missileConfusion, missileExplosive,
			timeSlow, timeSlowDoT, timeSlowAmplifier
		};
	}

	public override LoF.aptitudeCategoryEnum GetPowerType()
	{
		return LoF.aptitudeCategoryEnum.Mobility;
	}

	public override scr_Power GetRandomStartingPower()
	{
		// Uniform pick among UnlockedPowers: the integer Random.Range excludes its upper bound, so
		// with 3 powers the index is 0, 1 or 2. An empty list still gives index 0, and the lookup
		// throws.
		return UnlockedPowers[Random.Range(0, UnlockedPowers.Count)];
	}
}
