/// <summary>
/// Basic attacks go through obstacles; with bypassShield, through enemy shields too.
/// </summary>
[System.Serializable]
public class scr_AttackPowerSpectral : scr_Power
{
	public bool bypassShield;
}
