using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Draws the frame timings recorded by scr_Panel_TesterTitleScreen as graphs over four NGUI
/// widgets.
/// </summary>
public class scr_Panel_TesterBenchmark : MonoBehaviour {
	public GameObject Graph1;
	public GameObject Graph2;
	public GameObject Graph3;
	public GameObject Graph4;
	public UIWidget Widget1;
	public UIWidget Widget2;
	public UIWidget Widget3;
	public UIWidget Widget4;
	private float _Bottom;
	private float _Top;
	private float _Left;
	private float _Right;

	// Number of frame to mean for graphical display
	public int countForMean = 5;

	private bool _Log = true;

	/// <summary>
	/// OnGUI can run several times per frame, so every graph is recomputed and redrawn on each
	/// call.
	/// </summary>
	private void OnGUI() {
		// Show graph definition ( x =  time, y = frame rate)
		ShowGraph(Widget1, scr_Panel_TesterTitleScreen.listLvl1NoShadow);
		ShowGraph(Widget2, scr_Panel_TesterTitleScreen.listLvl3NoShadow);
		ShowGraph(Widget3, scr_Panel_TesterTitleScreen.listLvl3Shadow);
		ShowGraph(Widget4, scr_Panel_TesterTitleScreen.listLvl6);
	}

	public void Return() {
		scr_PanelManager.Instance.DeletePanel("TesterBenchmark", true);
	}

	void ShowGraph(UIWidget widget, List<float> frameList) {
		// Computing the coordinates of the graph space
		Vector3 position = widget.transform.parent.localPosition;
		// NGUI's y axis points up while GUI screen space points down, hence the flip.
		position.y = -position.y;
		// Bottom left corner of the graph in the screen space
		Vector2 bottomLeft = LoF.Utils.NGUIToScreenPos(widget.localCorners[0]+position);
		// Top right corner of the graph in the screen space
		Vector2 topRight = LoF.Utils.NGUIToScreenPos(widget.localCorners[2]+position);
		// Space of the graph used
		_Bottom = topRight.y;
		// Top and bottom are swapped so that y = 0 in TransformCoordinate lands at the bottom of
		// the widget on screen.
		_Top = bottomLeft.y;
		_Left = bottomLeft.x;
		_Right = topRight.x;

		// Draw the base lines at a quarter, half and three quarters of 60 frames per second
		Vector2 start = TransformCoordinate(0f, 25f / 100f);
		Vector2 end = TransformCoordinate(1f, 25f / 100f);
		Drawing.DrawLine(start, end, Color.red, 1);
		start = TransformCoordinate(0f, 50f / 100f);
		end = TransformCoordinate(1f, 50f / 100f);
		Drawing.DrawLine(start, end, Color.yellow, 1);
		start = TransformCoordinate(0f, 75f / 100f);
		end = TransformCoordinate(1f, 75f / 100f);
		Drawing.DrawLine(start, end, Color.green, 1);

		// Empty lists still get their reference lines.
		if (frameList.Count == 0) {
			return;
		}

		// Drawing curve according to frame rate per second during the runtime
		List<float> visibleList = new List<float>();
		int count = frameList.Count;
		Vector2 lastPoint = Vector2.zero;

		float acc = 0;

		for (int i = 0; i < count; i++) {
			visibleList.Add(frameList[i]);
			acc += frameList[i];
			// Keeps a sliding window of at most countForMean frame times; the rate is the inverse
			// of their mean.
			if (i >= countForMean) visibleList.RemoveAt(0);

			float frameRate = 0;

			visibleList.ForEach((float f) => { frameRate += f; });
			frameRate /= visibleList.Count;
			// With a mean frame time of 0.02 s this gives 50 frames per second, drawn at 50 / 60
			// of the height.
			frameRate = 1 / frameRate;


			// acc is elapsed seconds, so x spans 0 to 1 over the first 10 seconds, matching the 10
			// second recording length.
			float t = acc * 0.1f;
			float v = frameRate / 60;

			Vector2 point = TransformCoordinate(t, v);
			if (i != 0) Drawing.DrawLine(lastPoint, point, Color.red, 2);


			lastPoint = point;
		}
		_Log = false;
	}

	/// <summary>
	/// Maps graph units in 0 to 1 onto the bounds set by the latest ShowGraph call.
	/// </summary>
	Vector2 TransformCoordinate(float x, float y) {
		float xres = Mathf.Lerp(_Left, _Right, x);
		float yres = Mathf.Lerp(_Bottom, _Top, y);
		return new Vector2(xres, yres);
	}

}

/// <summary>
/// Draws a line as a one pixel texture stretched to the line length and rotated about its start.
/// </summary>
public class Drawing {
	public static Texture2D lineTex;
	public static void DrawLine(Rect rect) { DrawLine(rect, GUI.contentColor, 1.0f); }
	public static void DrawLine(Rect rect, Color color) { DrawLine(rect, color, 1.0f); }
	public static void DrawLine(Rect rect, float width) { DrawLine(rect, GUI.contentColor, width); }
	public static void DrawLine(Rect rect, Color color, float width) { DrawLine(new Vector2(rect.x, rect.y), new Vector2(rect.x + rect.width, rect.y + rect.height), color, width); }
	public static void DrawLine(Vector2 pointA, Vector2 pointB) { DrawLine(pointA, pointB, GUI.contentColor, 1.0f); }
	public static void DrawLine(Vector2 pointA, Vector2 pointB, Color color) { DrawLine(pointA, pointB, color, 1.0f); }
	public static void DrawLine(Vector2 pointA, Vector2 pointB, float width) { DrawLine(pointA, pointB, GUI.contentColor, width); }
	public static void DrawLine(Vector2 pointA, Vector2 pointB, Color color, float width) {
		// Save the current GUI matrix, since we're going to make changes to it.
		Matrix4x4 matrix = GUI.matrix;

		// Generate a single pixel texture if it doesn't exist
		if (!lineTex) {
			lineTex = new Texture2D(1, 1);
		}

		// Store current GUI color, so we can switch it back later,
		// and set the GUI color to the color parameter
		Color savedColor = GUI.color;
		GUI.color = color;

		// Determine the angle of the line.
		float angle = Vector3.Angle(pointB - pointA, Vector2.right);

		// Vector3.Angle always returns a positive number.
		// If pointB is above pointA, then angle needs to be negative.		
		if (pointA.y > pointB.y) { angle = -angle; }

		// Determine the length of the line
		float length = (pointB - pointA).magnitude;

		// Rotate the matrix around the pivot
		GUIUtility.RotateAroundPivot(angle, pointA);

		// Draw the texture
		GUI.DrawTexture(new Rect(pointA.x, pointA.y, length, width), lineTex);

		// Restore the GUI matrix and GUI color back to what they were before.
		GUI.matrix = matrix;
		GUI.color = savedColor;
	}
}
