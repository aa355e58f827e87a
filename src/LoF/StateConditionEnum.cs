/*
 * Condition-set outcomes: AllValid at 0, AnyValid at 1, AllUnvalid at 2.
 */
namespace LoF
{
	public enum stateConditionEnum
	{
		AllValid,
		AnyValid,
		AllUnvalid
	}
}
