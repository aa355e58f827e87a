using UnityEngine;

namespace LoF
{
	public static class MyExtensions
	{
		/// <summary>
		/// The curve's value at t, for t from 0 to 1: every curve goes from 0 to 1 except Parabola,
		/// which rises to 1 at the middle and falls back to 0. t is not clamped.
		/// </summary>
		public static float Get(this CurveType curve, float t)
		{
			switch (curve)
			{
			case CurveType.Sqrt:
				return Mathf.Sqrt(Mathf.Max(0f, t));
			case CurveType.FakeSqrt:
				return t * (2f - t);
			case CurveType.Squared:
				return t * t;
			case CurveType.Cubed:
				return t * t * t;
			case CurveType.Parabola:
				return 4f * t * (1f - t);
			case CurveType.SmoothLinear:
				return t * t * (3f - 2f * t);
			case CurveType.SmoothEnd:
				return Mathf.Sin(t * Mathf.PI * 0.5f);
			default:
				return t;
			}
		}

		/// <summary>
		/// Squared length on the ground plane; the height is left out.
		/// </summary>
		public static float XZSqrMagnitude(this Vector3 v)
		{
			return v.x * v.x + v.z * v.z;
		}

		public static float XZSqrMagnitudeWith(this Transform tr, Vector3 position)
		{
			return (position - tr.position).XZSqrMagnitude();
		}

		/// <summary>
		/// Turns the transform on the ground plane to face the point. A point straight above or
		/// below leaves it as it is.
		/// </summary>
		public static void RotateToward(this Transform tr, Vector3 point)
		{
			Vector3 dir = point - tr.position;
			dir.y = 0f;
			if (dir.sqrMagnitude > 0f)
				tr.rotation = Quaternion.LookRotation(dir);
		}

		/// <summary>
		/// Angle in degrees on the ground plane from one direction to the other, from -180 to 180,
		/// positive clockwise seen from above (the way a positive turn around the up axis goes).
		/// </summary>
		public static float AngleWith(this Vector3 from, Vector3 to)
		{
			float angle = (Mathf.Atan2(to.x, to.z) - Mathf.Atan2(from.x, from.z)) * Mathf.Rad2Deg;
			if (angle > 180f)
				angle -= 360f;
			else if (angle <= -180f)
				angle += 360f;
			return angle;
		}

		/// <summary>
		/// Whether the value meets the goal, and how far along it is (from 0 to 1) in progress.
		/// </summary>
		public static bool Evaluate(this achievementCondition condition, int value, int goal, ref double progress)
		{
			bool met;
			switch (condition)
			{
			case achievementCondition.Equal:
				met = value == goal;
				progress = met ? 1d : 0d;
				break;
			case achievementCondition.MinusEqual:
				met = value <= goal;
				progress = met ? 1d : value <= 0 ? 0d : (double)Mathf.Max(goal, 0) / value;
				break;
			default:
				met = value >= goal;
				progress = met || goal <= 0 ? 1d : (double)Mathf.Max(value, 0) / goal;
				break;
			}
			return met;
		}
	}
}
