// Stand-in for A* Pathfinding: paths, as computed by AstarPath and handed back through the Seeker.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	public delegate void OnPathDelegate(Path p);

	public abstract class Path
	{
		/// <summary>The way to follow: the start point, the nodes between, and the end point moved onto the last node.</summary>
		public List<Vector3> vectorPath = new List<Vector3>();
		public List<GraphNode> path = new List<GraphNode>();
		public bool error;
		public string errorLog = "";
		internal OnPathDelegate callback;

		internal void Fail(string message)
		{
			error = true;
			errorLog += message;
			vectorPath.Clear();
			path.Clear();
		}
	}

	/// <summary>A path from one point to another.</summary>
	public class ABPath : Path
	{
		internal Vector3 startPoint, endPoint;

		public static ABPath Construct(Vector3 start, Vector3 end, OnPathDelegate callback)
		{
			return new ABPath { startPoint = start, endPoint = end, callback = callback };
		}
	}
}
