/*
 * Shared enums plus CharLevel, a struct pairing a CharacterEnum with an integer level.
 */
namespace LoF
{
    public enum AchievementType
    {
        DontSend,
        Hidden,
        Progression,
        Challenge,
        Fate
    }

    public enum Axe
    {
        X,
        Y,
        Z
    }

    public enum BehaviorUpdateResult
    {
        READY,
        SUCCESS,
        RUNNING,
        FAILURE
    }

    public enum BuffButtonState
    {
        Bought,
        CanBuy,
        Ready,
        Locked,
        Poor
    }

    /// <summary>
    /// This is a separate type from the lowercase cardPower enum in the same namespace, because C#
    /// names are case-sensitive, and the two order their members differently.
    /// </summary>
    public enum CardPower
    {
        Bypass,
        ChangeCard,
        SpecialCard,
        RevealBossRunne,
        Random
    }

    public struct CharLevel
    {
        public CharacterEnum character;
        public int level;
    }

    public enum CharacterEnum
    {
        /// <summary>
        /// All is -1 so the named characters start at 0: Aeon 0, BigMo 1, Mukai 2, Rasimov 3.
        /// </summary>
        All = -1,
        Aeon,
        BigMo,
        Mukai,
        Rasimov
    }

    public enum CurveType
    {
        Sqrt,
        FakeSqrt,
        Linear,
        Squared,
        Cubed,
        Parabola,
        SmoothLinear,
        SmoothEnd,
    }

    public enum FloatingTextType
    {
        TapToContinue,
        Generic
    }

    public enum GlyphCardUsed
    {
        /// <summary>
        /// These literals are decimal, one digit per part, not binary; 1, 10 and 100 share no set
        /// bits, so OR-ing them equals adding, e.g. Glyph | Skill gives 11, which is SkillAndGlyph.
        /// </summary>
        None            = 000,

        Glyph           = 001,
        Skill           = 010,
        SkillAndGlyph   = 011,

        Health          = 100,
        HealthAndGlyph  = 101,
        HealthAndSkill  = 110,
        
        All             = 111
    }

    public enum InTutorialEnum
    {
        NotInTutorial,
        ControlsTutorial,
        CardsTutorial
    }

    public enum LevelRewards
    {
        PermanentBuff,
        Skill,
        Character,
        Colors
    }

    public enum PrevScreen
    {
        None,
        Lobby,
        Fates,
        PermanentBuff,
        Grimoire,
        PremiumCard,
        TalentTree,
        Options,
        Pause,
        GameOver,
        Splash
    }
}
