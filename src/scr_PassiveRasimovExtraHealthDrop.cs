using UnityEngine;
using LoF;

/// <summary>
/// Rasimov: killed enemies may drop a health pickup.
/// </summary>
[System.Serializable]
public class scr_PassiveRasimovExtraHealthDrop : scr_Power
{
	public float dropChance;
	public float dropChanceLastHit;

	public void SpawnExtraHealth(Vector3 pos, bool lastHit)
	{
		if (Random.value < (lastHit ? dropChanceLastHit : dropChance))
			scr_LootManager.instance.SpawnLoot(lootType.HealthRasimov, pos, 0, 2);
	}
}
