using LoF;
using UnityEngine;

/// <summary>
/// Shot of the snipe glyph. After the explosion delay it hits every enemy on its line: ahead of it,
/// up to range, and at most the relic's radius off the line. It is then removed.
/// </summary>
public class scr_Snipe : MonoBehaviour
{
	public float range = 30f;
	scr_RelicSnipe _Relic;
	float _Delay;
	float _Timer;

	public void DataLoad(scr_RelicSnipe relic)
	{
		_Relic = relic;
		_Delay = scr_PerformanceManager.instance.BehaveLikeIOS ? relic.delaiExplosion : relic.delaiExplosionPC;
	}

	void Update()
	{
		_Timer += Time.deltaTime * scr_GOList.Instance.GetCurrentAvatarScript().GetReverseTimeRatio();
		if (_Timer < _Delay)
		{
			return;
		}
		Explode();
		Destroy(gameObject);
	}

	void Explode()
	{
		HitData hitData = new HitData(true, _Relic.GetDamage(), _Relic.usePushBack, _Relic.useSpecialDeath, _Relic.useExplosiveDeath, transform.position, _Relic.pushback, "Snipe");
		Vector3 forward = transform.forward;
		forward.y = 0f;
		forward.Normalize();
		// A copy, since a kill can take the enemy out of the list.
		foreach (scr_NmeMain nme in scr_GOList.Instance.nmes.ToArray())
		{
			Vector3 toNme = nme.tr.position - transform.position;
			toNme.y = 0f;
			float along = Vector3.Dot(toNme, forward);
			if (along < 0f || along > range || (toNme - forward * along).magnitude > _Relic.radius)
			{
				continue;
			}
			if (nme.ReceiveDamage(hitData) && nme.Dead)
			{
				scr_StatsManager.Instance.AddStat("CreatureKilledWithPower_Snipe");
			}
		}
	}
}
