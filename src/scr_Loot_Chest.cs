using System.Collections.Generic;
using LoF;
using UnityEngine;

/// <summary>
/// A chest opens when the avatar comes close, spending a key if it is locked, and throws out its
/// loot. An opened chest stays in place, disabled.
/// </summary>
public class scr_Loot_Chest : scr_Loot
{
	public chestType type;
	public bool locked;
	public List<lootType> loots = new List<lootType>();
	public float openRadius = 2f;

	void Awake()
	{
		// Chests are placed where they must stand, so they only pop up in place.
		throwRadius = 0;
	}

	public override bool CanBeLooted()
	{
		return false;
	}

	protected override void Update()
	{
		if ((scr_GOList.Instance.GetCurrentAvatarScript().tr.position - transform.position).sqrMagnitude > openRadius * openRadius)
		{
			return;
		}
		if (locked)
		{
			if (scr_ResourceManager.Instance.GetResource(resourceType.Key) <= 0)
			{
				return;
			}
			scr_ResourceManager.Instance.SetResourceChanges(resourceType.Key, -1);
			locked = false;
		}
		Open();
	}

	public void AddLoot(lootType loot)
	{
		loots.Add(loot);
	}

	public void Cheat()
	{
		if (enabled)
		{
			locked = false;
			Open();
		}
	}

	void Open()
	{
		enabled = false;
		foreach (lootType loot in loots)
		{
			scr_LootManager.instance.SpawnLoot(loot, transform.position);
		}
	}
}
