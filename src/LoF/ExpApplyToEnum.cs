/*
 * Death kinds an exp setting applies to, with Both as value 2.
 */
namespace LoF
{
    public enum expApplyToEnum
    {
        OnlyNormalDeath,
        OnlyLastHitDeath,
        Both
    }
}
