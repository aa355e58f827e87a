/*
 * Declares three avatar enums, each numbered from zero: animation states with None as the default,
 * three relic animations, and three control-release modes.
 */
namespace LoF
{
	public enum avatarAnimationStateEnum
	{
		None,
		Idle,
		Attack,
		FrontRun,
		BackRun,
		LeftRun,
		RightRun,
		Death,
		ShadowWalk,
		Jump,
		Landing,
		SuperShot,
		Summon,
		Charge,
		Reset,
		Teleport,
		EnterRoom,
		BuyOut,
		ExitTutorial,
		LootBossRune
	}

	public enum avatarRelicAnimationEnum
	{
		SuperShot,
		Summon,
		Charge
	}

	public enum avatarRelicControlRelease
	{
		Instant,
		ByAnimation,
		Manual
	}
}
