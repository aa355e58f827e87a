using UnityEngine;

/// <summary>
/// Enemies killed by the avatar leave a poison cloud that hurts the enemies inside it.
/// </summary>
[System.Serializable]
public class scr_AttackPowerDeathCloud : scr_PowerAreaDamage
{
	public GameObject cloudPrefab;
	public float duration;
	public float tickRate;

	public void CreateCloud(scr_NmeMain nme)
	{
		GameObject cloud = Object.Instantiate(cloudPrefab, nme.transform.position, Quaternion.identity) as GameObject;
		cloud.GetComponent<scr_DeathCloud>().DataLoad(this);
	}
}
