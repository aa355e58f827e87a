/*
 * Aptitude categories, from Default at 0 through PermanentBuff at 5.
 */
namespace LoF
{
	public enum aptitudeCategoryEnum
	{
		Default,
		Relic,
		Mobility,
		Passive,
		BasicAttack,
		PermanentBuff
	}
}
