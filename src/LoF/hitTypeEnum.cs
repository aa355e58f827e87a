/*
 * Hit kinds with explicit values, from None at 0 through Magic at 5.
 */
namespace LoF
{
    public enum hitTypeEnum
    {
        None = 0,
        Basic = 1,
        Techno = 2,
        Holy = 3,
        Devil = 4,
        Magic = 5,
    }
}
