/*
 * Modifier kinds, from InfiniteCharge at 0 to Chtulhu at 11.
 */
namespace LoF
{
	public enum modifierTypeEnum
	{
		InfiniteCharge,
		NoCharge,
        GoldMonster,
        IceFloor,
        HeavenOrHell,
        GlitchedGlyph,
        VoidRoom,
        ResourceSteal,
        HellOrHell,
        Wind,
        NoUI,
        Chtulhu
	}
}
