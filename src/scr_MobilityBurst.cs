using UnityEngine;

/// <summary>
/// A shadow walk leaves a burst at its start that blasts the enemies around it.
/// </summary>
[System.Serializable]
public class scr_MobilityBurst : scr_PowerAreaDamage
{
	public GameObject burstPrefab;
}
