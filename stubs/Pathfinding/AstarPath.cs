// Stand-in for A* Pathfinding: AstarPath, the scene's pathfinder (AstarPath.active) and its grid graphs.
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
	public static AstarPath active;

	/// <summary>Graph i is the one picked by bit i of a graph mask.</summary>
	public GridGraph[] graphs = { new GridGraph() };
	/// <summary>How far GetNearest looks for a node that meets the constraint.</summary>
	public float maxNearestNodeDistance = 100f;

	bool scanned;
	readonly List<KeyValuePair<float, Bounds>> pendingUpdates = new List<KeyValuePair<float, Bounds>>();

	void Awake() { active = this; }

	void Start() { if (!scanned) Scan(); }

	void OnDestroy() { if (active == this) active = null; }

	void Update()
	{
		for (int i = 0; i < pendingUpdates.Count; i++)
		{
			if (pendingUpdates[i].Key > Time.time) continue;
			Bounds bounds = pendingUpdates[i].Value;
			pendingUpdates.RemoveAt(i--);
			EnsureScanned();
			foreach (GridGraph g in graphs)
				if (g != null) g.UpdateArea(bounds);
		}
	}

	/// <summary>Builds every graph's nodes from the colliders there are now.</summary>
	public void Scan()
	{
		foreach (GridGraph g in graphs)
			if (g != null) g.Scan();
		scanned = true;
	}

	void EnsureScanned() { if (!scanned) Scan(); }

	/// <summary>Checks again, at the next frame, the nodes touched by the bounds.</summary>
	public void UpdateGraphs(Bounds bounds) { UpdateGraphs(bounds, 0f); }

	public void UpdateGraphs(Bounds bounds, float delay)
	{
		pendingUpdates.Add(new KeyValuePair<float, Bounds>(Time.time + delay, bounds));
	}

	/// <summary>
	/// The nearest node, of the graphs in the constraint's mask, that meets the constraint within maxNearestNodeDistance;
	/// when there is none, the nearest node of those graphs whatever it is (node is null only when they have no node).
	/// </summary>
	public NNInfo GetNearest(Vector3 position, NNConstraint constraint)
	{
		EnsureScanned();
		int mask = constraint != null ? constraint.graphMask : -1;
		GraphNode best = null;
		float bestSqr = float.PositiveInfinity;
		if (constraint != null)
			Nearest(position, mask, constraint.Suitable, maxNearestNodeDistance * maxNearestNodeDistance, ref best, ref bestSqr);
		if (best == null)
			Nearest(position, mask, null, float.PositiveInfinity, ref best, ref bestSqr);
		return best == null ? new NNInfo() : new NNInfo(best, best.graph.ClampToNode(best, position));
	}

	void Nearest(Vector3 position, int mask, System.Predicate<GraphNode> filter, float maxSqr, ref GraphNode best, ref float bestSqr)
	{
		for (int i = 0; i < graphs.Length && i < 32; i++)
			if (graphs[i] != null && (mask & (1 << i)) != 0)
				graphs[i].Nearest(position, filter, maxSqr, ref best, ref bestSqr);
	}

	/// <summary>
	/// Fills the path: from the walkable node nearest the start (graphs of the mask) to the node nearest the end
	/// among those reachable from it.
	/// </summary>
	internal void Calculate(ABPath p, int graphMask)
	{
		EnsureScanned();
		GraphNode start = null;
		float sqr = float.PositiveInfinity;
		Nearest(p.startPoint, graphMask, n => n.Walkable, maxNearestNodeDistance * maxNearestNodeDistance, ref start, ref sqr);
		if (start == null)
		{
			p.Fail("Couldn't find a walkable node close to the start point. ");
			return;
		}
		GridGraph graph = start.graph;
		GraphNode end = null;
		sqr = float.PositiveInfinity;
		graph.Nearest(p.endPoint, n => n.area == start.area, float.PositiveInfinity, ref end, ref sqr);
		List<GraphNode> nodes = end == null ? null : graph.FindPath(start, end);
		if (nodes == null)
		{
			p.Fail("Searched the whole area but could not reach the end node. ");
			return;
		}
		p.path = nodes;
		p.vectorPath = new List<Vector3>(nodes.Count + 1) { p.startPoint };
		for (int i = 1; i < nodes.Count - 1; i++) p.vectorPath.Add((Vector3)nodes[i].position);
		p.vectorPath.Add(graph.ClampToNode(end, p.endPoint));
	}
}
