using UnityEngine;

/// <summary>
/// Each hit on the decoy drops mana (souls for Rasimov), within a budget per second.
/// </summary>
[System.Serializable]
public class scr_MobilityBaitPinata : scr_Power
{
	public int manaPerHit;
	public int maxManaPerSeconds;
	public float xpDropChance;
	public int maxXpPerSeconds;
	public GameObject fx;
}
