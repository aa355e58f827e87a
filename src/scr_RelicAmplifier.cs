using UnityEngine;

/// <summary>
/// Places an amplifier on the tapped point for duration seconds; basic attacks shot through it
/// grow stronger. From tierForProjectileReflection it also carries a shield that reflects enemy
/// shots. Casting again replaces the previous amplifier.
/// </summary>
[System.Serializable]
public class scr_RelicAmplifier : scr_Relic
{
	public GameObject amplifierPrefab;
	public float duration;
	public int tierForProjectileReflection;

	GameObject _Amplifier;

	public override void Shoot()
	{
		base.Shoot();
		Reset();
		_Amplifier = MonoBehaviour.Instantiate(amplifierPrefab, _InputManager.TargetList[0], _Avatar.tr.rotation) as GameObject;
		MonoBehaviour.Destroy(_Amplifier, duration);
	}

	public override void Reset()
	{
		base.Reset();
		if (_Amplifier)
		{
			MonoBehaviour.Destroy(_Amplifier);
		}
	}
}
