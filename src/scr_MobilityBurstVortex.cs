using UnityEngine;

/// <summary>
/// A vortex draws the enemies within radius for duration seconds, then the burst goes off,
/// hurting more.
/// </summary>
[System.Serializable]
public class scr_MobilityBurstVortex : scr_Power
{
	public GameObject vortexPrefab;
	public float duration;
	public float radius;
	public float extraDamage;
}
