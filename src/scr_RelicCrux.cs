using UnityEngine;

/// <summary>
/// Drops a four-way shooter on the tapped point. From tierForPiercing its shots pierce, and from
/// tierForDoubleShooting it fires a second volley turned 45 degrees.
/// </summary>
[System.Serializable]
public class scr_RelicCrux : scr_Relic
{
	public GameObject shooterPrefab;
	public GameObject projectile;
	public float projectileSpeed;

	public int damageTier1;
	public int damageTier2;
	public int damageTier3;

	public int tierForPiercing;
	public int tierForDoubleShooting;
	public float delayBeforeShooting;
	public float delayBetweenDoubleShot;

	public override void Shoot()
	{
		base.Shoot();
		GameObject go = MonoBehaviour.Instantiate(shooterPrefab, _InputManager.TargetList[0], Quaternion.identity) as GameObject;
		go.GetComponent<scr_CruxQuadatra_Shooter>().DataLoader(this);
	}

	public GameObject GetProjectile()
	{
		return projectile;
	}

	public int GetDamage()
	{
		int d = tier < 3 ? (tier < 2 ? damageTier1 : damageTier2) : damageTier3;
		return Mathf.RoundToInt(d * _Avatar.RelicDamageRatio);
	}
}
