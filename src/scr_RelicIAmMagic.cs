using LoF;

/// <summary>
/// Makes the avatar invincible for duration seconds of avatar time; it cannot basic attack
/// meanwhile.
/// </summary>
[System.Serializable]
public class scr_RelicIAmMagic : scr_Relic
{
	public float duration;

	public override void Shoot()
	{
		base.Shoot();
		_Avatar.AddInvincibility(invincibility.IAmMagic, duration);
	}

	public bool IsActive()
	{
		return _Avatar.invincibilityList != null && _Avatar.invincibilityList.Contains(invincibility.IAmMagic);
	}
}
