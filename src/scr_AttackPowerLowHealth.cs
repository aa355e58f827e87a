/// <summary>
/// At or under healthThreshold, basic attacks are powered and deal damageMultiplier times the
/// damage.
/// </summary>
[System.Serializable]
public class scr_AttackPowerLowHealth : scr_Power
{
	public int healthThreshold;
	public float damageMultiplier = 1f;

	public bool IsPowered()
	{
		return IsActive && scr_GOList.Instance.GetCurrentAvatarScript().health <= healthThreshold;
	}

	public float GetDamageMultiplier()
	{
		return IsPowered() ? damageMultiplier : 1f;
	}
}
