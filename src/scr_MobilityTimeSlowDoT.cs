using UnityEngine;

/// <summary>
/// While the time slow lasts, the enemies within radius of its bubble are hurt every tickRate
/// seconds.
/// </summary>
[System.Serializable]
public class scr_MobilityTimeSlowDoT : scr_PowerAreaDamage
{
	public float tickRate;

	float _Remaining;
	float _Timer;
	Vector3 _Center;

	public void Start(scr_Avatar av, float duration)
	{
		_Remaining = duration;
		_Timer = 0f;
		_Center = av.tr.position;
	}

	/// <summary>
	/// Runs in avatar time, so the slow does not slow the damage down.
	/// </summary>
	public override void Process(scr_Avatar av)
	{
		if (_Remaining <= 0f)
			return;

		float delta = Time.deltaTime * av.GetReverseTimeRatio();
		_Remaining -= delta;
		_Timer += delta;
		if (_Timer < tickRate)
			return;

		_Timer = 0f;
		DamageAround(_Center, av.GetModifiedMobilityDamage(damage), "TimeSlowDoT");
	}

	public override void Reset(scr_Avatar av)
	{
		_Remaining = 0f;
	}
}
