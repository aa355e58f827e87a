/*
 * Challenge rewards, with MaxHealth as the only one, and five challenge kinds.
 */
namespace LoF
{
	public enum challengeRewardEnum
	{
		MaxHealth
	}

	public enum challengeTypeEnum
	{
		NoDamage,
		NoShadowWalk,
		Hitman,
		Timed,
        ManaGenerator
	}
}
