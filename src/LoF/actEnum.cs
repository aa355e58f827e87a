/*
 * Three acts, Act1 at value 0 through Act3 at 2.
 */
namespace LoF
{
    public enum actEnum
    {
    	Act1,
    	Act2,
    	Act3
    }
}
