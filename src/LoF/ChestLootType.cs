/*
 * Kinds of chest loot, from Health at 0 to MaxAll at 8.
 */
namespace LoF
{
    public enum chestLootType
    {
        Health,
        Key,
        Power,
        Mana,
        Relic,
        Karma,
        BigKarma,
        LifeEssence,
        MaxAll
    }

}
