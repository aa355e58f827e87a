/*
 * Chest kinds, from Small at 0 through Tutorial at 5.
 */
namespace LoF
{
    public enum chestType
    {
        Small,
        Medium,
        Large,
        RandomLoot,
        Boss,
        Tutorial
    }
}
