using UnityEngine;

/// <summary>
/// The burst hurts more and freezes the enemies that survive it.
/// </summary>
[System.Serializable]
public class scr_MobilityBurstFrozen : scr_Power
{
	public float freezeTime;
	public GameObject frozenNMEFX;
	public float extraDamage;
}
