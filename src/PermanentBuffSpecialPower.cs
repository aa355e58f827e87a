/// <summary>
/// The special powers a permanent buff can give.
/// </summary>
public enum PermanentBuffSpecialPower
{
	LastWord,
	ShadowBind,
	Overload,
	EnergyTransfer,
	ProjectileReflection,
	ExplosiveShield,
	TrapVisibility,
	BossRuneReveal,
	LevelUpBonus,
	ExtraHealthDrop,
	HardtoKill,
	ExtraXPOrbDrop,
	EasySacrifice,
	BloodKarma,
	BloodierKarma
}
