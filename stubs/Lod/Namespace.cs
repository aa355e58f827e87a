// Stand-in for the Lod library (namespace Lod): the scripts only name the namespace Lod in a using
// directive and call nothing in it, so it holds no public types.
namespace Lod
{
	static class NamespaceMarker
	{
	}
}
