using UnityEngine;

/// <summary>
/// Skip button of the "PressToSkip" panel: shouldSkip is set while the button is held.
/// </summary>
public class scr_HoldToSkip : MonoBehaviour
{
	public static bool shouldSkip;

	void OnPress(bool pressed)
	{
		shouldSkip = pressed;
	}

	void OnDisable()
	{
		shouldSkip = false;
	}
}
