/*
 * Reward sizes; UNDEFINED sits at 4, between Big and Double at 5.
 */
namespace LoF
{
	public enum rewardType
	{
		None,
		Small,
        Medium,
		Big,
		UNDEFINED,
		Double
	}
}
