/// <summary>
/// Two alien depop timings; OnAbduction is 0 and so the default.
/// </summary>
public enum AlienDepop
{
    OnAbduction = 0,
    AfterAbduction = 1
}
