/*
 * Color tiers: Grey at 0, lvl1 to lvl6 as 1 to 6, and Gold at 7.
 */
namespace LoF
{
    public enum colorType
    {
        Grey,
        lvl1,
        lvl2,
        lvl3,
        lvl4,
        lvl5,
        lvl6,
        Gold
    }
}
