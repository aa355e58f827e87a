/*
 * Declares achievement enums: three condition kinds and four period scopes.
 */
namespace LoF
{
    public enum achievementCondition
    {
        HigherEqual,
        Equal,
        MinusEqual
    }

    public enum achievementPeriod
    {
        Global,
        Playthrough,
        Room,
        Level
    }
}
