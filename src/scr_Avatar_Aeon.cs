/// <summary>
/// Hero with the standard ranged basic attack: each shot is one pooled projectile fired from the
/// shooting hand.
/// </summary>
public class scr_Avatar_Aeon : scr_Avatar
{
	public BasicAttack basicAttackParameters;
	public UnityEngine.GameObject projectilePrefab;

	public override void Awake()
	{
		// Assigned before base.Awake, as the other heroes do.
		basicAttackParam = basicAttackParameters;
		base.Awake();
	}

	public override void FireBasicAttack()
	{
		base.FireBasicAttack();
		scr_Pooler.instance.InstantiateProjectileFromPool(projectilePrefab, _ShootingHand.position, tr.rotation);
	}
}
