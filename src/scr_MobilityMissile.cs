using UnityEngine;

/// <summary>
/// A shadow walk ends with homing missiles fired at the enemies behind the avatar.
/// </summary>
[System.Serializable]
public class scr_MobilityMissile : scr_PowerAreaDamage
{
	public GameObject missilePrefab;
	public float speed;
	public float targetingRadius;
	/// <summary>
	/// Largest random angle, in degrees, of the first missile.
	/// </summary>
	public float shootingAngleLimit;
}
