// Stand-in for A* Pathfinding: graph nodes and Int3, the fixed-point position they carry.
using UnityEngine;

namespace Pathfinding
{
	/// <summary>A position in thousandths of a world unit.</summary>
	public struct Int3
	{
		internal const int Precision = 1000;
		public int x, y, z;

		internal Int3(Vector3 v)
		{
			x = Mathf.RoundToInt(v.x * Precision);
			y = Mathf.RoundToInt(v.y * Precision);
			z = Mathf.RoundToInt(v.z * Precision);
		}

		public static explicit operator Vector3(Int3 p) { return new Vector3(p.x / (float)Precision, p.y / (float)Precision, p.z / (float)Precision); }
	}

	/// <summary>A cell of a grid graph.</summary>
	public class GraphNode
	{
		internal readonly GridGraph graph;
		internal readonly int gridX, gridZ;
		/// <summary>Connected component of walkable nodes (0 when not walkable).</summary>
		internal int area;

		public Int3 position;
		public bool Walkable { get; internal set; }

		internal GraphNode(GridGraph graph, int x, int z, Vector3 worldPosition)
		{
			this.graph = graph;
			gridX = x;
			gridZ = z;
			position = new Int3(worldPosition);
			Walkable = true;
		}
	}
}
