// Stand-in for A* Pathfinding: SimpleSmoothModifier, which the Seeker on the same object applies to each path it returns.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	public class SimpleSmoothModifier : MonoBehaviour
	{
		/// <summary>Each segment is split into 2^subdivisions pieces before smoothing.</summary>
		public int subdivisions = 2;
		public int iterations = 2;
		/// <summary>How far each inner point moves toward the middle of its neighbours per iteration (0 to 1).</summary>
		public float strength = 0.5f;

		internal void Apply(Path p)
		{
			List<Vector3> points = p.vectorPath;
			if (points == null || points.Count < 3) return;

			int pieces = 1 << Mathf.Clamp(subdivisions, 0, 10);
			List<Vector3> subdivided = new List<Vector3>((points.Count - 1) * pieces + 1);
			for (int i = 0; i < points.Count - 1; i++)
				for (int k = 0; k < pieces; k++)
					subdivided.Add(Vector3.Lerp(points[i], points[i + 1], k / (float)pieces));
			subdivided.Add(points[points.Count - 1]);

			float s = Mathf.Clamp01(strength);
			Vector3[] current = subdivided.ToArray();
			Vector3[] next = new Vector3[current.Length];
			for (int it = 0; it < iterations; it++)
			{
				next[0] = current[0];
				next[current.Length - 1] = current[current.Length - 1];
				for (int i = 1; i < current.Length - 1; i++)
					next[i] = Vector3.Lerp(current[i], (current[i - 1] + current[i + 1]) * 0.5f, s);
				Vector3[] swap = current; current = next; next = swap;
			}
			p.vectorPath = new List<Vector3>(current);
		}
	}
}
