using UnityEngine;

/// <summary>
/// In-game cursor sprite, drawn at scr_UserInput.cursorPosition with a look per aiming mode.
/// </summary>
public class scr_Cursor : MonoBehaviour
{
	public enum CursorType { Normal, Glyph, Mobility, None, Hidden, Reset }

	public UISprite cursor;
	public string normalSprite;
	public string glyphSprite;
	public string mobilitySprite;

	/// <summary>
	/// Keeps the cursor shown whatever type is set, from the next SetCursor on.
	/// </summary>
	public bool AlwaysShowCursor { get; set; }

	CursorType _Type = CursorType.Normal;
	bool _Hidden;

	/// <summary>
	/// Hidden hides the cursor until Reset, which shows it again with the normal look. None hides it
	/// until another look is set.
	/// </summary>
	public void SetCursor(CursorType type)
	{
		if (type == CursorType.Hidden)
		{
			_Hidden = true;
		}
		else if (type == CursorType.Reset)
		{
			_Hidden = false;
			_Type = CursorType.Normal;
		}
		else
		{
			_Type = type;
		}

		cursor.enabled = AlwaysShowCursor || (!_Hidden && _Type != CursorType.None);
		cursor.spriteName = _Type == CursorType.Glyph ? glyphSprite : _Type == CursorType.Mobility ? mobilitySprite : normalSprite;
	}

	void Update()
	{
		if (scr_UserInput.Instance != null)
			cursor.transform.localPosition = LoF.Utils.ScreenPosToNGUI(scr_UserInput.Instance.cursorPosition);
	}
}
