using UnityEngine;

/// <summary>
/// For duration seconds after a shadow walk starts, enemies drop more loot.
/// </summary>
[System.Serializable]
public class scr_PassiveExtraLoot : scr_Power
{
	public float duration;
	/// <summary>
	/// Percent points added to the extra-loot roll.
	/// </summary>
	public float extraLootChance;
	/// <summary>
	/// Only last-hit drops are boosted.
	/// </summary>
	public bool specialDeathOnly;
	public float standardManaMultiple = 1f;
	public float additionalMana;
	public float standardXpMultiple = 1f;
	public float additionalXp;

	float _EndTime = float.MinValue;

	public bool isOn { get { return Time.time < _EndTime; } }

	public void Start()
	{
		_EndTime = Time.time + duration;
	}

	public float GetExtraLootChance()
	{
		return IsActive && isOn ? extraLootChance : 0f;
	}

	public override void Reset(scr_Avatar av)
	{
		_EndTime = float.MinValue;
	}
}
