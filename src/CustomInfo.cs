/// <summary>
/// Four info categories: memory, screen size, low performance and room, numbered from zero.
/// </summary>
public enum CustomInfo
{
    Memory = 0,
    ScreenSize = 1,
    LowPerf = 2,
    Room = 3
}
