/*
 * Boss names: Boss_1 at value 0 and Boss_2 at 1.
 */
namespace LoF
{
    public enum bossNamesEnum
    {
    	Boss_1,
    	Boss_2
    }
}
