// Placeholders for the engine types that the NGUI stand-in needs (stubs/NGUI), until the engine
// stand-in's owners provide them: only the members NGUI calls, with the engine's signatures.
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Tab = 9, Return = 13, Escape = 27,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		JoystickButton0 = 330, JoystickButton1 = 331,
	}

	public static class Input
	{
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static float GetAxis(string axisName) { return 0f; }
	}

	public static class Screen
	{
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }
	}

	public struct Rect
	{
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public float x { get; set; }
		public float y { get; set; }
		public float width { get; set; }
		public float height { get; set; }
	}

	public struct Color32
	{
		public byte r, g, b, a;
	}

	public enum FontStyle { Normal = 0 }

	public class Material : Object { }
	public class Texture : Object { }
	public class Font : Object { }

	public class TextAsset : Object
	{
		public string text { get { return ""; } }
	}
}
