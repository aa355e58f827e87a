/// <summary>
/// Two sides of an HP check; above is 0, the default.
/// </summary>
public enum conditionCheckHPState
{
	above,
	below
}
