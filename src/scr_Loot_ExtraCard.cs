/*
 * SetType stores the extra card kind and sets the matching loot type; once the avatar picks the
 * loot up, OnLoot passes that kind to the current level's card table.
 */
using LoF;

/// <summary>
/// Adds an extra card of its type to the table's carpet.
/// </summary>
public class scr_Loot_ExtraCard : scr_Loot
{
	public extraCardType type;

	public void SetType(extraCardType newType)
	{
		type = newType;
		switch (type)
		{
			case extraCardType.Sacrificial:
				lootType = lootType.ExtraCardSacrifical;
				break;
			case extraCardType.Upgrade:
				lootType = lootType.ExtraCardUpgrade;
				break;
			case extraCardType.FreeUpgrade:
				lootType = lootType.ExtraCardFreeUpgrade;
				break;
			case extraCardType.Resource:
				lootType = lootType.ExtraCardResource;
				break;
			// Any kind not listed above, mystery included, is tagged as a mystery extra card.
			default:
				lootType = lootType.ExtraCardMystery;
				break;
		}
	}

	protected override void OnLoot()
	{
		scr_ResourceManager.Instance.currentLevel.cardTable.AddExtraCard(type);
	}
}
