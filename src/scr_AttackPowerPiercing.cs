/// <summary>
/// Basic attacks go through enemies; with pierceShield, through enemy shields too.
/// </summary>
[System.Serializable]
public class scr_AttackPowerPiercing : scr_Power
{
	public bool pierceShield;
}
