// Stand-in for the engine (UnityEngine): the immediate-mode GUI (GUI, GUILayout, GUIUtility) and
// its styles, contents, skins and fonts. Nothing is drawn: the GUI state (colours, matrix, skin)
// and the style values are kept and read back.
namespace UnityEngine
{
	public static class GUI
	{
		static GUISkin currentSkin;

		public static GUISkin skin
		{
			get { if (currentSkin == null) currentSkin = new GUISkin(); return currentSkin; }
			set { currentSkin = value; }
		}
		public static Color color { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static void Label(Rect position, GUIContent content, GUIStyle style) { }
		public static void DrawTexture(Rect position, Texture image) { }
	}

	public static class GUILayout
	{
		public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { }
	}

	public static class GUIUtility
	{
		/// <summary>Turns GUI.matrix by angle degrees around the pivot point.</summary>
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
			Vector3 pivot = new Vector3(pivotPoint.x, pivotPoint.y, 0f);
			Matrix4x4 turn = Matrix4x4.TRS(pivot, Quaternion.Euler(0f, 0f, angle), Vector3.one)
				* Matrix4x4.TRS(-pivot, Quaternion.identity, Vector3.one);
			GUI.matrix = turn * GUI.matrix;
		}
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption() { }
	}

	public class GUIContent
	{
		public GUIContent() { text = ""; }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { text = ""; this.image = image; }

		public string text { get; set; }
		public Texture image { get; set; }
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
	}

	public class GUIStyle
	{
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public Font font { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
	}

	public sealed class GUISkin : Object
	{
		public GUIStyle label { get; set; } = new GUIStyle();
		public GUIStyle box { get; set; } = new GUIStyle();
	}

	public sealed class Font : Object { }

	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}
