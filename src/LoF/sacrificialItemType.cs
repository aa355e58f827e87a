/*
 * Sacrificial item kinds: Glyph 0, GlyphUpgrade 1, GlyphAffix 2.
 */
namespace LoF
{
    public enum sacrificialItemType
    {
        Glyph,
        GlyphUpgrade,
        GlyphAffix
    }
}
