using UnityEngine;

/// <summary>
/// Shadow walk settings of a hero: charges per room, dash speed and material, the invincibility
/// kept after landing, and the number of directions tried when looking for a valid landing spot.
/// </summary>
[System.Serializable]
public class MobilityParameters
{
	public int chargePerRoom;
	public int findSuitableTargetPrecision;
	public Material shader;
	public float speed;
	/// <summary>
	/// Special powers unlock this long before the dash ends.
	/// </summary>
	public float specialPowerUnlockTime;
	public float extraInvincibility;
	public float lastWordDamageBoost;
	public GameObject slowedNMEFX;
}
