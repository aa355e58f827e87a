using UnityEngine;
using LoF;

/// <summary>
/// Each hit the avatar takes drops loot as if an enemy had been finished off.
/// </summary>
[System.Serializable]
public class scr_PassiveSelfLastHit : scr_Power
{
	/// <summary>
	/// The enemy type whose last-hit loot is dropped.
	/// </summary>
	public creatureTypeEnum lootAs;
	public float lootMultiple = 1f;

	public void SpawnLoot(Vector3 pos)
	{
		scr_LootManager.instance.SpawnNMEMana(lootAs, true, pos, lootMultiple, true);
	}
}
