/// <summary>
/// Two distance-check cases, in_ and out_; in_ is 0, the default.
/// </summary>
public enum conditionDistanceEnum
{
	in_,
	out_
}
