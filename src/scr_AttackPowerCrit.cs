/// <summary>
/// Glyphs and shadow walks paid with a Power point instead of a charge deal bonus damage.
/// </summary>
[System.Serializable]
public class scr_AttackPowerCrit : scr_Power
{
	public float relicBonusDamage;
	public float mobilityBonusDamage;

	public float GetRelicBonusDamage(scr_Avatar av)
	{
		// No charge left, and not because the last one was just used: Power pays for the cast.
		return IsActive && av.UseCharge && av.numberOfRelicCharge <= 0 && !av.isLastRelicCharge ? relicBonusDamage : 0f;
	}

	public float GetMobilityBonusDamage(scr_Avatar av)
	{
		return IsActive && av.UseCharge && av.numberOfMobilityCharge <= 0 && !av.isLastMobilityCharge ? mobilityBonusDamage : 0f;
	}
}
