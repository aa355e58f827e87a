using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the avatar's four power categories and the talent tree price ranges; saves and loads
/// the power state of the run.
/// </summary>
public class scr_PowerInfoManager : MonoBehaviour
{
	public static scr_PowerInfoManager instance;

	public scr_PassiveManager passive;
	public scr_MobilityManager mobility;
	public scr_AttackPowerManager attack;
	public scr_RelicManager relics;

	/// <summary>
	/// Price range (min, max) of each tier, tier 0 first: in mana, and in health for Rasimov.
	/// </summary>
	public Vector2[] manaPriceByTier;
	public Vector2[] healthPriceByTier;

	void Awake()
	{
		if (instance && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
	}

	scr_PowerManager[] Managers { get { return new scr_PowerManager[] { attack, passive, mobility }; } }

	/// <summary>
	/// Passive, attack or mobility power of that name; null if there is none.
	/// </summary>
	public scr_Power FindPowerByName(string internalName)
	{
		foreach (scr_PowerManager manager in Managers)
		{
			if (manager.PowerDict.ContainsKey(internalName))
				return manager.PowerDict[internalName];
		}
		return null;
	}

	/// <summary>
	/// Number of upgrades bought in the run (permanent buffs are not counted).
	/// </summary>
	public void SendSkillCountStat()
	{
		int count = 0;
		foreach (scr_PowerManager manager in Managers)
			count += manager.GetAllPower().FindAll(power => power.IsActive && !power.fromPermBuff).Count;
		scr_StatsManager.Instance.SetStat("CurrentUpgradeCount", count, StatOverride.KeepNew);
	}

	public void DeactivateAllPower()
	{
		foreach (scr_PowerManager manager in Managers)
			manager.DisableAll();
	}

	public void SaveState(scr_SaveState save)
	{
		mobility.SaveState(ref save.mobilities);
		passive.SaveState(ref save.passives);
		attack.SaveState(ref save.attackPowers);
		relics.SaveState(save);
		// Whether a first skill was bought in each tree, which TalentTreeManager gives back.
		save.hasBoughtPassiveSkill = TalentTreeManager.Instance.hasBoughtPassiveSkill;
		save.hasBoughtAttackSkill = TalentTreeManager.Instance.hasBoughtAttackSkill;
		save.hasBoughtMobilitySkill = TalentTreeManager.Instance.hasBoughtMobilitySkill;
	}

	public void LoadStrate(scr_SaveState save)
	{
		// LoadState empties the dictionary it reads, so it gets a copy and the save stays whole.
		if (save.mobilities != null)
			mobility.LoadState(new Dictionary<string, scr_SaveState.SavedPower>(save.mobilities));
		if (save.passives != null)
			passive.LoadState(new Dictionary<string, scr_SaveState.SavedPower>(save.passives));
		if (save.attackPowers != null)
			attack.LoadState(new Dictionary<string, scr_SaveState.SavedPower>(save.attackPowers));
		relics.LoadState(save);
	}
}
