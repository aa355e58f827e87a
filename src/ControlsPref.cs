/// <summary>
/// The player's touch-controls layout: which side the power buttons are on, and the heights of
/// the glyph and mobility HUD groups.
/// </summary>
[System.Serializable]
public class ControlsPref
{
	public scr_UserInput.ctrlSideEnum side;
	public float glyph_YPos_HudMainGrp;
	public float glyph_YPos_HudIconGrp;
	public float mobility_YPos_HudMainGrp;
	public float mobility_YPos_HudIconGrp;
}
