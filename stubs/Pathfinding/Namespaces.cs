// Stand-in for A* Pathfinding: the namespaces that the game's files name in `using` without calling anything from them.
namespace Pathfinding.Serialization.JsonFx
{
	internal static class NamespaceMarker { }
}

namespace Pathfinding.Ionic.Zip
{
	internal static class NamespaceMarker { }
}
