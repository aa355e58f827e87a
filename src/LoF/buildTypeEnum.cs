/*
 * Build kinds: Tester at 0, the default, then Release and Demo.
 */
namespace LoF
{
    public enum buildTypeEnum
    {
        Tester,
        Release,
        Demo
    }
}
