/// <summary>
/// Basic attacks reach further: addedRangeRatio of their own base range.
/// </summary>
[System.Serializable]
public class scr_AttackPowerExtraRange : scr_Power
{
	public float addedRangeRatio;

	public float GetAddedRange(scr_BasicAttackProjectile projectile)
	{
		return projectile.GetParam().maxRange * addedRangeRatio;
	}
}
