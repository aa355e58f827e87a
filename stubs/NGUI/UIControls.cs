// Stand-in for NGUI: the value controls (progress bar, slider, scroll bar), the popup list and the
// text input. Setting a value runs the control's onChange list; a slider steps on the arrow keys
// and a popup list opens on a click, moves its highlight on the arrow keys and takes the
// highlighted item on the next click.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	/// <summary>More than 1 snaps the value to that many evenly spaced steps.</summary>
	public int numberOfSteps;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	float mValue = 1f;
	float mAlpha = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (numberOfSteps > 1) v = Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
			if (mValue == v) return;
			mValue = v;
			EventDelegate.Execute(onChange);
		}
	}

	/// <summary>The bar's transparency, applied to the widgets of the bar.</summary>
	public float alpha
	{
		get { return mAlpha; }
		set
		{
			mAlpha = Mathf.Clamp01(value);
			foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true)) w.alpha = mAlpha;
		}
	}
}

public class UISlider : UIProgressBar
{
	protected virtual void OnKey(KeyCode key)
	{
		if (!enabled) return;
		float step = numberOfSteps > 1 ? 1f / (numberOfSteps - 1) : 0.125f;
		if (key == KeyCode.LeftArrow) value = value - step;
		else if (key == KeyCode.RightArrow) value = value + step;
	}
}

public class UIScrollBar : UISlider { }

public class UIPopupList : MonoBehaviour
{
	/// <summary>The list whose onChange list is running.</summary>
	public static UIPopupList current;

	static UIPopupList sOpen;
	static int sClosedFrame = -1;

	/// <summary>True while a popup list is open, and for the rest of the frame in which one closed, so
	/// the key that closed it does not also move through or leave the panel.</summary>
	public static bool s_blockPanelNavigation { get { return sOpen != null || sClosedFrame == Time.frameCount; } }

	/// <summary>The open list, which takes the keys while it is open.</summary>
	internal static UIPopupList openList { get { return sOpen; } }

	public List<string> items = new List<string>();
	public List<object> itemData = new List<object>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	string mSelectedItem;
	int mHighlight;

	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			UIPopupList prev = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = prev; }
		}
	}

	/// <summary>The item data that goes with the selected item.</summary>
	public object data
	{
		get
		{
			int i = mSelectedItem == null ? -1 : items.IndexOf(mSelectedItem);
			return i >= 0 && i < itemData.Count ? itemData[i] : null;
		}
	}

	public void AddItem(string text, object data)
	{
		while (itemData.Count < items.Count) itemData.Add(null);
		items.Add(text);
		itemData.Add(data);
	}

	void Open()
	{
		if (sOpen != null && sOpen != this) sOpen.Close();
		sOpen = this;
		mHighlight = Mathf.Max(0, mSelectedItem == null ? 0 : items.IndexOf(mSelectedItem));
	}

	void Close()
	{
		if (sOpen != this) return;
		sOpen = null;
		sClosedFrame = Time.frameCount;
	}

	protected virtual void OnClick()
	{
		if (!enabled) return;
		if (sOpen != this) { Open(); return; }
		if (mHighlight >= 0 && mHighlight < items.Count) value = items[mHighlight];
		Close();
	}

	protected virtual void OnKey(KeyCode key)
	{
		if (sOpen != this) return;
		if (key == KeyCode.UpArrow) mHighlight = Mathf.Max(0, mHighlight - 1);
		else if (key == KeyCode.DownArrow) mHighlight = Mathf.Min(items.Count - 1, mHighlight + 1);
		else if (key == KeyCode.Escape) Close();
	}

	protected virtual void OnSelect(bool isSelected) { if (!isSelected) Close(); }
	protected virtual void OnDisable() { Close(); }
}

public class UIInput : MonoBehaviour
{
	string mValue = "";

	public string value { get { return mValue; } set { mValue = value ?? ""; } }
}
