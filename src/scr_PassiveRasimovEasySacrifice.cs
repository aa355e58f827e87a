/// <summary>
/// Rasimov: the sacrificial altar items cost less health.
/// </summary>
[System.Serializable]
public class scr_PassiveRasimovEasySacrifice : scr_Power
{
	public int sacrificialAltarDiscount;
}
