using UnityEngine;
using System.Globalization;

/// <summary>
/// Keeps the touch-controls layout, saved in the player prefs under "UserInput", and applies it
/// to scr_UserInput and the HUD.
/// </summary>
public class ControlsPrefManager : MonoBehaviour
{
	public static ControlsPrefManager Instance { get; private set; }

	public ControlsPref ControlsPref { get; private set; }

	void Awake()
	{
		Instance = this;
		ControlsPref = new ControlsPref();
	}

	/// <summary>
	/// Applies the saved layout, or the default one when none is saved.
	/// </summary>
	public void TryLoadDataValue()
	{
		string data = scr_SaveManager.instance.GetString("UserInput", string.Empty, true);
		string[] values = data.Split(';');
		if (values.Length == 5)
		{
			ControlsPref.side = (scr_UserInput.ctrlSideEnum)int.Parse(values[0]);
			ControlsPref.glyph_YPos_HudMainGrp = float.Parse(values[1], CultureInfo.InvariantCulture);
			ControlsPref.glyph_YPos_HudIconGrp = float.Parse(values[2], CultureInfo.InvariantCulture);
			ControlsPref.mobility_YPos_HudMainGrp = float.Parse(values[3], CultureInfo.InvariantCulture);
			ControlsPref.mobility_YPos_HudIconGrp = float.Parse(values[4], CultureInfo.InvariantCulture);
		}
		else
		{
			SetDefaultValues();
		}
		Apply(true);
	}

	/// <summary>
	/// Goes back to the default layout; with save, the default also replaces the saved one.
	/// </summary>
	public void ResetControlsValue(bool save)
	{
		SetDefaultValues();
		Apply(false);
		if (save)
		{
			scr_SaveManager.instance.SetString("UserInput", string.Join(";", new[] {
				((int)ControlsPref.side).ToString(),
				ControlsPref.glyph_YPos_HudMainGrp.ToString(CultureInfo.InvariantCulture),
				ControlsPref.glyph_YPos_HudIconGrp.ToString(CultureInfo.InvariantCulture),
				ControlsPref.mobility_YPos_HudMainGrp.ToString(CultureInfo.InvariantCulture),
				ControlsPref.mobility_YPos_HudIconGrp.ToString(CultureInfo.InvariantCulture) }), true);
		}
	}

	void SetDefaultValues()
	{
		scr_UserInput input = scr_UserInput.Instance;
		input.ResetAdjustableValueToDefault();
		ControlsPref.side = input.defaultCtrlSide;
		ControlsPref.glyph_YPos_HudMainGrp = input.posForHudComponents.default_YPos_GlyphMainGrp;
		ControlsPref.glyph_YPos_HudIconGrp = input.posForHudComponents.default_YPos_GlyphIconGrp;
		ControlsPref.mobility_YPos_HudMainGrp = input.posForHudComponents.default_YPos_MobilityMainGrp;
		ControlsPref.mobility_YPos_HudIconGrp = input.posForHudComponents.default_YPos_MobilityIconGrp;
	}

	void Apply(bool onStart)
	{
		scr_UserInput.Instance.SetControlsSide(ControlsPref.side);
		scr_UserInput.Instance.SetPositionForHudComponents(ControlsPref, onStart);
	}
}
