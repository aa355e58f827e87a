// Stand-in for A* Pathfinding: the nearest-node query's constraint and result.
using UnityEngine;

namespace Pathfinding
{
	public class NNConstraint
	{
		/// <summary>Bit i selects graph i of AstarPath.graphs.</summary>
		public int graphMask = -1;
		public bool constrainWalkability = true;
		public bool walkable = true;

		internal bool Suitable(GraphNode node)
		{
			return !constrainWalkability || node.Walkable == walkable;
		}
	}

	public struct NNInfo
	{
		public GraphNode node;
		/// <summary>The query point moved inside the node's cell, at the node's height.</summary>
		public Vector3 clampedPosition;

		internal NNInfo(GraphNode node, Vector3 clampedPosition)
		{
			this.node = node;
			this.clampedPosition = clampedPosition;
		}
	}
}
