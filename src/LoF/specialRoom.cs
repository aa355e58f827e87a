/*
 * Special room kinds, from Upgrade at 0 through RandomLoot at 16, numbered apart from
 * roomTypeEnum.
 */
namespace LoF
{
    public enum specialRoom
    {
    	Upgrade,
    	Shop,
    	DoubleShop,
    	SmallChest,
    	MediumChest,
    	LargeChest,
    	Sacrificial,
    	Prison,
    	BigKarma,
    	Glyph,
    	Secret,
    	Glyph_Upgrade,
    	Glyph_Health,
        Ressource,
        Baby,
        Skip,
        RandomLoot
    }
}
