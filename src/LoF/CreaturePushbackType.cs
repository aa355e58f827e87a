/*
 * Creature pushback kinds, with normal as the zero default.
 */
namespace LoF
{
    public enum creaturePushbackType
    {
        normal,
        heavy,
        immovable
    }
}
