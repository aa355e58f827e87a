using UnityEngine;

/// <summary>
/// The time slow leaves an amplifier at its start that lasts until the slow ends.
/// </summary>
[System.Serializable]
public class scr_MobilityTimeSlowAmplifier : scr_Power
{
	public GameObject amplifierPrefab;

	GameObject _Amplifier;

	public bool IsAmplifierAlive { get { return _Amplifier; } }

	public void SpawnAmplifier(Vector3 pos)
	{
		OnTimeSlowEnd();
		_Amplifier = Object.Instantiate(amplifierPrefab, LoF.Utils.FindNearestGround(pos), Quaternion.identity) as GameObject;
	}

	public void OnTimeSlowEnd()
	{
		if (_Amplifier)
			Object.Destroy(_Amplifier);
	}
}
