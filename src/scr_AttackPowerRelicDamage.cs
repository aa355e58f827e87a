/// <summary>
/// Glyphs (relics) deal damageMultiple more damage.
/// </summary>
[System.Serializable]
public class scr_AttackPowerRelicDamage : scr_Power
{
	public float damageMultiple;

	/// <summary>
	/// Bonus added to the relic damage ratio: 0 while inactive.
	/// </summary>
	public float GetDamageMultiple()
	{
		return IsActive ? damageMultiple : 0f;
	}
}
