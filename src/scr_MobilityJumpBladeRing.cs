using UnityEngine;

/// <summary>
/// Landing a jump throws a ring of blades and hurts more.
/// </summary>
[System.Serializable]
public class scr_MobilityJumpBladeRing : scr_Power
{
	public float extraDamage;
	public GameObject bladeRingPrefab;
}
