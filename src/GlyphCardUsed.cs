/// <summary>
/// Which kind of glyph card a glyph key opened, as reported to analytics.
/// </summary>
public enum GlyphCardUsed
{
	Glyph,
	Health,
	Skill
}
