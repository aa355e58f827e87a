using LoF;
using UnityEngine;

/// <summary>
/// Chooses which floors carry a gold card and on which kind of card, and applies the gold bonus to
/// room configs. Gold shops are cheaper, gold upgrades free, gold challenges and modifiers give
/// rewardMultiplier times their reward.
/// </summary>
public class scr_GoldCardManager : MonoBehaviour
{
	public static scr_GoldCardManager Instance;

	public bool activated = true;
	public bool debugAssigns;
	public float priceShopModifier = 0.5f;
	public int rewardMultiplier = 2;

	// Weights for the number of floors holding a gold card (index = count), for each floor, and for
	// each kind of card: combat, mystery, upgrade, shop, glyph, challenge, resource.
	public int[] goldCardQtyTickets = { 0, 2, 3, 1 };
	public int[] levelTickets = { 1, 1, 1, 1, 1, 1 };
	public int[] cardTypeTickets = { 3, 2, 2, 2, 2, 1, 1 };

	bool[] _GoldCardInLevel = new bool[6];

	void Awake()
	{
		Instance = this;
	}

	public void DistributeGoldCards()
	{
		for (int i = 0; i < _GoldCardInLevel.Length; i++)
		{
			_GoldCardInLevel[i] = false;
		}
		if (!activated)
		{
			return;
		}
		// A chosen floor's weight drops to 0, so no floor is picked twice.
		int[] levels = (int[])levelTickets.Clone();
		int qty = Mathf.Min(scr_WorkManager.WeightedProbability(goldCardQtyTickets), levels.Length);
		for (int i = 0; i < qty; i++)
		{
			int level = scr_WorkManager.WeightedProbability(levels);
			levels[level] = 0;
			_GoldCardInLevel[level] = true;
		}
	}

	/// <summary>
	/// levelIdx is 1-based.
	/// </summary>
	public bool LevelContainGoldCard(int levelIdx)
	{
		return activated && _GoldCardInLevel[levelIdx - 1];
	}

	/// <summary>
	/// The kind of card turned gold; the challenge kind is left out on a floor with a resource card
	/// and the resource kind on a floor with a challenge.
	/// </summary>
	public int GetAffectedCard(bool levelHaveRessourceCard)
	{
		int[] tickets = (int[])cardTypeTickets.Clone();
		tickets[levelHaveRessourceCard ? 5 : 6] = 0;
		return scr_WorkManager.WeightedProbability(tickets);
	}

	public void ApplyCombatMods(scr_RoomConfig config)
	{
		SetGold(config, "Combat");
		config.reward = rewardType.Double;
	}

	public void ApplyChallengeMods(scr_RoomConfig config)
	{
		SetGold(config, "Challenge");
	}

	public void ApplyGlyphMods(scr_RoomConfig config)
	{
		SetGold(config, "Glyph");
	}

	public void ApplyMysteryMods(scr_RoomConfig config)
	{
		SetGold(config, "Mystery");
		config.special = specialRoom.LargeChest;
		config.containShop = config.containUpgrade = false;
	}

	public void ApplyRessourceMods(scr_RoomConfig config)
	{
		SetGold(config, "Ressource");
	}

	public void ApplyShopMods(scr_RoomConfig config)
	{
		SetGold(config, "Shop");
	}

	public void ApplyUpgradeMods(scr_RoomConfig config)
	{
		SetGold(config, "Upgrade");
	}

	void SetGold(scr_RoomConfig config, string kind)
	{
		config.isGold = true;
		if (debugAssigns)
		{
			Debug.Log("ApplyGold" + kind);
		}
	}
}
