using UnityEngine;
using System;

/// <summary>
/// One row of the keyboard controls panel: the action and the key bound to it. While the row's
/// input field has the focus, the next key pressed is bound to the action; another action that
/// had that key is left unbound, and the panel flags it.
/// </summary>
public class scr_ControlsSectionData : MonoBehaviour
{
	public scr_PanelControlsSettings.InputData inputData;

	static readonly KeyCode[] _Keys = (KeyCode[])Enum.GetValues(typeof(KeyCode));

	scr_PanelControlsSettings _Panel;
	bool _WaitingInput;

	void OnEnable()
	{
		_Panel = GetComponentInParent<scr_PanelControlsSettings>();
		SetCurrentValues();
	}

	/// <summary>
	/// The wait starts in the frame after the field is selected, so the click that selected it is
	/// not taken for the key; selecting something else ends it with the key unchanged.
	/// </summary>
	void Update()
	{
		bool selected = inputData.inputField != null && UICamera.selectedObject == inputData.inputField.gameObject;
		if (!_WaitingInput)
		{
			if (selected)
			{
				_WaitingInput = true;
				_Panel.waitingInput = true;
				inputData.inputLabel.text = Localization.Get("Controls_AssignementProcess");
			}
			return;
		}

		KeyCode key = selected ? GetKeyDown() : KeyCode.None;
		if (selected && key == KeyCode.None)
			return;

		_WaitingInput = false;
		_Panel.waitingInput = false;
		if (key != KeyCode.None)
		{
			LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false);
			scr_InputManager.SetKey(inputData.GetButtonName(), key);
			UICamera.selectedObject = null;
		}
		_Panel.RefreshValues();
	}

	/// <summary>
	/// The first key of the keyboard or the mouse that went down this frame; the pad's buttons are
	/// bound on the controller page.
	/// </summary>
	static KeyCode GetKeyDown()
	{
		for (int i = 0; i < _Keys.Length; i++)
		{
			if (_Keys[i] != KeyCode.None && _Keys[i] < KeyCode.JoystickButton0 && Input.GetKeyDown(_Keys[i]))
				return _Keys[i];
		}
		return KeyCode.None;
	}

	/// <summary>
	/// Reads the key bound to the row's action and shows it.
	/// </summary>
	public void SetCurrentValues()
	{
		inputData.key = scr_InputManager.controls[inputData.GetButtonName()].primary;
		inputData.inputLabel.text = inputData.key.ToString();
	}
}
