using UnityEngine;

/// <summary>
/// Controls button of the options panel on touch layouts. The touch controls are adjusted on the
/// game's HUD, so the button is only offered when the options were opened from the pause.
/// </summary>
public class scr_Button_Controls : MonoBehaviour
{
	public void SetFromPause(bool fromPause)
	{
		gameObject.SetActive(fromPause);
	}
}
