// Stand-in for A* Pathfinding: VectorMath, the geometry helpers the callers use.
using UnityEngine;

namespace Pathfinding
{
	public static class VectorMath
	{
		/// <summary>Factor t of the point on the infinite line through lineStart and lineEnd nearest to point (0 at lineStart, 1 at lineEnd); 0 for a zero-length line.</summary>
		public static float ClosestPointOnLineFactor(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
		{
			Vector3 dir = lineEnd - lineStart;
			float sqrLength = dir.sqrMagnitude;
			if (sqrLength <= 1e-12f) return 0f;
			return Vector3.Dot(point - lineStart, dir) / sqrLength;
		}
	}
}
