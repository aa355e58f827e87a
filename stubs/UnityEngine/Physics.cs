// Stand-in for the engine (UnityEngine): Physics queries, the physics step, RaycastHit and
// LayerMask. The queries test the active, enabled colliders of the scene against their world
// shapes (box, sphere, capsule), respecting the layer mask and the maximum distance. The step
// (Simulate, run by the loop after FixedUpdate) moves each non-kinematic Rigidbody by its velocity
// and sends the trigger and collision messages of the colliders that touch; bodies are not pushed
// apart, and gravity is not applied since no contact would hold a body up.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		internal Collider m_Collider;

		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get { return m_Collider; } }
		public Transform transform { get { return m_Collider == null ? null : m_Collider.transform; } }
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		static readonly uint[] ignoredPairs = new uint[32];

		/// <summary>Stored only (nothing collides here); read back by GetIgnoreLayerCollision.</summary>
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31) throw new ArgumentException("layer numbers must be between 0 and 31");
			if (ignore) { ignoredPairs[layer1] |= 1u << layer2; ignoredPairs[layer2] |= 1u << layer1; }
			else { ignoredPairs[layer1] &= ~(1u << layer2); ignoredPairs[layer2] &= ~(1u << layer1); }
		}
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return (ignoredPairs[layer1] & (1u << layer2)) != 0; }

		// Raycast: the nearest hit. A collider that holds the origin is not hit.

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) { RaycastHit hit; return Raycast(origin, direction, out hit, maxDistance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Nearest(origin, 0f, direction, maxDistance, layerMask, out hitInfo);
		}

		public static bool Linecast(Vector3 start, Vector3 end) { return Raycast(start, end - start, (end - start).magnitude, DefaultRaycastLayers); }

		/// <summary>Every collider along the ray, nearest first.</summary>
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return All(ray.origin, 0f, ray.direction, maxDistance, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) { return All(ray.origin, 0f, ray.direction, maxDistance, layerMask); }

		// SphereCast: a sphere swept along the direction. SphereCast skips the colliders that the
		// sphere already overlaps at its start; SphereCastAll returns them with distance 0 and
		// point zero, as the engine does.

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Nearest(origin, radius, direction, maxDistance, layerMask, out hitInfo);
		}
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask) { return SphereCast(ray.origin, radius, ray.direction, out hitInfo, maxDistance, layerMask); }

		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance) { return SphereCastAll(origin, radius, direction, maxDistance, DefaultRaycastLayers); }
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
		{
			return All(origin, radius, direction, maxDistance, layerMask);
		}

		/// <summary>A capsule (the spheres of radius around point1 and point2 and the segment between)
		/// swept along the direction; as SphereCastAll, overlapped colliders come with distance 0.</summary>
		public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance, int layerMask)
		{
			var hits = new List<RaycastHit>();
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero) return hits.ToArray();
			// The capsule is covered by spheres along its segment, at most a quarter radius apart.
			float length = (point2 - point1).magnitude;
			int steps = radius > 0f ? Mathf.Max(1, Mathf.CeilToInt(length / (radius * 0.25f))) : Mathf.Max(1, Mathf.CeilToInt(length / 0.01f));
			steps = Mathf.Min(steps, 256);
			foreach (Collider c in Candidates(layerMask))
			{
				Geometry.Shape shape = c.WorldShape();
				RaycastHit best = new RaycastHit();
				bool found = false;
				for (int i = 0; i <= steps && !(found && best.distance == 0f); i++)
				{
					Vector3 o = Vector3.Lerp(point1, point2, (float)i / steps);
					RaycastHit h;
					Geometry.Cast r = Geometry.Sweep(shape, o, dir, radius, maxDistance, out h);
					if (r == Geometry.Cast.Miss) continue;
					if (r == Geometry.Cast.StartInside) h = Overlapped(dir);
					if (!found || h.distance < best.distance) { best = h; found = true; }
				}
				if (!found) continue;
				best.m_Collider = c;
				hits.Add(best);
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		// Overlaps

		public static bool CheckSphere(Vector3 position, float radius, int layerMask)
		{
			foreach (Collider c in Candidates(layerMask))
				if (Geometry.Distance(c.WorldShape(), position) <= radius) return true;
			return false;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, AllLayers); }
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			var found = new List<Collider>();
			foreach (Collider c in Candidates(layerMask))
				if (Geometry.Distance(c.WorldShape(), position) <= radius) found.Add(c);
			return found.ToArray();
		}

		// The colliders that queries can meet: enabled, on an active object, in the mask.
		internal static IEnumerable<Collider> Candidates(int layerMask)
		{
			foreach (Collider c in Collider.All())
				if (c.enabled && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0) yield return c;
		}

		static bool Nearest(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero) return false;
			bool found = false;
			foreach (Collider c in Candidates(layerMask))
			{
				RaycastHit h;
				if (Geometry.Sweep(c.WorldShape(), origin, dir, radius, maxDistance, out h) != Geometry.Cast.Hit) continue;
				if (found && h.distance >= hitInfo.distance) continue;
				h.m_Collider = c;
				hitInfo = h;
				found = true;
			}
			return found;
		}

		static RaycastHit[] All(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
		{
			var hits = new List<RaycastHit>();
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero) return hits.ToArray();
			foreach (Collider c in Candidates(layerMask))
			{
				RaycastHit h;
				Geometry.Cast r = Geometry.Sweep(c.WorldShape(), origin, dir, radius, maxDistance, out h);
				if (r == Geometry.Cast.Miss || (r == Geometry.Cast.StartInside && radius <= 0f)) continue;
				if (r == Geometry.Cast.StartInside) h = Overlapped(dir);
				h.m_Collider = c;
				hits.Add(h);
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		static RaycastHit Overlapped(Vector3 dir) { return new RaycastHit { point = Vector3.zero, normal = -dir, distance = 0f }; }

		// The physics step

		class Contact { public Collider a, b; public bool trigger; }
		static Dictionary<long, Contact> contacts = new Dictionary<long, Contact>();

		/// <summary>One physics step of the given length: bodies move, then OnTriggerEnter/Stay/Exit
		/// (a trigger meets a Rigidbody or a CharacterController) and OnCollisionEnter/Stay/Exit (two
		/// solid colliders, one on a non-kinematic Rigidbody) go to both colliders' objects and their
		/// bodies' objects.</summary>
		public static void Simulate(float step)
		{
			foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
				if (!body.isKinematic) body.transform.position += body.velocity * step;

			var now = new Dictionary<long, Contact>();
			var all = new List<Collider>(Candidates(AllLayers));
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if (ra == null && rb == null && !(a is CharacterController) && !(b is CharacterController)) continue;
					if (a.transform.IsChildOf(b.transform) || b.transform.IsChildOf(a.transform) || (ra != null && ra == rb)) continue;
					if (GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic)) continue;
					if (!Geometry.Overlap(a.WorldShape(), b.WorldShape())) continue;
					now[Key(a, b)] = new Contact { a = a, b = b, trigger = trigger };
				}

			Dictionary<long, Contact> before = contacts;
			contacts = now;
			foreach (var pair in before)
				if (!now.ContainsKey(pair.Key)) Touch(pair.Value, "Exit");
			foreach (var pair in now)
				Touch(pair.Value, before.ContainsKey(pair.Key) ? "Stay" : "Enter");
		}

		static long Key(Collider a, Collider b) { return ((long)a.GetInstanceID() << 32) | (uint)b.GetInstanceID(); }

		// Each side hears of the other; a side that a message destroyed or turned off hears nothing more.
		static void Touch(Contact c, string phase)
		{
			Send(c.a, c.b, phase, c.trigger);
			Send(c.b, c.a, phase, c.trigger);
		}

		static void Send(Collider self, Collider other, string phase, bool trigger)
		{
			if (!self || !other || !self.gameObject.activeInHierarchy) return;
			string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
			object arg = other;
			if (!trigger)
			{
				Rigidbody rs = self.attachedRigidbody, ro = other.attachedRigidbody;
				Vector3 relative = (rs != null ? rs.velocity : Vector3.zero) - (ro != null ? ro.velocity : Vector3.zero);
				Vector3 point = Geometry.ClosestPoint(other.WorldShape(), self.bounds.center);
				Vector3 normal = self.bounds.center - point;
				arg = new Collision(other, relative, new ContactPoint(point, normal.sqrMagnitude > 1e-12f ? normal.normalized : Vector3.up, self, other));
			}
			self.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody body = self.attachedRigidbody;
			if (body != null && body.gameObject != self.gameObject && self)
				body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		internal static void Reset() { Array.Clear(ignoredPairs, 0, ignoredPairs.Length); contacts.Clear(); }
	}

	/// <summary>Layer masks and the layer-name table: the engine's built-in layers, plus the
	/// project's own names registered with SetLayerName.</summary>
	[Serializable]
	public struct LayerMask
	{
		static readonly string[] names = new string[32];
		static LayerMask()
		{
			names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
		}

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

		/// <summary>Names a layer of the project (the engine reads them from the project's settings).</summary>
		public static void SetLayerName(int layer, string name)
		{
			if (layer < 0 || layer > 31) throw new ArgumentException("layer numbers must be between 0 and 31");
			names[layer] = string.IsNullOrEmpty(name) ? null : name;
		}

		public static string LayerToName(int layer) { return layer < 0 || layer > 31 ? "" : names[layer] ?? ""; }
		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < 32; i++) if (names[i] != null && names[i] == layerName) return i;
			return -1;
		}
		public static int GetMask(params string[] layerNames)
		{
			if (layerNames == null) throw new ArgumentNullException("layerNames");
			int mask = 0;
			foreach (string n in layerNames)
			{
				int layer = NameToLayer(n);
				if (layer != -1) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
