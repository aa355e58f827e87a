// Stand-in for NGUI: keyboard and controller navigation. UIKeyNavigation moves the selection on the
// OnKey arrow messages (to the object set for that side, else to the nearest navigable object that
// way) and on OnClick; UIKeyBinding turns a key into a press and click, or a selection, of its object.
using UnityEngine;

public class UIKeyNavigation : MonoBehaviour
{
	public enum Constraint { None, Vertical, Horizontal, Explicit }

	/// <summary>Every enabled key navigation.</summary>
	public static BetterList<UIKeyNavigation> list = new BetterList<UIKeyNavigation>();

	/// <summary>The key navigation of the selected object.</summary>
	public static UIKeyNavigation current
	{
		get
		{
			GameObject go = UICamera.selectedObject;
			return go != null ? go.GetComponent<UIKeyNavigation>() : null;
		}
	}

	/// <summary>Vertical keeps to up and down, Horizontal to left and right, Explicit to the objects set below.</summary>
	public Constraint constraint = Constraint.None;
	public GameObject onUp, onDown, onLeft, onRight, onClick;
	/// <summary>Takes the selection when enabled while nothing is selected.</summary>
	public bool startsSelected;

	protected virtual void OnEnable()
	{
		list.Add(this);
		if (startsSelected && !NGUITools.GetActive(UICamera.selectedObject)) UICamera.selectedObject = gameObject;
	}

	protected virtual void OnDisable() { list.Remove(this); }

	/// <summary>The middle of the object's widget, else its position, in world space.</summary>
	protected static Vector3 GetCenter(GameObject go)
	{
		UIWidget w = go.GetComponent<UIWidget>();
		if (w == null) return go.transform.position;
		Vector3[] c = w.worldCorners;
		return (c[0] + c[2]) * 0.5f;
	}

	GameObject Pick(GameObject explicitTarget, Vector3 dir, bool horizontal)
	{
		if (NGUITools.GetActive(explicitTarget)) return explicitTarget;
		if (constraint == Constraint.Explicit || horizontal && constraint == Constraint.Vertical || !horizontal && constraint == Constraint.Horizontal) return null;

		Transform t = transform;
		dir = t.TransformDirection(dir);
		Vector3 center = GetCenter(gameObject);
		float best = float.MaxValue;
		GameObject found = null;
		for (int i = 0; i < list.size; i++)
		{
			UIKeyNavigation kn = list[i];
			if (kn == this || !NGUITools.GetActive(kn)) continue;
			UIButton btn = kn.GetComponent<UIButton>();
			if (btn != null && !btn.isEnabled) continue;
			Vector3 offset = GetCenter(kn.gameObject) - center;
			// Within about 45 degrees of the direction; the sideways distance counts double.
			if (Vector3.Dot(dir, offset.normalized) < 0.707f) continue;
			offset = t.InverseTransformDirection(offset);
			if (horizontal) offset.y *= 2f; else offset.x *= 2f;
			float d = offset.sqrMagnitude;
			if (d > best) continue;
			best = d;
			found = kn.gameObject;
		}
		return found;
	}

	protected virtual void OnKey(KeyCode key)
	{
		if (!NGUITools.GetActive(this) || UIPopupList.s_blockPanelNavigation) return;
		GameObject go = null;
		switch (key)
		{
			case KeyCode.LeftArrow: go = Pick(onLeft, Vector3.left, true); break;
			case KeyCode.RightArrow: go = Pick(onRight, Vector3.right, true); break;
			case KeyCode.UpArrow: go = Pick(onUp, Vector3.up, false); break;
			case KeyCode.DownArrow: go = Pick(onDown, Vector3.down, false); break;
			case KeyCode.Tab:
				go = Pick(onRight, Vector3.right, true);
				if (go == null) go = Pick(onDown, Vector3.down, false);
				break;
		}
		if (go != null) UICamera.selectedObject = go;
	}

	protected virtual void OnClick()
	{
		if (NGUITools.GetActive(this) && NGUITools.GetActive(onClick)) UICamera.selectedObject = onClick;
	}
}

public class UIKeyBinding : MonoBehaviour
{
	public enum Action { PressAndClick, Select, All }
	public enum Modifier { Any, Shift, Control, Alt, None }

	public KeyCode keyCode = KeyCode.None;
	public Modifier modifier = Modifier.Any;
	public Action action = Action.PressAndClick;

	bool mIsInput, mIgnoreUp, mPress;

	protected virtual void Start() { mIsInput = GetComponent<UIInput>() != null; }

	/// <summary>Called when the text input on this object submits: the key's release is then ignored.</summary>
	protected virtual void OnSubmit()
	{
		if (UICamera.currentKey == keyCode && IsModifierActive()) mIgnoreUp = true;
	}

	protected virtual bool IsModifierActive()
	{
		bool shift = UICamera.GetKey(KeyCode.LeftShift) || UICamera.GetKey(KeyCode.RightShift);
		bool ctrl = UICamera.GetKey(KeyCode.LeftControl) || UICamera.GetKey(KeyCode.RightControl);
		bool alt = UICamera.GetKey(KeyCode.LeftAlt) || UICamera.GetKey(KeyCode.RightAlt);
		switch (modifier)
		{
			case Modifier.Shift: return shift;
			case Modifier.Control: return ctrl;
			case Modifier.Alt: return alt;
			case Modifier.None: return !shift && !ctrl && !alt;
			default: return true;
		}
	}

	protected virtual void Update()
	{
		if (UICamera.inputHasFocus || keyCode == KeyCode.None || !IsModifierActive()) return;
		bool down = UICamera.GetKeyDown(keyCode);
		bool up = UICamera.GetKeyUp(keyCode);
		if (down) mPress = true;

		if (action == Action.PressAndClick || action == Action.All)
		{
			UICamera.currentTouch = UICamera.controller;
			UICamera.currentTouch.current = gameObject;
			try
			{
				if (down) OnBindingPress(true);
				if (mPress && up)
				{
					OnBindingPress(false);
					OnBindingClick();
				}
			}
			finally
			{
				UICamera.controller.current = null;
				UICamera.currentTouch = null;
			}
		}

		if ((action == Action.Select || action == Action.All) && up)
		{
			if (mIsInput)
			{
				if (!mIgnoreUp && !UICamera.inputHasFocus && mPress) UICamera.selectedObject = gameObject;
				mIgnoreUp = false;
			}
			else if (mPress) UICamera.selectedObject = gameObject;
		}

		if (up) mPress = false;
	}

	protected virtual void OnBindingPress(bool pressed) { UICamera.Notify(gameObject, "OnPress", pressed); }
	protected virtual void OnBindingClick() { UICamera.Notify(gameObject, "OnClick", null); }
}
