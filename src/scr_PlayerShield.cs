using LoF;
using UnityEngine;

/// <summary>
/// Shield on the avatar's side (bait, amplifier or pulse) that sends enemy shots entering it back
/// the way they came, as the avatar's shots. reflectProjectile runs on each reflection.
/// </summary>
public class scr_PlayerShield : MonoBehaviour
{
	public reflectorStyle style;
	public System.Action reflectProjectile = () => { };

	void OnTriggerEnter(Collider other)
	{
		if (!other.CompareTag("projectile"))
		{
			return;
		}
		scr_Projectile proj = other.GetComponentInParent<scr_Projectile>();
		if (!proj || proj.projType == enm_ProjectileType.Player)
		{
			return;
		}
		proj.Reflect(-proj.tr.forward, style.ToString());
		reflectProjectile();
	}
}
