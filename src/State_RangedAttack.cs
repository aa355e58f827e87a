using System.Collections;
using System.Collections.Generic;
using LoF;
using UnityEngine;

/// <summary>
/// Faces the target and fires generalParameters.projectile from the hand (and from the second hand
/// with useTwoHands), one shot per shooting config. With shootByAnimEvent the volley waits for the
/// "Shoot" animation event; the state ends once the volley is out.
/// </summary>
public class State_RangedAttack : scr_BehaviorState
{
	public bool shootByAnimEvent;
	public List<State_RangedAttack_ShootingConfig> shootingConfigs = new List<State_RangedAttack_ShootingConfig>();

	bool _Shooting;
	bool _VolleyDone;
	GameObject _ChargeFX;

	public State_RangedAttack() { }

	public override string MyName { get { return "Ranged Attack State"; } }

	public override void StartBehavior()
	{
		base.StartBehavior();

		_Shooting = false;
		_VolleyDone = false;

		if (generalParameters.chargeFX && generalParameters.chargeDummy)
		{
			_ChargeFX = scr_Pooler.instance.InstantiateFXFromPool(generalParameters.chargeFX, generalParameters.chargeDummy.transform, true, 0f);
		}
		_MyParentNmeScript.Play_NmeSound(9);

		if (!shootByAnimEvent)
		{
			if (!dontLookAtDuringState)
			{
				LookAtTarget();
			}
			Shoot();
		}
	}

	public override void EndBehavior(bool resetCool = true)
	{
		StopAllCoroutines();
		ClearChargeFX();

		base.EndBehavior(resetCool);
	}

	public override BehaviorUpdateResult UpdateBehavior()
	{
		if (_VolleyDone)
		{
			return BehaviorUpdateResult.FAILURE;
		}

		// The aim is kept on the target until the first shot leaves.
		if (!_Shooting && !dontLookAtDuringState)
		{
			RotateTorwardTarget();
		}

		return BehaviorUpdateResult.RUNNING;
	}

	//Call in anim event; every state of the enemy gets it, so only the running one shoots.
	public void Shoot()
	{
		if (!inState || _Shooting || _MyParentNmeScript.Dead)
		{
			return;
		}

		_Shooting = true;
		StartCoroutine(ShootCo());
	}

	IEnumerator ShootCo()
	{
		ClearChargeFX();

		// Without any config a single straight shot is fired.
		int count = Mathf.Max(1, shootingConfigs.Count);
		for (int i = 0; i < count; i++)
		{
			State_RangedAttack_ShootingConfig config = i < shootingConfigs.Count ? shootingConfigs[i] : null;
			float angle = 0f;
			if (config != null)
			{
				if (config.delai > 0)
				{
					yield return new WaitForSeconds(config.delai);
				}
				angle = config.angle + Random.Range(-config.deviation, config.deviation);
			}

			FireFrom(generalParameters.leftHand, angle);
			if (generalParameters.useTwoHands)
			{
				FireFrom(generalParameters.secondHand, angle);
			}
			_MyParentNmeScript.Play_NmeSound(1);
		}

		_VolleyDone = true;
	}

	void FireFrom(GameObject hand, float angle)
	{
		Vector3 position = hand ? hand.transform.position : tr.position;
		scr_Pooler.instance.InstantiateProjectileFromPool(generalParameters.projectile, position, Quaternion.Euler(0f, tr.eulerAngles.y + angle, 0f));
	}

	void ClearChargeFX()
	{
		if (_ChargeFX)
		{
			scr_Pooler.instance.ReturnFXToPool(_ChargeFX);
			_ChargeFX = null;
		}
	}
}
