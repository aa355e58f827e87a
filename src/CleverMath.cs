using UnityEngine;

public static class CleverMath
{
	/// <summary>
	/// The point at t (0 to 1) of the Bezier curve with these control points, first to last.
	/// </summary>
	public static Vector3 CalculateBezier(float t, Vector3[] points)
	{
		Vector3[] work = (Vector3[])points.Clone();
		for (int n = work.Length - 1; n > 0; n--)
			for (int i = 0; i < n; i++)
				work[i] = Vector3.Lerp(work[i], work[i + 1], t);
		return work[0];
	}
}
