// Stand-in for NGUI: the buttons and the toggle. They answer the OnHover, OnPress, OnSelect and
// OnClick messages that UICamera sends: a button tints its target widget by state and runs its
// onClick list, a button scale resizes its target, a toggle flips and runs its onChange list.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Hover, Pressed, Disabled }

	/// <summary>The object whose widget is tinted; the button's own object when not set.</summary>
	public GameObject tweenTarget;
	public Color hover = new Color(0.9f, 0.8f, 0.6f, 1f);
	public Color pressed = new Color(0.7f, 0.65f, 0.5f, 1f);
	public Color disabledColor = Color.grey;

	State mState = State.Normal;
	bool mIsEnabled = true;
	bool mInit;
	UIWidget mWidget;
	Color mDefaultColor;

	public State state { get { return mState; } set { SetState(value); } }

	/// <summary>A disabled button shows its disabled colour and ignores input.</summary>
	public virtual bool isEnabled
	{
		get { return enabled && mIsEnabled; }
		set
		{
			if (mIsEnabled == value) return;
			mIsEnabled = value;
			SetState(value ? State.Normal : State.Disabled);
		}
	}

	void Init()
	{
		if (mInit) return;
		mInit = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		mWidget = tweenTarget.GetComponent<UIWidget>();
	}

	void SetState(State s)
	{
		Init();
		if (mWidget != null && mState == State.Normal) mDefaultColor = mWidget.color;
		mState = s;
		if (mWidget == null) return;
		switch (s)
		{
			case State.Hover: mWidget.color = hover; break;
			case State.Pressed: mWidget.color = pressed; break;
			case State.Disabled: mWidget.color = disabledColor; break;
			default: mWidget.color = mDefaultColor; break;
		}
	}

	bool IsHighlighted()
	{
		return UICamera.hoveredObject == gameObject || UICamera.currentScheme == UICamera.ControlScheme.Controller && UICamera.selectedObject == gameObject;
	}

	protected virtual void OnHover(bool isOver) { if (isEnabled) SetState(isOver ? State.Hover : State.Normal); }
	protected virtual void OnPress(bool isPressed) { if (isEnabled) SetState(isPressed ? State.Pressed : IsHighlighted() ? State.Hover : State.Normal); }
	protected virtual void OnSelect(bool isSelected)
	{
		if (isEnabled && UICamera.currentScheme == UICamera.ControlScheme.Controller) OnHover(isSelected);
	}
	protected virtual void OnDisable() { if (mInit && mIsEnabled) SetState(State.Normal); }
}

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	bool mClicking;

	protected virtual void OnClick()
	{
		if (mClicking || !isEnabled) return;
		mClicking = true;
		try { EventDelegate.Execute(onClick); }
		finally { mClicking = false; }
	}
}

public class UIButtonScale : MonoBehaviour
{
	public Transform tweenTarget;
	public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);

	Vector3 mScale;
	bool mInit;

	void Init()
	{
		if (mInit) return;
		mInit = true;
		if (tweenTarget == null) tweenTarget = transform;
		mScale = tweenTarget.localScale;
	}

	void Apply(Vector3 factor) { Init(); tweenTarget.localScale = Vector3.Scale(mScale, factor); }

	void OnHover(bool isOver) { if (enabled) Apply(isOver ? hover : Vector3.one); }
	void OnPress(bool isPressed) { if (enabled) Apply(isPressed ? pressed : UICamera.hoveredObject == gameObject ? hover : Vector3.one); }
	void OnSelect(bool isSelected) { if (enabled && UICamera.currentScheme == UICamera.ControlScheme.Controller) OnHover(isSelected); }
	void OnDisable() { if (mInit && tweenTarget != null) tweenTarget.localScale = mScale; }
}

public class UIToggle : MonoBehaviour
{
	static readonly List<UIToggle> list = new List<UIToggle>();

	/// <summary>The toggle whose onChange list is running.</summary>
	public static UIToggle current;

	/// <summary>Toggles with the same non-zero group are exclusive: one on turns the others off.</summary>
	public int group;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mIsActive;

	public bool value { get { return mIsActive; } set { Set(value); } }

	public void Set(bool state)
	{
		if (mIsActive == state) return;
		if (state && group != 0)
			foreach (UIToggle other in list.ToArray())
				if (other != this && other.group == group) other.Set(false);
		mIsActive = state;
		UIToggle prev = current;
		current = this;
		try { EventDelegate.Execute(onChange); }
		finally { current = prev; }
	}

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }

	void OnClick()
	{
		if (!enabled || group != 0 && mIsActive) return;
		value = !mIsActive;
	}
}
