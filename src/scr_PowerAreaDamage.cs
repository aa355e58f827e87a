using UnityEngine;
using LoF;

/// <summary>
/// Power that deals area damage: the damage, its radius and how the hit enemies react.
/// </summary>
[System.Serializable]
public class scr_PowerAreaDamage : scr_Power
{
	public float damage;
	public float radius;
	public bool usePushBack;
	public bool useSpecialDeath;
	public bool useExplosiveDeath;
	public scr_Pushback pushback;

	/// <summary>
	/// Hits every enemy within radius of pos.
	/// </summary>
	protected void DamageAround(Vector3 pos, float dealtDamage, string damageName)
	{
		HitData hitData = new HitData(false, dealtDamage, usePushBack, useSpecialDeath, useExplosiveDeath, pos, pushback, damageName, false);
		foreach (scr_NmeMain nme in scr_GOList.Instance.GetNmesWithinRadius(pos, radius))
		{
			if (nme)
				nme.ReceiveDamage(hitData);
		}
	}
}
