/// <summary>
/// Basic attacks deal addedDamage more.
/// </summary>
[System.Serializable]
public class scr_AttackPowerExtraDamage : scr_Power
{
	public float addedDamage;
}
