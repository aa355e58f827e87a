using UnityEngine;
using LoF;

/// <summary>
/// Enemies in contact with the avatar (within radius) are hurt: every tickRate seconds, or, with
/// onlyIfDamaged, only the enemy that hits the avatar.
/// </summary>
[System.Serializable]
public class scr_AttackPowerMeleeDamage : scr_PowerAreaDamage
{
	public bool onlyIfDamaged;
	public float tickRate;

	float _Timer;

	public void tryMeleeDamage(scr_NmeMain nme)
	{
		if (!IsActive || !nme || nme.healthParameters.realHealth <= 0)
			return;

		scr_Avatar av = scr_GOList.Instance.GetCurrentAvatarScript();
		if ((nme.transform.position - av.tr.position).sqrMagnitude > radius * radius)
			return;

		nme.ReceiveDamage(new HitData(false, damage, usePushBack, useSpecialDeath, useExplosiveDeath, av.tr.position, pushback, "MeleeDamage", false));
	}

	public override void Process(scr_Avatar av)
	{
		if (onlyIfDamaged)
			return;

		_Timer += Time.deltaTime * av.GetReverseTimeRatio();
		if (_Timer < tickRate)
			return;

		_Timer = 0f;
		DamageAround(av.tr.position, damage, "MeleeDamage");
	}
}
