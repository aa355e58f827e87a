/*
 * Holds the talent tree's basic attack powers as inspector-set fields and gives the power manager
 * base what it asks for. GetAllPower gathers them into one list, GetPowerType tags them as basic
 * attack aptitudes, and GetRandomStartingPower picks among the unlocked ones.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The basic attack powers of the talent tree.
/// </summary>
[System.Serializable]
public class scr_AttackPowerManager : scr_PowerManager
{
	public scr_AttackPowerPulse pulse;
	public scr_AttackPowerExtraDamage extraDamage;
	public scr_AttackPowerExtraDamage extraDamage2;
	public scr_AttackPowerExtraRange extraRange;
	public scr_AttackPowerSpectral spectral;
	public scr_AttackPowerPiercing piercing;
	public scr_AttackPowerStun stun;
	public scr_AttackPowerChainLightning chainLightning;
	public scr_PowerAreaDamage pulseExplosive;
	public scr_AttackPowerLowHealth lowHealthPowerup;
	public scr_AttackPowerHoarder hoarder;
	public scr_AttackPowerBerzerk berzerk;
	public scr_AttackPowerCrit crit;
	public scr_AttackPowerRelicDamage relicDamage;
	public scr_AttackPowerExtraCharge extraCharge;
	public scr_AttackPowerMeleeDamage meleeDamage;
	public scr_AttackPowerDamageAura damageAura;
	public scr_AttackPowerDeathCloud deathCloud;
	public scr_AttackPowerDrone drone;
	/// <summary>
	/// drone and tesla share the scr_AttackPowerDrone type, each with its own drone list and
	/// settings.
	/// </summary>
	public scr_AttackPowerDrone tesla;

	public scr_Power bigMoOverload;
	public scr_AttackPowerMukaiReflective mukaiReflectiveAttack;
	public scr_Power mukaiExplosiveShield;

	/// <summary>
	/// Builds a fresh list on each call; a power added as a field must also be listed here to be
	/// included.
	/// </summary>
	public override List<scr_Power> GetAllPower()
	{
		return new List<scr_Power>
		{
			pulse, extraDamage, extraDamage2, extraRange, spectral, piercing, stun, chainLightning, pulseExplosive,
			lowHealthPowerup, hoarder, berzerk, crit, relicDamage, extraCharge, meleeDamage, damageAura, deathCloud,
			drone, tesla,
			bigMoOverload, mukaiReflectiveAttack, mukaiExplosiveShield
		};
	}

	public override LoF.aptitudeCategoryEnum GetPowerType()
	{
		return LoF.aptitudeCategoryEnum.BasicAttack;
	}

	public override scr_Power GetRandomStartingPower()
	{
		// Random.Range with ints excludes its max, so with three unlocked powers the index is 0, 1
		// or 2.
		return UnlockedPowers[Random.Range(0, UnlockedPowers.Count)];
	}
}
