/// <summary>
/// Cinematic values are explicit and out of declaration order: Logo is 0 and so the default, None
/// is 1, Intro is 9, and 3 and 10 are unused.
/// </summary>
public enum Cinematics
{
    None = 1,
    Logo = 0,
    Intro = 9,
    AeonBG2 = 2,
    AeonFates2 = 4,
    AeonFates3 = 5,
    AeonFates4 = 6,
    AeonFates5 = 7,
    AeonFates6 = 8,
    BigMoBG = 11,
    BigMoFates1 = 12,
    BigMoFates2 = 13,
    BigMoFates3 = 14,
    BigMoFates4 = 15,
    BigMoFates5 = 16,
    MukaiBG = 17,
    MukaiFates1 = 18,
    MukaiFates2 = 19,
    MukaiFates3 = 20,
    MukaiFates4 = 21,
    MukaiFates5 = 22,
    RasimovBG = 23,
    RasimovFates1 = 24,
    RasimovFates2 = 25,
    RasimovFates3 = 26,
    RasimovFates4 = 27,
    RasimovFates5 = 28
}
