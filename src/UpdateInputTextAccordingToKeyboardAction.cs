/*
 * Shows the keyboard key bound to a KeyboardControlAction as label text, and when updateSprite is
 * set also as a keyboard or mouse-button sprite. Update runs UpdateText every frame. UpdateText
 * caches the last key name in _lastText, so FormatText only runs when the binding changes.
 */
using UnityEngine;
using Rewired;

public class UpdateInputTextAccordingToKeyboardAction : MonoBehaviour {
	
	public KeyboardControlAction keyboardControlAction;
	public bool updateSprite;
	
	private UILabel _InputLabel;
	private UISprite _sprite;
	
	private string _lastText = string.Empty;
		
	void OnEnable()
	{
		_sprite = GetComponent<UISprite>();
		_InputLabel = GetComponent<UILabel>();
		if (_InputLabel == null)
		{
			_InputLabel = GetComponentInChildren<UILabel>();
		}
		UpdateText();
	}

	void Update()
	{
		UpdateText();
		if (updateSprite != false) {
			UpdateIcon();
		}
	}


	void UpdateIcon()
	{
		KeyCode keyCode = scr_InputManager.GetKeyCode(keyboardControlAction);
		string sName="Tuto_KeyboardKey";
		
		if (keyCode == KeyCode.Mouse0) 
		{
			sName="Tuto_MouseButton_Left";
		}
		
		
		if (keyCode == KeyCode.Mouse1) 
		{
			sName="Tuto_MouseButton_Right";
		}

		_sprite.spriteName=sName;
	}
	
	void UpdateText()
	{
		KeyCode keyCode = scr_InputManager.GetKeyCode(keyboardControlAction);

		if (updateSprite)
		{
			if (keyCode == KeyCode.Mouse0 || keyCode == KeyCode.Mouse1)
			{
				// The mouse sprite already shows the button, so the label stays empty.
				this._InputLabel.text = string.Empty;
				_lastText = string.Empty;
				return;
			}
		}

		if(keyCode == KeyCode.Space)
		{
			this._InputLabel.text = "Space bar";
			// Clearing the cache makes the next non-space key always rewrite the label.
			_lastText = string.Empty;
			return;
		}
		string keyCodeText = keyCode.ToString();
		if(_lastText != keyCodeText)
		{
			string formatedText = FormatText(keyCodeText);
			_InputLabel.text = formatedText;
			_lastText = keyCodeText;
		}
		
	}
	
	string FormatText(string text)
	{
		bool gotLowercaseBefore = false;
		for (int i=0;i<text.Length;i++)
		{
			if (gotLowercaseBefore)
			{
				if (char.IsUpper(text[i]))
				{
					// Inserts a space between a lowercase letter and the uppercase letter after
					// it: "LeftShift" becomes "Left Shift". After the insert, text[i] is the
					// space, so the flag resets and the same capital is not split again.
					text = text.Insert(i," ");
				}
			}
			gotLowercaseBefore = char.IsLower(text[i]);
		}
		return text;
	}
}
