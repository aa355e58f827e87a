/// <summary>
/// How a stat takes a new value: replaced by it, or kept at the higher or the lower of the two.
/// </summary>
public enum StatOverride
{
	KeepNew,
	Max,
	Min
}
