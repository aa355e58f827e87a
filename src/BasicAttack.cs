using UnityEngine;

/// <summary>
/// Basic attack settings of a hero, read by its projectiles through scr_BasicAttackProjectile.
/// extraDamageRatio scales the damage added by powers; percentageRatio scales the on-hit chances
/// (drops, stun) for attacks that hit more or less often.
/// </summary>
[System.Serializable]
public class BasicAttack
{
	public float delayBetweenShot;
	public float maxRange;
	public float projectileSpeed;
	public int damage;
	public float extraDamageRatio = 1f;
	public float percentageRatio = 1f;
	public bool usePushback;
	public bool useSpecialDeath;
	public bool useExplosiveDeath;
	public scr_Pushback pushback;
}
