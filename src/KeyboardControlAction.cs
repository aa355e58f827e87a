/// <summary>
/// Keyboard actions that can be bound to a key, in the order of their saved keys.
/// </summary>
public enum KeyboardControlAction
{
	Up,
	Down,
	Left,
	Right,
	BasicAttack,
	Relic,
	Mobility,
	ExitButtonLeft,
	ExitButtonRight
}
