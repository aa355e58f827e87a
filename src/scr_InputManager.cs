using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keyboard bindings, by action name ("Up", "Exit Button Left", ...). Each binding is saved in the
/// player prefs under its name + "Prim".
/// </summary>
public static class scr_InputManager
{
	public class KeyBinding
	{
		public KeyCode primary;
	}

	static readonly Dictionary<string, KeyCode> _Defaults = new Dictionary<string, KeyCode>
	{
		{ "Up", KeyCode.W },
		{ "Down", KeyCode.S },
		{ "Left", KeyCode.A },
		{ "Right", KeyCode.D },
		{ "BasicAttack", KeyCode.Mouse0 },
		{ "Relic", KeyCode.Mouse1 },
		{ "Mobility", KeyCode.Space },
		{ "Exit Button Left", KeyCode.Q },
		{ "Exit Button Right", KeyCode.E }
	};

	static Dictionary<string, KeyBinding> _Controls;

	/// <summary>
	/// Loaded from the saved keys on first use; an action never saved gets its default key.
	/// </summary>
	public static Dictionary<string, KeyBinding> controls
	{
		get
		{
			if (_Controls == null)
			{
				_Controls = new Dictionary<string, KeyBinding>();
				foreach (KeyValuePair<string, KeyCode> pair in _Defaults)
				{
					int key = scr_SaveManager.instance.GetInt(pair.Key + "Prim", (int)pair.Value, true);
					_Controls.Add(pair.Key, new KeyBinding { primary = (KeyCode)key });
				}
			}
			return _Controls;
		}
	}

	public static bool GetKey(string action)
	{
		return Input.GetKey(controls[action].primary);
	}

	public static bool GetKeyDown(string action)
	{
		return Input.GetKeyDown(controls[action].primary);
	}

	public static KeyCode GetKeyCode(KeyboardControlAction action)
	{
		string name = action == KeyboardControlAction.ExitButtonLeft ? "Exit Button Left"
			: action == KeyboardControlAction.ExitButtonRight ? "Exit Button Right" : action.ToString();
		return controls[name].primary;
	}

	/// <summary>
	/// Binds the action to the key and saves it. Another action bound to that key loses it
	/// (KeyCode.None) until it is bound again.
	/// </summary>
	public static void SetKey(string action, KeyCode key)
	{
		foreach (KeyValuePair<string, KeyBinding> pair in controls)
		{
			if (pair.Key != action && pair.Value.primary == key)
			{
				pair.Value.primary = KeyCode.None;
				scr_SaveManager.instance.SetInt(pair.Key + "Prim", (int)KeyCode.None, true);
			}
		}
		controls[action].primary = key;
		scr_SaveManager.instance.SetInt(action + "Prim", (int)key, true);
	}

	/// <summary>
	/// Binds every action to its default key again and saves it.
	/// </summary>
	public static void SetDefault()
	{
		foreach (KeyValuePair<string, KeyCode> pair in _Defaults)
		{
			controls[pair.Key].primary = pair.Value;
			scr_SaveManager.instance.SetInt(pair.Key + "Prim", (int)pair.Value, true);
		}
	}
}
