using UnityEngine;
using LoF;
using System.Collections.Generic;

/// <summary>
/// An enemy killed by a basic attack throws lightning at up to maxTargets enemies, each jump
/// going to the closest enemy within radius of the last one.
/// </summary>
[System.Serializable]
public class scr_AttackPowerChainLightning : scr_PowerAreaDamage
{
	public int maxTargets;
	public GameObject lightningFXPrefab;

	public void ShootFrom(scr_NmeMain source, float damageRatio)
	{
		HitData hitData = new HitData(false, damage * damageRatio, usePushBack, useSpecialDeath, useExplosiveDeath, source.transform.position, pushback, "ChainLightning", false);
		List<scr_NmeMain> hit = new List<scr_NmeMain> { source };
		Vector3 from = source.transform.position;

		for (int i = 0; i < maxTargets; i++)
		{
			scr_NmeMain next = null;
			float bestDist = radius * radius;
			foreach (scr_NmeMain nme in scr_GOList.Instance.GetNmesWithinRadius(from, radius))
			{
				if (!nme || nme.Dead || hit.Contains(nme))
					continue;
				float dist = (nme.transform.position - from).sqrMagnitude;
				if (dist <= bestDist)
				{
					next = nme;
					bestDist = dist;
				}
			}
			if (!next)
				return;

			hit.Add(next);
			Vector3 to = next.transform.position;
			if (lightningFXPrefab)
				scr_Pooler.instance.InstantiateFXFromPool(lightningFXPrefab, from, Quaternion.LookRotation(to - from), null, 1f, false);
			next.ReceiveDamage(hitData);
			from = to;
		}
	}
}
