/// <summary>
/// Three difficulty levels from 0 to 2, with NoobMode as the default.
/// </summary>
public enum Difficulty
{
    NoobMode = 0,
    NormalMode = 1,
    HardcoreMode = 2
}
