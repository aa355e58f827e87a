/// <summary>
/// How a buff ends: UntilDeath, which is 0 and the default, or DurationTimer.
/// </summary>
public enum endBuffOptionsEnum
{
	UntilDeath,
	DurationTimer
}
