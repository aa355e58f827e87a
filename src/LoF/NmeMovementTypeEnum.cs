/*
 * Movement kinds: Walking at 0, the default, and Flying at 1.
 */
namespace LoF
{
	public enum nmeMovementTypeEnum
	{
		Walking,
		Flying
	}
}
