using UnityEngine;

/// <summary>
/// Throws a blade toward the tapped point that comes back to the avatar, burning the enemies it
/// crosses. From tierForMiniBlade it sheds mini blades along the way.
/// </summary>
[System.Serializable]
public class scr_RelicBoomerang : scr_Relic
{
	public GameObject projectile;
	public float projectileSpeed;

	public int damageTier1;
	public int damageTier2;
	public int damageTier3;
	/// <summary>
	/// Time between two damage ticks on an enemy the blade stays in.
	/// </summary>
	public float delayBetweenDamage;
	/// <summary>
	/// The blade turns back once this close to the tapped point.
	/// </summary>
	public float minDistanceToBack;

	public int tierForMiniBlade;
	public GameObject miniBladeProjectile;
	public Vector2 miniBladeShootingRate;
	public Vector2 miniBladeShootingRotation;
	public float miniBladeSpeed;
	public int miniBladeDamage;
	public float miniBladeDuration;

	/// <summary>
	/// Blades thrown so far, giving each one its own damage buff name.
	/// </summary>
	[System.NonSerialized]
	public int _BoomerangCount;

	public override void Shoot()
	{
		base.Shoot();
		GameObject go = MonoBehaviour.Instantiate(projectile, _Avatar._ShootingHand.position, _Avatar.tr.rotation) as GameObject;
		go.GetComponent<scr_BoomerangProjectile>().DataLoader(this, _InputManager.TargetList[0]);
		LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.glyphs.boomerangLoop);
	}

	public float GetDamage()
	{
		int d = tier < 3 ? (tier < 2 ? damageTier1 : damageTier2) : damageTier3;
		return d * _Avatar.RelicDamageRatio;
	}
}
