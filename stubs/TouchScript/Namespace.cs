// Stand-in for TouchScript: the scripts only name the namespace TouchScript.Gestures in a using
// directive and call nothing in it, so it holds no public types.
namespace TouchScript.Gestures
{
	static class NamespaceMarker
	{
	}
}
