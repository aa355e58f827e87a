using System.Collections.Generic;
using LoF;
using UnityEngine;

/// <summary>
/// Bomb set on an enemy by the time bomb relic. When the delay runs out it explodes on the enemy:
/// damage to every enemy in the detonation radius, plus burning and confusion at the relic's higher
/// tiers. If the enemy dies first, it explodes only when the relic explodes on death.
/// </summary>
public class Nme_BuffItem_TimeBomb : Nme_BuffItem
{
	scr_RelicTimeBomb _Relic;

	// Counted in avatar time like the bomb marker laid with it, so both end together.
	public Nme_BuffItem_TimeBomb(string name, float delay, scr_RelicTimeBomb relic)
		: base(name, nmeBuffTypeEnum.None, endBuffOptionsEnum.DurationTimer, delay, true)
	{
		_Relic = relic;
	}

	protected override void EndingBuff(scr_NmeMain nmeScript)
	{
		base.EndingBuff(nmeScript);

		if (_Relic == null || (nmeScript.Dead && !_Relic.explodeOnDeath))
		{
			return;
		}
		Detonate(nmeScript.tr.position);
	}

	void Detonate(Vector3 position)
	{
		scr_Pooler.instance.InstantiateFXFromPool(_Relic.Explosion, position, Quaternion.identity);

		List<scr_NmeMain> nmes = scr_GOList.Instance.GetNmesWithinRadius(position, _Relic.DetionationRadius);
		foreach (scr_NmeMain nme in nmes)
		{
			HitData explosion = _Relic.GetExplosionHitData();
			explosion.hitPosition = position;
			nme.ReceiveDamage(explosion);

			if (nme.Dead)
			{
				continue;
			}
			if (_Relic.tier >= _Relic.tierForBurningDoT)
			{
				nme.AddBuff(new Nme_BuffItem_DoT("TimeBombBurning", _Relic.GetBurningHitData(), _Relic.burningRate, _Relic.burningDuration), true, true);
				nme.AddBuff(new Nme_BuffItem_AddFX("TimeBombBurningFX", _Relic.flame, true, _Relic.burningDuration), true, true);
			}
			if (_Relic.tier >= _Relic.tierForConfusion)
			{
				nme.AddBuff(new Nme_BuffItem_Confusing("TimeBombConfusion", _Relic.confusionDuration, true), true, true);
			}
		}
	}

	public override bool IsDebuff()
	{
		return true;
	}
}
