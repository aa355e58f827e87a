/// <summary>
/// Beam settings: the beam deals dotDamage every dotDamageDelay up to maxDistance, with tier 2
/// values once upgraded. The auto-aim values steer the beam toward an enemy with a controller.
/// </summary>
[System.Serializable]
public class BasicAttack_BigMo : BasicAttack
{
	public float dotDamageTiers1;
	public float dotDamageTiers2;
	public float dotDamageDelayTiers1;
	public float dotDamageDelayTiers2;
	public float maxDistanceTiers1;
	public float maxDistanceTiers2;

	public bool useBasicAttackAutoAim;
	public float basicAttackAutoAimAngle;
	public float basicAttackAutoAimDistance;
	public float basicAttackAutoAimWeight;
}
