/// <summary>
/// Adds chargeBonus to the glyph and shadow walk charges of each room.
/// </summary>
[System.Serializable]
public class scr_AttackPowerExtraCharge : scr_Power
{
	public int chargeBonus;
}
