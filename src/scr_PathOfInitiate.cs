/*
 * Runs one flame trail of the path of the initiate relic, burning the enemies inside its trigger.
 * DataLoad must run before the first Update, since Update reads the duration and tick rate from
 * the relic. The trigger handlers keep the list of burning enemies, and each due tick hits them
 * all and adds the damage landed to TotalDamage. When the trail is destroyed, its remaining
 * enemies stop burning and endCallback receives the trail, with TotalDamage holding the full sum.
 */
using System.Collections.Generic;
using LoF;
using UnityEngine;

/// <summary>
/// Flame trail of the path of the initiate glyph. Enemies inside its trigger burn every
/// damageTickFrequency until it ends after the relic's duration; from tierForPersistance they keep
/// burning for persistanceTime after leaving it.
/// </summary>
public class scr_PathOfInitiate : MonoBehaviour
{
	public float TotalDamage { get; private set; }
	/// <summary>
	/// Starts as an empty action, so OnDestroy can call it even when nothing was assigned.
	/// </summary>
	public System.Action<scr_PathOfInitiate> endCallback = (a) => { };

	scr_RelicPathOfTheInitiate _Relic;
	float _Duration;
	float _Timer;
	float _TickTimer;
	List<scr_NmeMain> _Burning = new List<scr_NmeMain>();

	public void DataLoad(scr_RelicPathOfTheInitiate relic)
	{
		_Relic = relic;
		_Duration = relic.GetDuration();
	}

	void Update()
	{
		// Both the trail's life and its ticks run at the avatar's reverse-time ratio.
		float dt = Time.deltaTime * scr_GOList.Instance.GetCurrentAvatarScript().GetReverseTimeRatio();
		_Timer += dt;
		if (_Timer > _Duration)
		{
			Destroy(gameObject);
			return;
		}
		_TickTimer += dt;
		// A while, so a long frame still applies every tick that was due.
		while (_TickTimer >= _Relic.damageTickFrequency)
		{
			// With damageTickFrequency 0.5, _TickTimer at 0.3 and a 1.2 s frame, the total is 1.5,
			// so three burns run and 0 carries over.
			_TickTimer -= _Relic.damageTickFrequency;
			Burn();
		}
	}

	void Burn()
	{
		HitData hitData = new HitData(true, _Relic.GetFlameDamage(), _Relic.usePushBack, _Relic.useSpecialDeath, _Relic.useExplosiveDeath, transform.position, _Relic.pushback, "PathOfInitiate");
		// Destroyed or dead enemies are dropped first, so they are neither hit again nor given the
		// persistent burn later.
		_Burning.RemoveAll(nme => !nme || nme.Dead);
		for (int i = 0; i < _Burning.Count; i++)
		{
			if (_Burning[i].ReceiveDamage(hitData))
			{
				TotalDamage += hitData.damage;
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		scr_NmeMain nme = other.GetComponentInParent<scr_NmeMain>();
		// Only trigger colliders count, and the Contains check keeps an enemy with several
		// colliders from being listed twice.
		if (!other.isTrigger || !other.CompareTag("nme") || !nme || _Burning.Contains(nme))
		{
			return;
		}
		_Burning.Add(nme);
		nme.AddBuff(new Nme_BuffItem_AddFX("PathOfInitiateFire", _Relic.nmeOnFireFX, true, 0f), true, false);
	}

	void OnTriggerExit(Collider other)
	{
		scr_NmeMain nme = other.GetComponentInParent<scr_NmeMain>();
		// Remove returns false for an enemy that was never listed, so only enemies that were
		// burning stop.
		if (!other.CompareTag("nme") || !nme || !_Burning.Remove(nme))
		{
			return;
		}
		StopBurning(nme);
	}

	void StopBurning(scr_NmeMain nme)
	{
		nme.RemoveBuff("PathOfInitiateFire");
		// From tierForPersistance on, a living enemy keeps a damage-over-time buff for
		// persistanceTime after leaving.
		if (_Relic.tier >= _Relic.tierForPersistance && !nme.Dead)
		{
			HitData hitData = new HitData(true, _Relic.persistanceDamagePerTick, false, _Relic.useSpecialDeath, _Relic.useExplosiveDeath, default(Vector3), null, "PathOfInitiate");
			nme.AddBuff(new Nme_BuffItem_DoT("PathOfInitiatePersistance", hitData, _Relic.persistanceTickRate, _Relic.persistanceTime), true, true);
		}
	}

	void OnDestroy()
	{
		// Enemies still inside when the trail ends stop burning as if they had left, so they too
		// may get the persistent burn.
		foreach (scr_NmeMain nme in _Burning)
		{
			if (nme)
			{
				StopBurning(nme);
			}
		}
		endCallback(this);
	}
}
