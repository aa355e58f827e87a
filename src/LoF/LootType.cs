/*
 * Loot kinds numbered by declaration order, Health at 0 through HealthRasimov at 30; UNDEFINED
 * sits at 7, between Chest and GlyphKey, and inserting any member renumbers all that follow it.
 */
namespace LoF
{
    public enum lootType
    {
    	Health,
    	Key,
    	Power,
    	Mana,
    	Scroll,
    	Relic,
    	Chest,
    	UNDEFINED,
    	GlyphKey,
    	Karma,
        AdditionalMaxHealth,
        AdditionalRelicCharge,
        AdditionalMobilityCharge,
        ExtraCardMystery,
        ExtraCardSacrifical,
        ExtraCardUpgrade,
        CardPowerBypass,
        CardPowerRuneRevealer,
        CardPowerRandom,
        BigKarma,
        MaxHealth,
        SkillPassive,
        SkillMobility,
        SkillAttack,
        LifeEssence,
        BouncingHealth,
        CardPowerCompass,
        ExtraCardResource,
        ExtraCardFreeUpgrade,
        LongLifeEssence,
        HealthRasimov
    }
}
