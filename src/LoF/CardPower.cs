/*
 * Card power kinds, with None declared last, so it takes the value 6.
 */
namespace LoF
{
	public enum cardPower
	{
		ChangeCard,
		SpecialCard,
		BypassCard,
		BossRuneRevealer,
		RandomEffect,
		Compass,
		None
	}
}
