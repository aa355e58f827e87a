/*
 * Five power tiers, Tier1 at value 0 through Tier5 at 4.
 */
namespace LoF
{
	public enum powerTiersEnum
	{
        Tier1,
        Tier2,
        Tier3,
        Tier4,
        Tier5
	}
}
