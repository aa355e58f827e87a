/// <summary>
/// Flight and damage settings of a scr_Projectile, set in the prefab or loaded by the power that
/// fires it. A selfDestructDelay of 0 or less means the projectile never times out.
/// </summary>
[System.Serializable]
public struct ProjectileBasicData
{
	public float Speed;
	public int Damage;
	public bool specialDeath;
	public bool explosiveDeath;
	public bool pushBack;
	public float selfDestructDelay;
	/// <summary>
	/// Destroyed when it meets an obstacle.
	/// </summary>
	public bool destroyable;
	public bool piercing;

	public ProjectileBasicData(float speed, int damage, bool specialDeath, bool explosiveDeath, bool pushBack, float selfDestructDelay, bool destroyable = true, bool piercing = false)
	{
		Speed = speed;
		Damage = damage;
		this.specialDeath = specialDeath;
		this.explosiveDeath = explosiveDeath;
		this.pushBack = pushBack;
		this.selfDestructDelay = selfDestructDelay;
		this.destroyable = destroyable;
		this.piercing = piercing;
	}
}
