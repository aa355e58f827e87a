// Stand-in for the engine (UnityEngine): Camera. Nothing is drawn; the conversions between world,
// viewport and screen points are a real projection from the camera's position and rotation (the
// camera looks down its +z axis), its perspective field of view or orthographic size, its rect and
// the screen size. Screen y goes up from the bottom; z of a screen or viewport point is the
// distance along the view direction.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		static readonly List<Camera> cameras = new List<Camera>();

		Rect normalizedRect = new Rect(0f, 0f, 1f, 1f);

		/// <summary>Vertical, in degrees.</summary>
		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		/// <summary>Half the vertical size of the view, in world units.</summary>
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public int cullingMask { get; set; } = -1;
		public Rect rect { get { return normalizedRect; } set { normalizedRect = value; } }

		internal override void OnBound() { cameras.Add(this); }

		internal static IEnumerable<Camera> Live()
		{
			cameras.RemoveAll(c => c.destroyed);
			foreach (Camera c in cameras.ToArray())
				if (c.isActiveAndEnabled) yield return c;
		}

		// The part of the screen the camera draws to, in pixels: rect clamped to the screen.
		void PixelArea(out float x, out float y, out float w, out float h)
		{
			float x0 = Mathf.Clamp01(normalizedRect.x), x1 = Mathf.Clamp01(normalizedRect.x + normalizedRect.width);
			float y0 = Mathf.Clamp01(normalizedRect.y), y1 = Mathf.Clamp01(normalizedRect.y + normalizedRect.height);
			x = x0 * Screen.width; y = y0 * Screen.height;
			w = (x1 - x0) * Screen.width; h = (y1 - y0) * Screen.height;
		}
		float Aspect()
		{
			float x, y, w, h;
			PixelArea(out x, out y, out w, out h);
			return h > 0f ? w / h : 1f;
		}
		// Half the view's height and width at distance z from the camera.
		void HalfExtents(float z, out float halfW, out float halfH)
		{
			halfH = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
			halfW = halfH * Aspect();
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfW, halfH;
			HalfExtents(local.z, out halfW, out halfH);
			if (halfW == 0f || halfH == 0f) return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(0.5f + 0.5f * local.x / halfW, 0.5f + 0.5f * local.y / halfH, local.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfW, halfH;
			HalfExtents(position.z, out halfW, out halfH);
			Vector3 local = new Vector3((position.x * 2f - 1f) * halfW, (position.y * 2f - 1f) * halfH, position.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			float x, y, w, h;
			PixelArea(out x, out y, out w, out h);
			return new Vector3(w > 0f ? (position.x - x) / w : 0f, h > 0f ? (position.y - y) / h : 0f, position.z);
		}
		Vector3 ViewportToScreen(Vector3 position)
		{
			float x, y, w, h;
			PixelArea(out x, out y, out w, out h);
			return new Vector3(x + position.x * w, y + position.y * h, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreen(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		/// <summary>From the near plane through the screen point.</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 v = ScreenToViewportPoint(position);
			Vector3 origin = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			if (orthographic) return new Ray(origin, transform.forward);
			Vector3 far = ViewportToWorldPoint(new Vector3(v.x, v.y, farClipPlane));
			return new Ray(origin, far - origin);
		}

		internal bool Sees(Vector3 worldPoint, int layer)
		{
			if ((cullingMask & (1 << layer)) == 0) return false;
			Vector3 v = WorldToViewportPoint(worldPoint);
			return v.z >= nearClipPlane && v.z <= farClipPlane && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f;
		}
	}
}
