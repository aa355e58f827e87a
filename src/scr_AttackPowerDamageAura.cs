using UnityEngine;
using LoF;

/// <summary>
/// An aura around the avatar hurts the enemies within radius every tickRate seconds, while its
/// FX is shown.
/// </summary>
[System.Serializable]
public class scr_AttackPowerDamageAura : scr_PowerWithFX
{
	public float radius;
	public float damage;
	public float tickRate;

	float _Timer;

	public override void Process(scr_Avatar av)
	{
		if (!IsFXShown)
			return;

		_Timer += Time.deltaTime * av.GetReverseTimeRatio();
		if (_Timer < tickRate)
			return;

		_Timer = 0f;
		HitData hitData = new HitData(false, damage, false, false, false, av.tr.position, null, "DamageAura", false);
		foreach (scr_NmeMain nme in scr_GOList.Instance.GetNmesWithinRadius(av.tr.position, radius))
		{
			if (nme)
				nme.ReceiveDamage(hitData);
		}
	}

	/// <summary>
	/// Hides the aura, and stops its damage, until the avatar enters the next room.
	/// </summary>
	public void TemporarilyStopFx()
	{
		HideFX();
	}
}
