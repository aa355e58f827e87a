/// <summary>
/// Eighteen option values, 0 to 17 in order, mixing menu navigation entries with toggles such as
/// invincibility.
/// </summary>
public enum CustomOption
{
    Menu = 0,
    Return = 1,
    Info = 2,
    ReturnFromInto = 3,
    Shadow = 4,
    Nothing = 5,
    Invincible = 6,
    SpawnUpgrade = 7,
    FX = 8,
    GetAllGlyph = 9,
    Damage = 10,
    Skip = 11,
    ListOfEmails = 12,
    AutoAim = 13,
    Switch = 14,
    GoldenStun = 15,
    Reset = 16,
    Achievement = 17
}
