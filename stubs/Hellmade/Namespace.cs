// Stand-in for Hellmade Sound: the scripts only name the namespace Hellmade.Sound in a using
// directive and call nothing in it, so it holds no public types.
namespace Hellmade.Sound
{
	static class NamespaceMarker
	{
	}
}
