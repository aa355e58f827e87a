/*
 * Three combat tiers, Easy, Medium and Hard, numbered 0 to 2.
 */
namespace LoF
{
	public enum combatType
	{
		Easy,
		Medium,
		Hard
	}
}
