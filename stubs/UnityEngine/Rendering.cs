// Stand-in for the engine (UnityEngine): renderers, materials, shaders, textures, lights, render
// settings, Graphics and Gizmos. Nothing is drawn: what is set is kept and read back.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] shared = new Material[0];
		// Instances this renderer made from a shared material; a clone starts with none.
		readonly HashSet<Material> owned = new HashSet<Material>();
		bool isEnabled = true;

		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }

		/// <summary>True when the renderer is on and its position is inside the view of a live camera that draws its layer.</summary>
		public bool isVisible
		{
			// Only the position is tested against each camera here; Unity reports whether the
			// renderer was actually drawn in the last frame, which depends on its bounds and also
			// counts shadow casting and the editor's scene view.
			get
			{
				if (!isEnabled || destroyed || !gameObject.activeInHierarchy) return false;
				foreach (Camera c in Camera.Live())
					if (c.Sees(transform.position, gameObject.layer)) return true;
				return false;
			}
		}

		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set { if (shared.Length == 0) shared = new Material[1]; shared[0] = value; }
		}
		public Material[] sharedMaterials
		{
			get { return (Material[])shared.Clone(); }
			set { shared = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		// Reading material(s) gives this renderer its own copy of each shared material, once.
		public Material material
		{
			get { return Instance(0); }
			set { sharedMaterial = value; }
		}
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < shared.Length; i++) Instance(i);
				return (Material[])shared.Clone();
			}
			set { sharedMaterials = value; }
		}

		Material Instance(int i)
		{
			if (i >= shared.Length || shared[i] == null) return null;
			if (!owned.Contains(shared[i]))
			{
				Material copy = new Material(shared[i]);
				copy.name = shared[i].name + " (Instance)";
				owned.Add(copy);
				shared[i] = copy;
			}
			return shared[i];
		}
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
		int queue = -1;

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			queue = source.queue;
			foreach (var p in source.colors) colors[p.Key] = p.Value;
			foreach (var p in source.floats) floats[p.Key] = p.Value;
			foreach (var p in source.textures) textures[p.Key] = p.Value;
			foreach (var p in source.offsets) offsets[p.Key] = p.Value;
			foreach (var p in source.scales) scales[p.Key] = p.Value;
		}

		public Shader shader { get; set; }
		/// <summary>-1 (the start) means the shader's queue.</summary>
		public int renderQueue
		{
			get { return queue >= 0 ? queue : shader != null ? shader.renderQueue : 2000; }
			set { queue = value; }
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return textures.ContainsKey("_MainTex") ? textures["_MainTex"] : null; } set { textures["_MainTex"] = value; } }
		public Vector2 mainTextureOffset { get { Vector2 v; return offsets.TryGetValue("_MainTex", out v) ? v : Vector2.zero; } set { offsets["_MainTex"] = value; } }
		public Vector2 mainTextureScale { get { Vector2 v; return scales.TryGetValue("_MainTex", out v) ? v : Vector2.one; } set { scales["_MainTex"] = value; } }

		public void SetColor(string name, Color value) { colors[name] = value; }
		public Color GetColor(string name) { Color c; return colors.TryGetValue(name, out c) ? c : default(Color); }
		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { float f; return floats.TryGetValue(name, out f) ? f : 0f; }
		public bool HasProperty(string name)
		{
			// Only properties already set on this material count here; Unity answers from the
			// shader's declared properties, set or not.
			return colors.ContainsKey(name) || floats.ContainsKey(name) || textures.ContainsKey(name);
		}
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();

		Shader(string name) { this.name = name; }

		/// <summary>
		/// Every shader reports 2000 here; Unity gives the queue the shader declares, such as 3000
		/// for transparent shaders.
		/// </summary>
		public int renderQueue { get { return 2000; } }

		/// <summary>The same shader object for the same name.</summary>
		public static Shader Find(string name)
		{
			Shader s;
			// Any name makes a new shader here; Unity's Find returns null for a shader it cannot
			// find.
			if (!byName.TryGetValue(name, out s) || s == null) byName[name] = s = new Shader(name);
			return s;
		}
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		readonly Color[] pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		/// <summary>Coordinates outside the texture wrap around (the engine's default repeat mode).</summary>
		public void SetPixel(int x, int y, Color color)
		{
			if (pixels.Length == 0) return;
			x = ((x % width) + width) % width;
			y = ((y % height) + height) % height;
			pixels[y * width + x] = color;
		}
		/// <summary>Nothing is uploaded: the pixels are already kept.</summary>
		public void Apply() { }
	}

	public class RenderTexture : Texture { }

	public static class Graphics
	{
		/// <summary>Nothing is drawn.</summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
	}

	public enum LightShadows { None, Hard, Soft }

	public sealed class Light : Behaviour
	{
		public float intensity { get; set; } = 1f;
		public Color color { get; set; } = Color.white;
		public float cookieSize { get; set; } = 10f;
		public LightShadows shadows { get; set; }
	}

	/// <summary>Editor drawing: nothing is drawn; the colour is kept.</summary>
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawRay(Ray r) { }
		public static void DrawIcon(Vector3 center, string name) { }
	}
}
