/// <summary>
/// What an off-screen indicator points at. Each sub-manager of the indicators is set up for one of
/// these.
/// </summary>
public enum IndicatorsTypeEnum
{
	Nme,
	NmeStandard,
	MiniBoss,
	Boss,
	Hunted,
	MarkedMan,
	AggroZone,
	Chest,
	ChestLocked,
	Key,
	GlyphKey,
	Glyph,
	Health,
	MaxHealth,
	LifeEssence,
	Karma,
	Power,
	MaxGlyphCharge,
	MaxMobilityCharge,
	ExtraCard,
	BypassCard,
	Compass,
	BossRune,
	BossReveal
}
