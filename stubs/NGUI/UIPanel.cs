// Stand-in for NGUI: UIPanel (alpha, depth, view size) and UIRoot, the top of a UI hierarchy,
// which scales its transform so that its height in UI units fits a view two units high.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
	float mAlpha = 1f;
	int mDepth;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
	public int depth { get { return mDepth; } set { mDepth = value; } }

	/// <summary>Asks for the draw calls to be rebuilt; nothing is drawn, so there is nothing to rebuild.</summary>
	public void SetDirty() { }

	/// <summary>The size of the screen in the UI units of the panel's root.</summary>
	public Vector2 GetViewSize() { return UIRoot.ViewSize(transform); }
}

public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();

	/// <summary>Height of the screen in UI units.</summary>
	public int manualHeight = 720;

	internal int activeHeight { get { return Mathf.Max(1, manualHeight); } }
	internal float pixelSizeAdjustment { get { return Screen.height > 0 ? (float)activeHeight / Screen.height : 1f; } }

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }
	void Start() { UpdateScale(); }
	void Update() { UpdateScale(); }

	void UpdateScale()
	{
		float s = 2f / activeHeight;
		transform.localScale = new Vector3(s, s, s);
	}

	/// <summary>The screen size in the UI units of the root above t (in pixels when there is none).</summary>
	internal static Vector2 ViewSize(Transform t)
	{
		UIRoot root = t == null ? null : t.GetComponentInParent<UIRoot>();
		float adj = root != null ? root.pixelSizeAdjustment : 1f;
		return new Vector2(Screen.width * adj, Screen.height * adj);
	}
}
