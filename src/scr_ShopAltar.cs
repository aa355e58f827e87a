using System;
using LoF;
using UnityEngine;

/// <summary>
/// An altar of a shop room. It offers one item, drawn at start from its entry and price type;
/// standing on it opens its page ("Altar" + altarIndex), stepping off closes it, and a bought item
/// drops on the altar as loot.
/// </summary>
public class scr_ShopAltar : MonoBehaviour
{
	public int altarIndex;
	public resourceType priceType = resourceType.Mana;
	/// <summary>As ShopItem reads it: item kind (shopAltarItemType), quantity, unused, lowest and highest price.</summary>
	public int[] itemEntry = new int[5];
	public float reach = 1.5f;

	public ShopItem item { get; private set; }

	private bool _Open;

	void Start()
	{
		item = new ShopItem(altarIndex, itemEntry, priceType, scr_GOList.Instance.currentActiveRoom.myConfig.isGold);
	}

	void Update()
	{
		Vector3 offset = scr_GOList.Instance.GetCurrentAvatarScript().tr.position - transform.position;
		offset.y = 0f;
		bool onAltar = !item.bought && offset.sqrMagnitude <= reach * reach;
		if (onAltar == _Open)
			return;

		_Open = onAltar;
		if (onAltar)
			scr_PanelManager.Instance.GetOrAddPanel("Altar" + altarIndex).GetComponentInChildren<scr_AltarShopButton>().Show(this);
		else
			scr_PanelManager.Instance.DeletePanel("Altar" + altarIndex, true);
	}

	/// <summary>
	/// Pays the price and drops the item. Health must stay above the price; false when the player
	/// cannot pay.
	/// </summary>
	public bool Buy()
	{
		int owned = scr_ResourceManager.Instance.GetResource(priceType);
		if (item.bought || (priceType == resourceType.Health ? owned <= item.price : owned < item.price))
			return false;

		scr_ResourceManager.Instance.SetResourceChanges(priceType, -item.price, Vector2.zero, false);
		item.GetBought();
		// Shop kinds and loot kinds share their names (one spelt differently), not their numbers.
		lootType loot = (lootType)Enum.Parse(typeof(lootType), item.type.ToString().Replace("Sacrificial", "Sacrifical"));
		// Mana and health take the quantity as their value; other loot drops once per unit.
		int drops = loot == lootType.Mana || loot == lootType.Health || loot == lootType.Relic ? 1 : item.qty;
		for (int i = 0; i < drops; i++)
			scr_LootManager.instance.SpawnLoot(loot, transform.position, loot == lootType.Relic ? item.relic : item.qty);
		return true;
	}
}
