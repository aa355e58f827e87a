/// <summary>
/// Reactivation byName or for All; byName is 0, so unset fields pick it.
/// </summary>
public enum reactivationOptionEnum
{
	byName,
	All
}
