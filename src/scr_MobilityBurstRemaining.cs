/*
 * Spawns burning remains on the nearest ground and keeps each one in a list, so unactivating the
 * power can end them all together; RemainsSelfDestructing takes one out of that list.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The burst leaves burning remains that set the enemies walking in them on fire.
/// </summary>
[System.Serializable]
public class scr_MobilityBurstRemaining : scr_Power
{
	public GameObject remainsPrefab;
	public float dotDamage;
	public float tickRate;
	public float normalDuration;
	public bool useSpecialDeath;
	public bool useExplosiveDeath;

	List<scr_BurstRemains> _Remains = new List<scr_BurstRemains>();

	public void SpawnRemain(Vector3 pos)
	{
		GameObject remains = Object.Instantiate(remainsPrefab, LoF.Utils.FindNearestGround(pos), Quaternion.identity) as GameObject;
		scr_BurstRemains script = remains.GetComponent<scr_BurstRemains>();
		script.DataLoad(this);
		_Remains.Add(script);
	}

	public void RemainsSelfDestructing(scr_BurstRemains remains)
	{
		_Remains.Remove(remains);
	}

	public override void Unactivate(scr_Avatar av)
	{
		// The loop ends only if each SelfDestruct leads to RemainsSelfDestructing removing that
		// entry; entries already destroyed test false and are dropped here directly.
		while (_Remains.Count > 0)
		{
			if (_Remains[0])
				_Remains[0].SelfDestruct();
			else
				_Remains.RemoveAt(0);
		}
	}
}
