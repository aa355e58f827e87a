// Stand-in for the engine (UnityEngine): Input, KeyCode, Touch and TouchPhase. There is no device:
// the start program (from console keys) and tests feed the state with SetKey, SetMouseButton,
// SetMousePosition, SetAxis and AddTouch. The loop calls BeginFrame at the start of each frame,
// which takes the fed state as this frame's and computes the down/up edges against the last frame.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
		Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		Delete = 127,
		Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265,
		KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293, F13 = 294, F14 = 295, F15 = 296,
		Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
		RightAlt = 307, LeftAlt = 308, RightCommand = 309, LeftCommand = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313,
		Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329,
		JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333, JoystickButton4 = 334, JoystickButton5 = 335, JoystickButton6 = 336, JoystickButton7 = 337, JoystickButton8 = 338, JoystickButton9 = 339, JoystickButton10 = 340, JoystickButton11 = 341, JoystickButton12 = 342, JoystickButton13 = 343, JoystickButton14 = 344, JoystickButton15 = 345, JoystickButton16 = 346, JoystickButton17 = 347, JoystickButton18 = 348, JoystickButton19 = 349
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		// Fed state (changes at any time) and this frame's state (fixed by BeginFrame).
		static readonly HashSet<KeyCode> fedHeld = new HashSet<KeyCode>(), fedPressed = new HashSet<KeyCode>(), fedReleased = new HashSet<KeyCode>();
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static Vector3 fedMouse, mouse, lastMouse;
		static readonly Dictionary<string, float> fedAxes = new Dictionary<string, float>();
		static readonly Dictionary<string, float> smoothed = new Dictionary<string, float>();
		static readonly List<Touch> fedTouches = new List<Touch>();
		static Touch[] frameTouches = new Touch[0];
		static string typed = "";

		class Axis { public KeyCode[] positive, negative; }
		static readonly Dictionary<string, Axis> axes = new Dictionary<string, Axis>();
		const float KeySensitivity = 3f, KeyGravity = 3f, MouseSensitivity = 0.1f;

		static Input() { DefaultAxes(); }

		static void DefaultAxes()
		{
			axes.Clear();
			Define("Horizontal", new[] { KeyCode.RightArrow, KeyCode.D }, new[] { KeyCode.LeftArrow, KeyCode.A });
			Define("Vertical", new[] { KeyCode.UpArrow, KeyCode.W }, new[] { KeyCode.DownArrow, KeyCode.S });
			Define("Fire1", new[] { KeyCode.LeftControl, KeyCode.Mouse0 }, null);
			Define("Fire2", new[] { KeyCode.LeftAlt, KeyCode.Mouse1 }, null);
			Define("Fire3", new[] { KeyCode.LeftShift, KeyCode.Mouse2 }, null);
			Define("Jump", new[] { KeyCode.Space }, null);
			Define("Submit", new[] { KeyCode.Return, KeyCode.KeypadEnter }, null);
			Define("Cancel", new[] { KeyCode.Escape }, null);
		}
		static void Define(string name, KeyCode[] positive, KeyCode[] negative)
		{
			axes[name] = new Axis { positive = positive ?? new KeyCode[0], negative = negative ?? new KeyCode[0] };
		}

		// Feeding

		public static void SetKey(KeyCode key, bool isDown)
		{
			if (isDown) { if (fedHeld.Add(key)) fedPressed.Add(key); }
			else if (fedHeld.Remove(key)) fedReleased.Add(key);
		}
		public static void SetMouseButton(int button, bool isDown) { SetKey(KeyCode.Mouse0 + button, isDown); }
		public static void SetMousePosition(Vector3 position) { fedMouse = position; }
		/// <summary>An axis or button value from a device (a stick, the scroll wheel); 0 hands the axis back to its keys.</summary>
		public static void SetAxis(string axisName, float value) { fedAxes[axisName] = value; }
		/// <summary>Names an axis or button of the project (the engine reads them from the project's settings).</summary>
		public static void DefineAxis(string axisName, KeyCode positive, KeyCode negative = KeyCode.None)
		{
			Define(axisName, new[] { positive }, negative == KeyCode.None ? null : new[] { negative });
		}
		/// <summary>Adds a touch, or updates the one with the same fingerId. After the frame that sees
		/// it, a Began or Moved touch becomes Stationary and an Ended or Canceled one goes away.</summary>
		public static void AddTouch(Touch touch)
		{
			int i = fedTouches.FindIndex(t => t.fingerId == touch.fingerId);
			if (i >= 0) fedTouches[i] = touch; else fedTouches.Add(touch);
		}

		/// <summary>Called by the loop at the start of a frame.</summary>
		internal static void BeginFrame()
		{
			held = new HashSet<KeyCode>(fedHeld);
			down = new HashSet<KeyCode>(fedPressed);
			up = new HashSet<KeyCode>(fedReleased);
			fedPressed.Clear(); fedReleased.Clear();
			lastMouse = mouse;
			mouse = fedMouse;

			frameTouches = fedTouches.ToArray();
			for (int i = fedTouches.Count - 1; i >= 0; i--)
			{
				Touch t = fedTouches[i];
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) { fedTouches.RemoveAt(i); continue; }
				t.phase = TouchPhase.Stationary;
				t.deltaPosition = Vector2.zero;
				fedTouches[i] = t;
			}

			// Shift only uppercases A to Z here, and every other key gives the character of its
			// key code, so Shift with Alpha1 gives '1'. Unity takes these characters from the
			// system's text input, where that press gives the shifted character of the keyboard
			// layout.
			var sb = new StringBuilder();
			bool shift = held.Contains(KeyCode.LeftShift) || held.Contains(KeyCode.RightShift);
			foreach (KeyCode k in down)
			{
				if (k == KeyCode.Backspace) sb.Append('\b');
				else if (k == KeyCode.Return || k == KeyCode.KeypadEnter) sb.Append('\n');
				else if ((int)k >= 32 && (int)k < 127) sb.Append(shift && k >= KeyCode.A && k <= KeyCode.Z ? char.ToUpperInvariant((char)k) : (char)k);
			}
			typed = sb.ToString();

			float dt = Time.unscaledDeltaTime;
			foreach (var pair in axes)
			{
				float raw = KeyRaw(pair.Value), value;
				smoothed.TryGetValue(pair.Key, out value);
				if (raw != 0f)
				{
					if (Mathf.Sign(raw) != Mathf.Sign(value)) value = 0f;
					value = Mathf.MoveTowards(value, raw, KeySensitivity * dt);
				}
				else value = Mathf.MoveTowards(value, 0f, KeyGravity * dt);
				smoothed[pair.Key] = value;
			}
		}

		static float KeyRaw(Axis a)
		{
			float v = 0f;
			foreach (KeyCode k in a.positive) if (held.Contains(k)) { v += 1f; break; }
			foreach (KeyCode k in a.negative) if (held.Contains(k)) { v -= 1f; break; }
			return v;
		}

		internal static void Reset()
		{
			fedHeld.Clear(); fedPressed.Clear(); fedReleased.Clear();
			held = new HashSet<KeyCode>(); down = new HashSet<KeyCode>(); up = new HashSet<KeyCode>();
			fedMouse = mouse = lastMouse = Vector3.zero;
			fedAxes.Clear(); smoothed.Clear(); fedTouches.Clear();
			frameTouches = new Touch[0];
			typed = "";
			DefaultAxes();
		}

		// Keys

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }

		public static bool anyKey { get { return held.Count > 0; } }
		public static bool anyKeyDown { get { return down.Count > 0; } }
		/// <summary>The characters typed this frame ('\b' for backspace, '\n' for return).</summary>
		public static string inputString { get { return typed; } }

		public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return up.Contains(KeyCode.Mouse0 + button); }
		public static Vector3 mousePosition { get { return mouse; } }

		// Axes and buttons: the engine's default ones (keys smoothed by sensitivity and gravity 3,
		// "Mouse X"/"Mouse Y" from the mouse's move), a fed value taking over while it isn't 0.

		public static float GetAxis(string axisName) { return AxisValue(axisName, false); }
		public static float GetAxisRaw(string axisName) { return AxisValue(axisName, true); }

		/// <summary>
		/// An axis name that is not fed, not "Mouse X" or "Mouse Y" and not defined gives 0 in this
		/// stub; Unity throws an ArgumentException saying the axis is not set up.
		/// </summary>
		static float AxisValue(string name, bool raw)
		{
			float fed;
			if (fedAxes.TryGetValue(name, out fed) && fed != 0f) return fed;
			if (name == "Mouse X") return (mouse.x - lastMouse.x) * MouseSensitivity;
			if (name == "Mouse Y") return (mouse.y - lastMouse.y) * MouseSensitivity;
			Axis a;
			if (!axes.TryGetValue(name, out a)) return 0f;
			if (raw) return KeyRaw(a);
			float v;
			smoothed.TryGetValue(name, out v);
			return v;
		}

		/// <summary>
		/// An undefined button name gives false here unless a nonzero value is fed for it; Unity
		/// throws an ArgumentException for a button that is not set up.
		/// </summary>
		public static bool GetButton(string buttonName) { float fed; return Button(buttonName, held) || fedAxes.TryGetValue(buttonName, out fed) && fed != 0f; }
		static bool Button(string name, HashSet<KeyCode> set)
		{
			Axis a;
			if (!axes.TryGetValue(name, out a)) return false;
			foreach (KeyCode k in a.positive) if (set.Contains(k)) return true;
			foreach (KeyCode k in a.negative) if (set.Contains(k)) return true;
			return false;
		}

		// Touches

		public static Touch[] touches { get { return (Touch[])frameTouches.Clone(); } }
		public static int touchCount { get { return frameTouches.Length; } }
		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= frameTouches.Length) throw new ArgumentException("Index out of bounds.");
			return frameTouches[index];
		}

		// The engine's key names: the character for printable keys ("a", "1", "/"), "[1]" for the
		// keypad, "up", "left shift", "f1", "mouse 0", ...
		static Dictionary<string, KeyCode> keyNames;
		static KeyCode KeyFromName(string name)
		{
			if (keyNames == null)
			{
				var d = new Dictionary<string, KeyCode>();
				foreach (KeyCode k in Enum.GetValues(typeof(KeyCode)))
				{
					int c = (int)k;
					if (c > 32 && c < 127) d[((char)c).ToString()] = k;
					else if (k >= KeyCode.Keypad0 && k <= KeyCode.Keypad9) d["[" + (c - (int)KeyCode.Keypad0) + "]"] = k;
					else if (k >= KeyCode.F1 && k <= KeyCode.F15) d["f" + (c - (int)KeyCode.F1 + 1)] = k;
					else if (k >= KeyCode.Mouse0 && k <= KeyCode.Mouse6) d["mouse " + (c - (int)KeyCode.Mouse0)] = k;
				}
				string[] named = { "backspace", "tab", "clear", "return", "pause", "escape", "space", "delete",
					"[.]", "[/]", "[*]", "[-]", "[+]", "enter", "equals", "up", "down", "right", "left", "insert", "home", "end", "page up", "page down",
					"numlock", "caps lock", "scroll lock", "right shift", "left shift", "right ctrl", "left ctrl", "right alt", "left alt",
					"right cmd", "left cmd", "left super", "right super", "alt gr", "help", "print screen", "sys req", "break", "menu" };
				KeyCode[] codes = { KeyCode.Backspace, KeyCode.Tab, KeyCode.Clear, KeyCode.Return, KeyCode.Pause, KeyCode.Escape, KeyCode.Space, KeyCode.Delete,
					KeyCode.KeypadPeriod, KeyCode.KeypadDivide, KeyCode.KeypadMultiply, KeyCode.KeypadMinus, KeyCode.KeypadPlus, KeyCode.KeypadEnter, KeyCode.KeypadEquals,
					KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.LeftArrow, KeyCode.Insert, KeyCode.Home, KeyCode.End, KeyCode.PageUp, KeyCode.PageDown,
					KeyCode.Numlock, KeyCode.CapsLock, KeyCode.ScrollLock, KeyCode.RightShift, KeyCode.LeftShift, KeyCode.RightControl, KeyCode.LeftControl, KeyCode.RightAlt, KeyCode.LeftAlt,
					KeyCode.RightCommand, KeyCode.LeftCommand, KeyCode.LeftWindows, KeyCode.RightWindows, KeyCode.AltGr, KeyCode.Help, KeyCode.Print, KeyCode.SysReq, KeyCode.Break, KeyCode.Menu };
				for (int i = 0; i < named.Length; i++) d[named[i]] = codes[i];
				keyNames = d;
			}
			KeyCode key;
			if (name != null && keyNames.TryGetValue(name.ToLowerInvariant(), out key)) return key;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}
	}
}
