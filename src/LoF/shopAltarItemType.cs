/*
 * Shop altar item kinds, from Mana at 0 through LifeEssence at 16; the order differs from
 * lootType, e.g. Mana is 0 here but 3 there.
 */
namespace LoF
{
	public enum shopAltarItemType
	{
		Mana,
		Health,
		Key,
		Power,
		Relic,
		ExtraCardMystery,
		ExtraCardSacrificial,
		ExtraCardUpgrade,
		CardPowerBypass,
		CardPowerRuneRevealer,
		CardPowerRandom,
		AdditionalRelicCharge,
		AdditionalMobilityCharge,
		MaxHealth,
        GlyphKey,
        CardPowerCompass,
        LifeEssence
	}
}
