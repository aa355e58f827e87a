/*
 * Holds each passive power of the talent tree as its own serialized field, so code can reach one
 * by name, as the discount passive's RefreshPrices and scr_Power's price code reach
 * passive.discount. GetAllPower gathers these fields into one list, which RefreshPrices walks to
 * reset every power's price. A passive declared here but not listed in GetAllPower is left out of
 * that walk.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The passive powers of the talent tree.
/// </summary>
[System.Serializable]
public class scr_PassiveManager : scr_PowerManager
{
	public scr_Power levitation;
	public scr_PassiveTrapInvulnerability trapInvulnerability;
	public scr_PassiveStoneSkin stoneSkin;
	public scr_PassiveInvulnerabilityExtended invulnerabilityExtended;
	public scr_PassiveSelfLastHit selfLastHit;
	public scr_PassiveFrozenRevenge frozenRevenge;
	public scr_PassiveLowHealthHeal lowHealthHeal;
	public scr_PassiveMaxHealth maxHealth1;
	public scr_PassiveMaxHealth maxHealth2;
	public scr_PassiveSpeedIncrease speedIncrease;
	public scr_PassiveExtraLoot extraLoot;
	public scr_PowerWithFX bonusHealthOrb;
	public scr_PowerWithFX xpOrbExtention;
	public scr_PassiveMoneyDrop moneyDrop;
	public scr_PassiveObstacleLoot obstacleLoot;
	public scr_PassiveMasterKey masterKey;
	public scr_PassiveDiscount discount;
	public scr_Power cardSeeThrough;
	public scr_PassiveChangeCard changeCard;
	public scr_Power specialCard;
	public scr_Power freeUpgrade;

	/// <summary>
	/// The fields from here on back powers whose own classes state they are for Mukai or Rasimov.
	/// </summary>
	public scr_Power mukaiTrapDetection;
	public scr_PassiveMukaiExtraBossReveal mukaiExtraBossReveal;

	public scr_PassiveRasimovExtraHealthDrop rasimovExtraHealthDrop;
	public scr_PassiveRasimovExtraXpDrop rasimovExtraXpDrop;
	public scr_PassiveRasimovBloodKarma rasimovBloodKarma;
	public scr_PassiveRasimovBloodierKarma rasimovBloodierKarma;
	public scr_PassiveRasimovHardToKill rasimovHardToKill;
	public scr_PassiveRasimovEasySacrifice rasimovEasySacrifice;
	public scr_PassiveRasimovLevelupBonus rasimovLevelupBonus;

	public override List<scr_Power> GetAllPower()
	{
		// A new list is built on each call, so adding to or removing from it leaves the fields
		// untouched. maxHealth1 and maxHealth2 are two separate entries of one type.
		return new List<scr_Power>
		{
			levitation, trapInvulnerability, stoneSkin, invulnerabilityExtended, selfLastHit, frozenRevenge, lowHealthHeal,
			maxHealth1, maxHealth2, speedIncrease, extraLoot, bonusHealthOrb, xpOrbExtention, moneyDrop, obstacleLoot,
			masterKey, discount, cardSeeThrough, changeCard, specialCard, freeUpgrade,
			mukaiTrapDetection, mukaiExtraBossReveal,
			rasimovExtraHealthDrop, rasimovExtraXpDrop, rasimovBloodKarma, rasimovBloodierKarma, rasimovHardToKill,
			rasimovEasySacrifice, rasimovLevelupBonus
		};
	}

	public override LoF.aptitudeCategoryEnum GetPowerType()
	{
		return LoF.aptitudeCategoryEnum.Passive;
	}

	public override scr_Power GetRandomStartingPower()
	{
		// Random.Range with int bounds excludes the upper bound, so any index from 0 to Count - 1
		// can be drawn. UnlockedPowers must hold at least one power, or the index is out of range.
		return UnlockedPowers[Random.Range(0, UnlockedPowers.Count)];
	}
}
