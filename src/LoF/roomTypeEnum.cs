/*
 * Room kinds, from Combat at 0 through Skip at 8.
 */
namespace LoF
{
    public enum roomTypeEnum
    {
        Combat,
        Upgrade,
        Shop,
        Mystery,
        UNUSED,
        Glyph,
        Sacrificial,
        Ressource,
        Skip
    }
}
