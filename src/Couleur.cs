/// <summary>
/// The colours a GizmoDad draws in.
/// </summary>
public enum Couleur
{
	white,
	red
}
