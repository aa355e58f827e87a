using UnityEngine;
using LoF;

/// <summary>
/// Basic attacks deal damagePerPower more for each Power point held, up to maxPower points.
/// </summary>
[System.Serializable]
public class scr_AttackPowerHoarder : scr_Power
{
	public int maxPower;
	public float damagePerPower;

	public float GetAddedDamage()
	{
		return damagePerPower * Mathf.Min(scr_ResourceManager.Instance.GetResource(resourceType.Power), maxPower);
	}
}
