// Stand-in for NGUI: UICamera, which sends the UI's input messages (OnHover, OnPress, OnClick,
// OnSelect, OnKey) to game objects. Each frame the first UICamera reads the submit, cancel and arrow
// keys and the navigation axes through its GetKey/GetAxis hooks and sends them to the selected
// object. There is no pointer to cast rays with: Click, Key and setting hoveredObject or
// selectedObject are how a test or the start program drives the UI, the way a mouse or a pad would.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ControlScheme { Mouse, Touch, Controller }

	/// <summary>A mouse, touch or controller with the object it is over.</summary>
	public class MouseOrTouch
	{
		public GameObject current;
	}

	public delegate bool GetKeyStateFunc(KeyCode key);
	public delegate float GetAxisFunc(string name);

	/// <summary>Enabled UI cameras; the first one handles the keys.</summary>
	public static BetterList<UICamera> list = new BetterList<UICamera>();

	public static GetKeyStateFunc GetKeyDown = Input.GetKeyDown;
	public static GetKeyStateFunc GetKeyUp = Input.GetKeyUp;
	public static GetKeyStateFunc GetKey = Input.GetKey;
	public static GetAxisFunc GetAxis = Input.GetAxis;

	/// <summary>The camera sending the current event.</summary>
	public static UICamera current;
	/// <summary>The touch of the current event.</summary>
	public static MouseOrTouch currentTouch;
	/// <summary>The touch that stands for the keyboard and controller.</summary>
	public static MouseOrTouch controller = new MouseOrTouch();
	public static KeyCode currentKey = KeyCode.None;
	public static ControlScheme currentScheme = ControlScheme.Mouse;

	static readonly MouseOrTouch mouse = new MouseOrTouch();
	static GameObject mSelected, mHovered, mSubmitPressed;

	public bool useMouse = true;
	public bool useTouch = true;
	public bool useController = true;
	public KeyCode submitKey0 = KeyCode.Return;
	public KeyCode submitKey1 = KeyCode.JoystickButton0;
	public KeyCode cancelKey0 = KeyCode.Escape;
	public KeyCode cancelKey1 = KeyCode.JoystickButton1;
	public string horizontalAxisName = "Horizontal";
	public string verticalAxisName = "Vertical";

	int mLastH, mLastV;
	float mNextH, mNextV;

	/// <summary>The object with the focus: it gets OnSelect(false) when it loses it and the new one OnSelect(true).</summary>
	public static GameObject selectedObject
	{
		get { return mSelected; }
		set
		{
			if (ReferenceEquals(mSelected, value)) return;
			GameObject old = mSelected;
			mSelected = value;
			if (old != null) Notify(old, "OnSelect", false);
			if (value != null && ReferenceEquals(mSelected, value)) Notify(value, "OnSelect", true);
		}
	}

	/// <summary>The object under the pointer: it gets OnHover(false) when left and the new one OnHover(true).</summary>
	public static GameObject hoveredObject
	{
		get { return mHovered; }
		set
		{
			if (ReferenceEquals(mHovered, value)) return;
			GameObject old = mHovered;
			mHovered = value;
			if (old != null) Notify(old, "OnHover", false);
			if (value != null && ReferenceEquals(mHovered, value)) Notify(value, "OnHover", true);
		}
	}

	/// <summary>True while the selected object is a text input, which then takes the keys.</summary>
	public static bool inputHasFocus
	{
		get
		{
			UIInput input = mSelected != null ? mSelected.GetComponent<UIInput>() : null;
			return input != null && input.enabled;
		}
	}

	/// <summary>Sends a message to every component of an active object.</summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (NGUITools.GetActive(go)) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>A mouse click on go: it becomes hovered, gets OnPress(true), is selected, then gets OnPress(false) and OnClick.</summary>
	public static void Click(GameObject go)
	{
		if (!NGUITools.GetActive(go)) return;
		UICamera prev = current;
		current = first;
		currentScheme = ControlScheme.Mouse;
		currentTouch = mouse;
		mouse.current = go;
		try
		{
			hoveredObject = go;
			Notify(go, "OnPress", true);
			selectedObject = go;
			Notify(go, "OnPress", false);
			Notify(go, "OnClick", null);
		}
		finally
		{
			mouse.current = null;
			currentTouch = null;
			current = prev;
		}
	}

	/// <summary>A key press: a submit key presses and clicks the selected object, any other key is sent to
	/// it as OnKey (an open popup list takes the keys while it is open).</summary>
	public static void Key(KeyCode key)
	{
		UICamera prev = current;
		current = first;
		try
		{
			if (IsSubmit(key))
			{
				currentKey = key;
				Submit(true);
				Submit(false);
			}
			else SendKey(key);
		}
		finally { current = prev; }
	}

	static UICamera first { get { return list.size > 0 ? list[0] : null; } }

	static bool IsSubmit(KeyCode key)
	{
		UICamera cam = first;
		return cam != null ? key == cam.submitKey0 || key == cam.submitKey1 : key == KeyCode.Return;
	}

	static GameObject keyTarget
	{
		get
		{
			UIPopupList open = UIPopupList.openList;
			return open != null ? open.gameObject : mSelected;
		}
	}

	static void SendKey(KeyCode key)
	{
		currentKey = key;
		currentScheme = ControlScheme.Controller;
		Notify(keyTarget, "OnKey", key);
	}

	static void Submit(bool pressed)
	{
		currentScheme = ControlScheme.Controller;
		GameObject go = pressed ? keyTarget : mSubmitPressed;
		currentTouch = controller;
		controller.current = go;
		try
		{
			if (pressed)
			{
				mSubmitPressed = go;
				Notify(go, "OnPress", true);
			}
			else if (go != null)
			{
				mSubmitPressed = null;
				Notify(go, "OnPress", false);
				if (ReferenceEquals(go, keyTarget)) Notify(go, "OnClick", null);
			}
		}
		finally
		{
			controller.current = null;
			currentTouch = null;
		}
	}

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }

	void Update()
	{
		if (first != this || inputHasFocus) return;
		current = this;
		try
		{
			if (GetKeyDown(submitKey0) || GetKeyDown(submitKey1))
			{
				currentKey = GetKeyDown(submitKey0) ? submitKey0 : submitKey1;
				Submit(true);
			}
			if (mSubmitPressed != null && (GetKeyUp(submitKey0) || GetKeyUp(submitKey1))) Submit(false);

			foreach (KeyCode k in new[] { KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.Tab })
				if (GetKeyDown(k)) SendKey(k);
			if (GetKeyDown(cancelKey0) || GetKeyDown(cancelKey1)) SendKey(KeyCode.Escape);

			if (useController)
			{
				if (!string.IsNullOrEmpty(horizontalAxisName))
					AxisKey(GetAxis(horizontalAxisName), ref mLastH, ref mNextH, KeyCode.RightArrow, KeyCode.LeftArrow);
				if (!string.IsNullOrEmpty(verticalAxisName))
					AxisKey(GetAxis(verticalAxisName), ref mLastV, ref mNextV, KeyCode.UpArrow, KeyCode.DownArrow);
			}
		}
		finally { current = null; }
	}

	// A stick pushed past three quarters sends its arrow key at once, again after 0.4 s held and then
	// every 0.15 s.
	static void AxisKey(float axis, ref int last, ref float next, KeyCode positive, KeyCode negative)
	{
		int dir = axis > 0.75f ? 1 : axis < -0.75f ? -1 : 0;
		float now = RealTime.time;
		if (dir != last)
		{
			last = dir;
			if (dir == 0) return;
			SendKey(dir > 0 ? positive : negative);
			next = now + 0.4f;
		}
		else if (dir != 0 && now >= next)
		{
			SendKey(dir > 0 ? positive : negative);
			next = now + 0.15f;
		}
	}
}
