using UnityEngine;

/// <summary>
/// One row of the keyboard controls panel: the action and the key bound to it.
/// </summary>
public class scr_ControlsSectionData : MonoBehaviour
{
	public scr_PanelControlsSettings.InputData inputData;

	/// <summary>
	/// Reads the key bound to the row's action and shows it.
	/// </summary>
	public void SetCurrentValues()
	{
		inputData.key = scr_InputManager.controls[inputData.GetButtonName()].primary;
		inputData.inputLabel.text = inputData.key.ToString();
	}
}
