// Stand-in for Odin Inspector: the scripts only name the namespace Sirenix.OdinInspector in a
// using directive and call nothing in it, so it holds no public types.
namespace Sirenix.OdinInspector
{
	static class NamespaceMarker
	{
	}
}
