/*
 * Extra card kinds, from Mystery at 0 through Resource at 5.
 */
namespace LoF
{
    public enum extraCardType
    {
        Mystery,
        Sacrificial,
        Upgrade,
        Glyph,
        FreeUpgrade,
        Resource
    }
}
