// Stand-in for NGUI: the layout components. UIGrid and UITable place their active children in
// rows and columns on Start, on Reposition and on the frame after repositionNow is set; UIScrollView
// moves its content within the panel's view and keeps its scroll bars in step.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public float cellWidth = 200f, cellHeight = 200f;
	/// <summary>Cells per line before wrapping to the next one; 0 for a single line.</summary>
	public int maxPerLine;
	public bool repositionNow;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	/// <summary>Cells go right then down (or down then right when vertical) from this object's origin.</summary>
	public void Reposition()
	{
		List<Transform> children = LayoutUtil.ActiveChildren(transform);
		for (int i = 0; i < children.Count; i++)
		{
			int along = maxPerLine > 0 ? i % maxPerLine : i;
			int across = maxPerLine > 0 ? i / maxPerLine : 0;
			int col = arrangement == Arrangement.Horizontal ? along : across;
			int row = arrangement == Arrangement.Horizontal ? across : along;
			Transform t = children[i];
			t.localPosition = new Vector3(cellWidth * col, -cellHeight * row, t.localPosition.z);
		}
	}
}

public class UITable : MonoBehaviour
{
	/// <summary>Cells per row; 0 puts every child on one row.</summary>
	public int columns;
	public Vector2 padding = Vector2.zero;
	public bool repositionNow;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	/// <summary>Each column is as wide as its widest child and each row as tall as its tallest, plus the
	/// padding on both sides; a child's widgets are placed at the top left of its cell.</summary>
	public void Reposition()
	{
		List<Transform> children = LayoutUtil.ActiveChildren(transform);
		int n = children.Count;
		if (n == 0) return;
		int cols = columns > 0 ? columns : n;
		int rows = (n + cols - 1) / cols;
		var min = new Vector3[n];
		var max = new Vector3[n];
		var colWidth = new float[cols];
		var rowHeight = new float[rows];
		for (int i = 0; i < n; i++)
		{
			LayoutUtil.Bounds(children[i], children[i], out min[i], out max[i]);
			Vector3 scale = children[i].localScale;
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], (max[i].x - min[i].x) * scale.x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], (max[i].y - min[i].y) * scale.y);
		}
		for (int i = 0; i < n; i++)
		{
			int col = i % cols, row = i / cols;
			float x = padding.x, y = padding.y;
			for (int c = 0; c < col; c++) x += colWidth[c] + padding.x * 2f;
			for (int r = 0; r < row; r++) y += rowHeight[r] + padding.y * 2f;
			Transform t = children[i];
			Vector3 scale = t.localScale;
			float px = x - min[i].x * scale.x;
			t.localPosition = new Vector3(px, -y - max[i].y * scale.y, t.localPosition.z);
		}
	}
}

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

	const float scrollWheelFactor = 0.25f;

	public Movement movement = Movement.Horizontal;
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;

	Vector3 mRestPos;
	bool mInit, mIgnoreBars;

	bool canMoveHorizontally { get { return movement != Movement.Vertical; } }
	bool canMoveVertically { get { return movement != Movement.Horizontal; } }

	void Init()
	{
		if (mInit) return;
		mInit = true;
		mRestPos = transform.localPosition;
	}

	void Awake() { Init(); }

	void Start()
	{
		if (horizontalScrollBar != null) EventDelegate.Add(horizontalScrollBar.onChange, OnScrollBar);
		if (verticalScrollBar != null) EventDelegate.Add(verticalScrollBar.onChange, OnScrollBar);
		UpdateScrollbars();
	}

	void OnScrollBar()
	{
		if (mIgnoreBars) return;
		SetDragAmount(horizontalScrollBar != null ? horizontalScrollBar.value : 0f, verticalScrollBar != null ? verticalScrollBar.value : 0f, false);
	}

	// The offsets from the rest position that put the content's start edge and its end edge at the
	// view's edges (left and right, top and bottom), in the parent's units.
	bool Range(out Vector2 start, out Vector2 end)
	{
		Init();
		Vector3 min, max;
		start = end = Vector2.zero;
		if (!LayoutUtil.Bounds(transform, transform, out min, out max)) return false;
		Vector3 s = transform.localScale;
		min = Vector3.Scale(min, s);
		max = Vector3.Scale(max, s);
		Vector2 view = UIRoot.ViewSize(transform);
		start = new Vector2(-view.x * 0.5f - min.x, view.y * 0.5f - max.y);
		end = new Vector2(view.x * 0.5f - max.x, -view.y * 0.5f - min.y);
		// Content that fits the view stays at its start.
		if (end.x > start.x) end.x = start.x;
		if (end.y < start.y) end.y = start.y;
		return true;
	}

	/// <summary>Moves the content: 0 shows its left or top edge, 1 its right or bottom edge.</summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		Vector2 start, end;
		if (!Range(out start, out end)) return;
		Vector3 pos = transform.localPosition;
		if (canMoveHorizontally) pos.x = mRestPos.x + Mathf.Lerp(start.x, end.x, Mathf.Clamp01(x));
		if (canMoveVertically) pos.y = mRestPos.y + Mathf.Lerp(start.y, end.y, Mathf.Clamp01(y));
		transform.localPosition = pos;
		if (updateScrollbars) UpdateScrollbars();
	}

	public void ResetPosition() { SetDragAmount(0f, 0f, true); }

	/// <summary>A mouse wheel step: positive moves back toward the start by a quarter view per unit.</summary>
	public void Scroll(float delta)
	{
		Vector2 start, end;
		if (!enabled || !Range(out start, out end)) return;
		Vector2 view = UIRoot.ViewSize(transform);
		Vector3 pos = transform.localPosition - mRestPos;
		if (canMoveHorizontally) pos.x = Mathf.Clamp(pos.x + delta * scrollWheelFactor * view.x, end.x, start.x);
		if (canMoveVertically) pos.y = Mathf.Clamp(pos.y - delta * scrollWheelFactor * view.y, start.y, end.y);
		transform.localPosition = mRestPos + pos;
		UpdateScrollbars();
	}

	/// <summary>Sets the bars from the content's position; a bar shows only when the content overflows.</summary>
	void UpdateScrollbars()
	{
		Vector2 start, end;
		if (!Range(out start, out end)) return;
		Vector3 pos = transform.localPosition - mRestPos;
		mIgnoreBars = true;
		try
		{
			if (horizontalScrollBar != null)
			{
				bool overflow = canMoveHorizontally && end.x < start.x;
				horizontalScrollBar.value = overflow ? Mathf.InverseLerp(start.x, end.x, pos.x) : 0f;
				horizontalScrollBar.alpha = overflow ? 1f : 0f;
			}
			if (verticalScrollBar != null)
			{
				bool overflow = canMoveVertically && end.y > start.y;
				verticalScrollBar.value = overflow ? Mathf.InverseLerp(start.y, end.y, pos.y) : 0f;
				verticalScrollBar.alpha = overflow ? 1f : 0f;
			}
		}
		finally { mIgnoreBars = false; }
	}
}

/// <summary>Keeps a part of the UI at a side of the screen. Only referenced by the scripts here, which
/// never set it, so it places nothing.</summary>
public class UIAnchor : MonoBehaviour { }

static class LayoutUtil
{
	internal static List<Transform> ActiveChildren(Transform parent)
	{
		var list = new List<Transform>();
		for (int i = 0; i < parent.childCount; i++)
			if (parent.GetChild(i).gameObject.activeSelf) list.Add(parent.GetChild(i));
		return list;
	}

	/// <summary>The box around the active widgets under content, in relativeTo's space; false when there are none.</summary>
	internal static bool Bounds(Transform relativeTo, Transform content, out Vector3 min, out Vector3 max)
	{
		min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		bool any = false;
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled) continue;
			foreach (Vector3 corner in w.worldCorners)
			{
				Vector3 p = relativeTo.InverseTransformPoint(corner);
				min = Vector3.Min(min, p);
				max = Vector3.Max(max, p);
				any = true;
			}
		}
		if (!any) min = max = Vector3.zero;
		return any;
	}
}
