/*
 * A feedback enum whose only member, None, has value 0.
 */
namespace LoF
{
    public enum feedBack
    {
    	None
    }
}
