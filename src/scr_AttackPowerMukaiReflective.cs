using UnityEngine;

/// <summary>
/// Mukai: the basic attack slash sends enemy projectiles back in the slash direction.
/// </summary>
[System.Serializable]
public class scr_AttackPowerMukaiReflective : scr_Power
{
	/// <summary>
	/// Turns the projectile to angle (degrees around the up axis) and hands it to the avatar.
	/// </summary>
	public void ProcessProjectile(scr_Projectile projectile, float angle)
	{
		if (projectile.projType == enm_ProjectileType.Player)
			return;

		projectile.rotateTowardTarget = false;
		projectile.Reflect(Quaternion.Euler(0f, angle, 0f) * Vector3.forward, "Mukai");
	}
}
