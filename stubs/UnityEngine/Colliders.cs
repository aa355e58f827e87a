// Stand-in for the engine (UnityEngine): colliders, CharacterController, Rigidbody, Collision and
// ContactPoint. Colliders give their world shape and bounds to the Physics queries and to the
// physics step (Physics.Simulate), which moves each non-kinematic Rigidbody by its velocity and
// sends the trigger and collision messages; AddForce changes the velocity; CharacterController.Move
// moves the transform without colliding. Collision and ContactPoint are plain data.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		static readonly List<Collider> all = new List<Collider>();
		bool m_Enabled = true;
		bool m_IsTrigger;

		internal override void OnBound() { all.Add(this); }
		internal static IEnumerable<Collider> All()
		{
			all.RemoveAll(c => c.destroyed);
			return all.ToArray();
		}

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
		/// <summary>The Rigidbody that moves the collider: on its object or on a parent.</summary>
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		/// <summary>World-space bounds of the collider; empty while it is disabled or inactive.</summary>
		public Bounds bounds
		{
			get
			{
				if (!m_Enabled || !gameObject.activeInHierarchy) return new Bounds(Vector3.zero, Vector3.zero);
				return WorldShape().bounds;
			}
		}

		internal virtual Geometry.Shape WorldShape() { return Geometry.Shape.Capsule(transform.position, transform.position, 0f); }

		internal static float MaxAbs(float a, float b) { return Mathf.Max(Mathf.Abs(a), Mathf.Abs(b)); }

		// A capsule along a local axis (0 = X, 1 = Y, 2 = Z), scaled as the engine scales it: the
		// radius by the larger scale across the axis, the height by the scale along it.
		internal Geometry.Shape CapsuleShape(Vector3 center, float radius, float height, int direction)
		{
			Transform t = transform;
			Vector3 s = t.lossyScale;
			Vector3 axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
			float along = Mathf.Abs(s[direction]);
			float across = MaxAbs(s[(direction + 1) % 3], s[(direction + 2) % 3]);
			float r = radius * across;
			float half = Mathf.Max(height * along * 0.5f - r, 0f);
			Vector3 c = t.TransformPoint(center);
			Vector3 dir = t.rotation * axis;
			return Geometry.Shape.Capsule(c - dir * half, c + dir * half, r);
		}
	}

	public class BoxCollider : Collider
	{
		Vector3 m_Center = Vector3.zero, m_Size = Vector3.one;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		internal override Geometry.Shape WorldShape()
		{
			Vector3 s = transform.lossyScale;
			Vector3 ext = new Vector3(Mathf.Abs(m_Size.x * s.x), Mathf.Abs(m_Size.y * s.y), Mathf.Abs(m_Size.z * s.z)) * 0.5f;
			return Geometry.Shape.Box(transform.TransformPoint(m_Center), transform.rotation, ext);
		}
	}

	public class SphereCollider : Collider
	{
		Vector3 m_Center = Vector3.zero;
		float m_Radius = 0.5f;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }

		internal override Geometry.Shape WorldShape()
		{
			Vector3 s = transform.lossyScale;
			Vector3 c = transform.TransformPoint(m_Center);
			return Geometry.Shape.Capsule(c, c, m_Radius * MaxAbs(MaxAbs(s.x, s.y), s.z));
		}
	}

	public class CapsuleCollider : Collider
	{
		Vector3 m_Center = Vector3.zero;
		float m_Radius = 0.5f, m_Height = 2f;
		int m_Direction = 1;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }
		/// <summary>The axis of the capsule: 0 = X, 1 = Y, 2 = Z.</summary>
		public int direction { get { return m_Direction; } set { m_Direction = Mathf.Clamp(value, 0, 2); } }

		internal override Geometry.Shape WorldShape() { return CapsuleShape(m_Center, m_Radius, m_Height, m_Direction); }
	}

	[Flags]
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	/// <summary>An upright capsule moved by Move: the transform moves by the motion without
	/// colliding; it is grounded when a solid collider lies within skinWidth under its base.</summary>
	public class CharacterController : Collider
	{
		Vector3 m_Center = Vector3.zero;
		float m_Radius = 0.5f, m_Height = 2f, m_SkinWidth = 0.08f;
		bool m_Grounded;
		Vector3 m_Velocity;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }
		public float skinWidth { get { return m_SkinWidth; } set { m_SkinWidth = value; } }
		public bool isGrounded { get { return m_Grounded; } }
		public Vector3 velocity { get { return m_Velocity; } }

		internal override Geometry.Shape WorldShape() { return CapsuleShape(m_Center, m_Radius, m_Height, 1); }

		public CollisionFlags Move(Vector3 motion)
		{
			transform.position += motion;
			float dt = Time.deltaTime;
			m_Velocity = dt > 0f ? motion / dt : Vector3.zero;
			m_Grounded = motion.y <= 0f && GroundBelow();
			return m_Grounded ? CollisionFlags.Below : CollisionFlags.None;
		}

		bool GroundBelow()
		{
			Geometry.Shape me = WorldShape();
			Vector3 foot = me.a.y <= me.b.y ? me.a : me.b;
			Vector3 probe = foot - Vector3.up * m_SkinWidth;
			int layer = gameObject.layer;
			foreach (Collider c in Physics.Candidates(Physics.AllLayers))
			{
				if (c == this || c.isTrigger || c.transform.IsChildOf(transform) || Physics.GetIgnoreLayerCollision(layer, c.gameObject.layer)) continue;
				if (Geometry.Distance(c.WorldShape(), probe) <= me.radius) return true;
			}
			return false;
		}
	}

	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2, ContinuousSpeculative = 3 }

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	/// <summary>The state of a physics body, kept and read back. Forces change the velocity at once
	/// (continuous modes as over one fixed step); the physics step moves the body by it.</summary>
	public class Rigidbody : Component
	{
		const float SleepThreshold = 0.005f;
		Vector3 m_Velocity;
		float m_Mass = 1f, m_Drag;
		bool m_UseGravity = true, m_IsKinematic;
		RigidbodyConstraints m_Constraints;
		CollisionDetectionMode m_Detection;

		public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = Constrain(value); } }
		public float mass { get { return m_Mass; } set { m_Mass = Mathf.Max(value, 1e-7f); } }
		public float drag { get { return m_Drag; } set { m_Drag = value; } }
		public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
		public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
		public RigidbodyConstraints constraints { get { return m_Constraints; } set { m_Constraints = value; m_Velocity = Constrain(m_Velocity); } }
		public CollisionDetectionMode collisionDetectionMode { get { return m_Detection; } set { m_Detection = value; } }

		public void MovePosition(Vector3 position) { transform.position = position; }

		/// <summary>At rest while its kinetic energy per mass is under the engine's sleep threshold.</summary>
		public bool IsSleeping() { return 0.5f * m_Velocity.sqrMagnitude < SleepThreshold; }

		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (m_IsKinematic) return;
			Vector3 dv;
			switch (mode)
			{
				case ForceMode.Impulse: dv = force / m_Mass; break;
				case ForceMode.VelocityChange: dv = force; break;
				case ForceMode.Acceleration: dv = force * Time.fixedDeltaTime; break;
				default: dv = force / m_Mass * Time.fixedDeltaTime; break;
			}
			velocity = m_Velocity + dv;
		}

		/// <summary>A push away from the explosion, falling off linearly to nothing at the radius (a
		/// radius of 0: no falloff); upwardsModifier lowers the explosion's centre for the direction.</summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) { AddExplosionForce(explosionForce, explosionPosition, explosionRadius, 0f, ForceMode.Force); }
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier) { AddExplosionForce(explosionForce, explosionPosition, explosionRadius, upwardsModifier, ForceMode.Force); }
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
		{
			Vector3 body = transform.position;
			float distance = (body - explosionPosition).magnitude;
			float falloff = 1f;
			if (explosionRadius > 0f)
			{
				if (distance > explosionRadius) return;
				falloff = 1f - distance / explosionRadius;
			}
			Vector3 dir = body - (explosionPosition - Vector3.up * upwardsModifier);
			dir = dir.sqrMagnitude > 1e-12f ? dir.normalized : Vector3.up;
			AddForce(dir * explosionForce * falloff, mode);
		}

		Vector3 Constrain(Vector3 v)
		{
			if ((m_Constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
			if ((m_Constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
			if ((m_Constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
			return v;
		}
	}

	/// <summary>A contact of a collision, as data.</summary>
	public struct ContactPoint
	{
		public ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider)
		{
			this.point = point; this.normal = normal; this.thisCollider = thisCollider; this.otherCollider = otherCollider;
		}
		public Vector3 point { get; }
		public Vector3 normal { get; }
		public Collider thisCollider { get; }
		public Collider otherCollider { get; }
	}

	/// <summary>What OnCollisionEnter/Stay/Exit receive, as data: the other collider and the contacts.</summary>
	public class Collision
	{
		readonly ContactPoint[] m_Contacts;

		public Collision(Collider collider, Vector3 relativeVelocity, params ContactPoint[] contacts)
		{
			this.collider = collider;
			this.relativeVelocity = relativeVelocity;
			m_Contacts = contacts ?? new ContactPoint[0];
		}

		public Collider collider { get; }
		public Vector3 relativeVelocity { get; }
		public ContactPoint[] contacts { get { return (ContactPoint[])m_Contacts.Clone(); } }
		public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}
}
