// Stand-in for the engine (UnityEngine): the shape tests behind the Physics queries. A collider's
// world shape is either a capsule (a segment with a radius; a sphere when the segment is a point)
// or an oriented box; a swept sphere of radius R meets a shape when its centre's ray meets the
// shape grown by R.
namespace UnityEngine
{
	internal static class Geometry
	{
		internal enum Cast { Miss, Hit, StartInside }

		internal struct Shape
		{
			public bool isBox;
			public Vector3 a, b;
			public float radius;
			public Vector3 center, ext;
			public Vector3 ax, ay, az;

			public static Shape Capsule(Vector3 a, Vector3 b, float radius) { return new Shape { a = a, b = b, radius = radius }; }
			public static Shape Box(Vector3 center, Quaternion rotation, Vector3 extents)
			{
				return new Shape { isBox = true, center = center, ext = extents, ax = rotation * Vector3.right, ay = rotation * Vector3.up, az = rotation * Vector3.forward };
			}

			public Bounds bounds
			{
				get
				{
					if (!isBox) return MinMax(Vector3.Min(a, b) - Vector3.one * radius, Vector3.Max(a, b) + Vector3.one * radius);
					Vector3 e = Abs(ax) * ext.x + Abs(ay) * ext.y + Abs(az) * ext.z;
					return new Bounds(center, e * 2f);
				}
			}
			internal Vector3 ToLocal(Vector3 p) { Vector3 d = p - center; return new Vector3(Vector3.Dot(d, ax), Vector3.Dot(d, ay), Vector3.Dot(d, az)); }
			internal Vector3 ToLocalDir(Vector3 d) { return new Vector3(Vector3.Dot(d, ax), Vector3.Dot(d, ay), Vector3.Dot(d, az)); }
			internal Vector3 ToWorld(Vector3 p) { return center + ax * p.x + ay * p.y + az * p.z; }
			internal Vector3 ToWorldDir(Vector3 d) { return ax * d.x + ay * d.y + az * d.z; }
		}

		static Bounds MinMax(Vector3 min, Vector3 max) { Bounds b = new Bounds(); b.SetMinMax(min, max); return b; }
		static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }

		internal static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
		{
			Vector3 ab = b - a;
			float len2 = ab.sqrMagnitude;
			if (len2 < 1e-12f) return a;
			return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
		}

		/// <summary>The point of the shape nearest to p (p itself when inside).</summary>
		internal static Vector3 ClosestPoint(Shape s, Vector3 p)
		{
			if (s.isBox)
			{
				Vector3 l = s.ToLocal(p);
				return s.ToWorld(new Vector3(Mathf.Clamp(l.x, -s.ext.x, s.ext.x), Mathf.Clamp(l.y, -s.ext.y, s.ext.y), Mathf.Clamp(l.z, -s.ext.z, s.ext.z)));
			}
			Vector3 q = ClosestOnSegment(s.a, s.b, p);
			Vector3 d = p - q;
			return d.magnitude <= s.radius ? p : q + d.normalized * s.radius;
		}

		/// <summary>Distance from p to the shape, 0 inside.</summary>
		internal static float Distance(Shape s, Vector3 p) { return (ClosestPoint(s, p) - p).magnitude; }


		/// <summary>Slab test of a ray against an axis-aligned box: the entry and exit distances.</summary>
		static bool RaySlab(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float enter, out float exit, out int enterAxis)
		{
			enter = float.NegativeInfinity; exit = float.PositiveInfinity; enterAxis = -1;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1e-12f)
				{
					if (o[i] < min[i] || o[i] > max[i]) return false;
					continue;
				}
				float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
				if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
				if (t1 > enter) { enter = t1; enterAxis = i; }
				if (t2 < exit) exit = t2;
				if (enter > exit) return false;
			}
			return true;
		}

		/// <summary>A sphere of radius r (0 for a ray) from o along the unit direction d, up to
		/// maxDistance. StartInside when the shape already holds (or touches) the start.</summary>
		internal static Cast Sweep(Shape s, Vector3 o, Vector3 d, float r, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			float t;
			Vector3 normal;
			if (s.isBox)
			{
				if (r > 0f ? Distance(s, o) <= r : Inside(s, o)) return Cast.StartInside;
				if (!SweepBox(s, o, d, r, out t, out normal)) return Cast.Miss;
			}
			else
			{
				float rr = s.radius + r;
				if ((ClosestOnSegment(s.a, s.b, o) - o).sqrMagnitude < rr * rr) return Cast.StartInside;
				if (!RayCapsule(o, d, s.a, s.b, rr, out t)) return Cast.Miss;
				Vector3 c = o + d * t;
				normal = (c - ClosestOnSegment(s.a, s.b, c)).normalized;
			}
			if (t < 0f || t > maxDistance) return Cast.Miss;
			hit.distance = t;
			hit.normal = normal;
			hit.point = o + d * t - normal * r;
			return Cast.Hit;
		}

		/// <summary>Whether two shapes touch: a capsule is its sphere swept along its segment; two
		/// boxes are tested on their separating axes.</summary>
		internal static bool Overlap(Shape s, Shape o)
		{
			if (s.isBox && o.isBox) return BoxesOverlap(s, o);
			if (s.isBox) { Shape t = s; s = o; o = t; }
			Vector3 ab = s.b - s.a;
			float length = ab.magnitude;
			if (length < 1e-6f) return Distance(o, s.a) <= s.radius;
			RaycastHit hit;
			return Sweep(o, s.a, ab / length, s.radius, length, out hit) != Cast.Miss;
		}

		static bool BoxesOverlap(Shape a, Shape b)
		{
			var axes = new System.Collections.Generic.List<Vector3> { a.ax, a.ay, a.az, b.ax, b.ay, b.az };
			for (int i = 0; i < 3; i++)
				for (int j = 3; j < 6; j++)
				{
					Vector3 c = Vector3.Cross(axes[i], axes[j]);
					if (c.sqrMagnitude > 1e-8f) axes.Add(c.normalized);
				}
			Vector3 d = b.center - a.center;
			foreach (Vector3 n in axes)
				if (Mathf.Abs(Vector3.Dot(d, n)) > Reach(a, n) + Reach(b, n)) return false;
			return true;
		}

		// Half the length of a box's projection on the unit axis n.
		static float Reach(Shape s, Vector3 n)
		{
			return s.ext.x * Mathf.Abs(Vector3.Dot(s.ax, n)) + s.ext.y * Mathf.Abs(Vector3.Dot(s.ay, n)) + s.ext.z * Mathf.Abs(Vector3.Dot(s.az, n));
		}

		static bool Inside(Shape s, Vector3 p)
		{
			Vector3 l = s.ToLocal(p);
			return Mathf.Abs(l.x) < s.ext.x && Mathf.Abs(l.y) < s.ext.y && Mathf.Abs(l.z) < s.ext.z;
		}

		static bool SweepBox(Shape s, Vector3 o, Vector3 d, float r, out float t, out Vector3 normal)
		{
			t = 0f; normal = Vector3.zero;
			Vector3 lo = s.ToLocal(o), ld = s.ToLocalDir(d);
			Vector3 grown = s.ext + Vector3.one * r;
			float enter, exit;
			int axis;
			if (!RaySlab(lo, ld, -grown, grown, out enter, out exit, out axis) || exit < 0f || axis < 0) return false;
			Vector3 p = lo + ld * enter;
			int outside = 0;
			for (int i = 0; i < 3; i++) if (Mathf.Abs(p[i]) > s.ext[i] + 1e-5f) outside++;
			if (r <= 0f || outside <= 1)
			{
				Vector3 n = Vector3.zero;
				n[axis] = ld[axis] > 0f ? -1f : 1f;
				t = enter;
				normal = s.ToWorldDir(n);
				return true;
			}
			// Near an edge or a corner: the grown box is rounded there, so meet the edges' capsules.
			bool found = false;
			for (int k = 0; k < 3; k++)
			{
				int i = (k + 1) % 3, j = (k + 2) % 3;
				for (int si = -1; si <= 1; si += 2)
					for (int sj = -1; sj <= 1; sj += 2)
					{
						Vector3 a = Vector3.zero, b = Vector3.zero;
						a[i] = b[i] = si * s.ext[i];
						a[j] = b[j] = sj * s.ext[j];
						a[k] = -s.ext[k]; b[k] = s.ext[k];
						float te;
						if (!RayCapsule(lo, ld, a, b, r, out te) || (found && te >= t)) continue;
						Vector3 c = lo + ld * te;
						t = te;
						normal = s.ToWorldDir((c - ClosestOnSegment(a, b, c)).normalized);
						found = true;
					}
			}
			return found;
		}

		/// <summary>First entry (t &gt;= 0) of a ray with unit direction into a capsule, the start being outside.</summary>
		internal static bool RayCapsule(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float r, out float t)
		{
			t = float.PositiveInfinity;
			float te;
			if (RaySphere(o, d, a, r, out te) && te < t) t = te;
			if (RaySphere(o, d, b, r, out te) && te < t) t = te;
			Vector3 ba = b - a, oa = o - a;
			float baba = Vector3.Dot(ba, ba);
			if (baba > 1e-12f)
			{
				float bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa), rdoa = Vector3.Dot(d, oa), oaoa = Vector3.Dot(oa, oa);
				float qa = baba - bard * bard, qb = baba * rdoa - baoa * bard, qc = baba * oaoa - baoa * baoa - r * r * baba;
				float h = qb * qb - qa * qc;
				if (qa > 1e-12f && h >= 0f)
				{
					te = (-qb - Mathf.Sqrt(h)) / qa;
					float y = baoa + te * bard;
					if (te >= 0f && y > 0f && y < baba && te < t) t = te;
				}
			}
			return !float.IsPositiveInfinity(t);
		}

		static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t)
		{
			t = 0f;
			Vector3 m = o - c;
			float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r;
			if (cc > 0f && b > 0f) return false;
			float disc = b * b - cc;
			if (disc < 0f) return false;
			t = -b - Mathf.Sqrt(disc);
			if (t < 0f) t = 0f;
			return true;
		}
	}
}
