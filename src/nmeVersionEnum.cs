/// <summary>
/// Two values, V1 and Tuto; an unset field holds V1, which is 0.
/// </summary>
public enum nmeVersionEnum
{
	V1,
	Tuto
}
