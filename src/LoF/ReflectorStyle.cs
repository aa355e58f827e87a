/*
 * Reflector styles: Pulse at 0, Amplifier at 1, Bait at 2.
 */
namespace LoF
{
	public enum reflectorStyle
	{
		Pulse,
		Amplifier,
		Bait
	}
}
