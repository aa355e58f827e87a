// Stand-in for Rewired: the enums that the game names.
namespace Rewired
{
	public enum ControllerType { Keyboard, Mouse, Joystick }

	public enum ControllerElementType { Axis, Button }

	public enum InputActionType { Axis, Button }

	/// <summary>Which part of an axis an element map reads: all of it or one half.</summary>
	public enum AxisRange { Full, Positive, Negative }

	public enum Pole { Positive, Negative }

	/// <summary>Modifier keys of a keyboard binding; the game binds none.</summary>
	public enum ModifierKeyFlags { None }
}
