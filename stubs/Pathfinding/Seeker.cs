// Stand-in for A* Pathfinding: Seeker, the component that asks AstarPath for a path and hands it back at the next frame.
using System.Collections;
using Pathfinding;
using UnityEngine;

public class Seeker : MonoBehaviour
{
	/// <summary>Called with each finished path for which StartPath was given no callback.</summary>
	public OnPathDelegate pathCallback;

	Path pending;

	/// <summary>Starts a path, cancelling the one still pending; the enabled SimpleSmoothModifiers on this object smooth it.</summary>
	public Path StartPath(Path p, OnPathDelegate callback, int graphMask)
	{
		if (pending != null) pending.Fail("Canceled by a newer path request. ");
		pending = p;
		if (gameObject.activeInHierarchy) StartCoroutine(Deliver(p, callback, graphMask));
		else Complete(p, callback, graphMask);
		return p;
	}

	IEnumerator Deliver(Path p, OnPathDelegate callback, int graphMask)
	{
		int frame = Time.frameCount;
		while (Time.frameCount == frame) yield return null;
		if (p == pending) Complete(p, callback, graphMask);
	}

	void Complete(Path p, OnPathDelegate callback, int graphMask)
	{
		pending = null;
		AstarPath astar = AstarPath.active;
		ABPath ab = p as ABPath;
		if (astar == null) p.Fail("No AstarPath object in the scene. ");
		else if (ab == null) p.Fail("Only ABPath is supported. ");
		else astar.Calculate(ab, graphMask);
		if (!p.error)
			foreach (SimpleSmoothModifier modifier in GetComponents<SimpleSmoothModifier>())
				if (modifier.enabled) modifier.Apply(p);
		if (p.callback != null) p.callback(p);
		OnPathDelegate handler = callback ?? pathCallback;
		if (handler != null) handler(p);
	}
}
