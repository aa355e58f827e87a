/*
 * Drives a charged shot that pierces a limited number of targets, losing size, speed and damage
 * with each new target unless the piercing power is active. ProcessPiercing counts each distinct
 * target and rescales the object; GetSpeed, GetBasicDamage, GetRadius and IsPiercing all read that
 * count and the scale. Parameters come from the static bigParam rather than the shared
 * basic-attack parameters, and the object is destroyed instead of kept when returned to the pool.
 */
using System;
using LoF;
using UnityEngine;

public class scr_BasicAttackProjectile_RasimovBig : scr_BasicAttackProjectile
{
	public int piercingQuantity = 5;
	public float sizeLossPerPierce = 0.166f;
	private Vector3 _NormalScale;
	public GameObject projNormal;
	public GameObject projSpectral;
	public GameObject projAmplified;
	public GameObject projPowered;
	private int _PiercingCount;
	public float speedLossPerPierce;
	public int damageLossPerPierce;
	public GameObject fadeOutFxPrefab;
	/// <summary>
	/// Shared by every charged shot and returned by GetParam, so it must be assigned before a shot
	/// reads its damage or speed.
	/// </summary>
	public static BasicAttack bigParam;
	private int _CurrentProjId = -1;
	protected override void Awake()
	{
		base.Awake();
		// The prefab's scale is captured once, so each shrink is measured from the unshrunk size.
		_NormalScale = tr.localScale;
	}
	public override void PoolStart()
	{
		base.PoolStart();
		tr.localScale = _NormalScale;
		_PiercingCount = 0;
	}
	public override void PoolReturn()
	{
		base.PoolReturn();
		tr.localScale = _NormalScale;
		// Records this shot's kill count, keeping the new value, before the object is destroyed.
		scr_StatsManager.Instance.SetStat("CreatureKilledWithOnePower_ChargedShot", _KillCount, StatOverride.KeepNew);
		UnityEngine.Object.Destroy(base.gameObject);
	}
	protected override float GetBasicDamage()
	{
		// With damage 100, damageLossPerPierce 10 and three targets pierced, two pierces count as
		// lost and damage is 80; the piercing power removes all loss.
		int lostPierces = scr_BasicAttackProjectile.powers.piercing.IsActive ? 0 : _PiercingCount - 1;
		return GetParam().damage - damageLossPerPierce * lostPierces;
	}
	protected override string GetDamageName()
	{
		return "BasicAttackChargedShot";
	}
	protected override HitData GetObstacleHitData()
	{
		return new HitData(iscrit: true, GetDamage(), isSees: false);
	}
	protected override bool IsPiercing()
	{
		// With piercingQuantity 5, counts 0 to 4 still pierce; from 5 on the result is opMode's
		// value.
		if (_PiercingCount >= piercingQuantity && !scr_BasicAttackProjectile.powers.piercing.IsActive)
		{
			return scr_DevManager.Instance.opMode;
		}
		return true;
	}
	protected override bool ProcessPiercing(scr_Damageable damageable)
	{
		// A missing or destroyed damageable lets the shot pass without counting.
		if (!damageable || damageable.Equals(null))
		{
			return true;
		}
		if (_PiercingHits.Contains(damageable))
		{
			// A target already pierced is not counted or shrunk again.
			return false;
		}
		_PiercingHits.Add(damageable);
		if (scr_BasicAttackProjectile.powers.piercing.IsActive)
		{
			_PiercingCount = 0;
		}
		else
		{
			_PiercingCount++;
		}
		// With sizeLossPerPierce 0.166, three pierces leave 1 - 0.498 = 0.502 of the normal scale.
		tr.localScale = _NormalScale * (1f - (float)_PiercingCount * sizeLossPerPierce);
		return true;
	}
	protected override void GeneratedExpireFx()
	{
		scr_Pooler.instance.InstantiateFXFromPool(fadeOutFxPrefab, tr);
	}
	public override float GetSpeed()
	{
		// Speed drops geometrically: speedLossPerPierce 0.1 after two pierces gives 0.9 squared,
		// 0.81 of the base speed.
		return ((!_OverrideSpeed) ? GetParam().projectileSpeed : _OverridenSpeed) * Mathf.Pow(1f - speedLossPerPierce, _PiercingCount);
	}
	public override BasicAttack GetParam()
	{
		return scr_BasicAttackProjectile_RasimovBig.bigParam;
	}
	protected override float GetRadius()
	{
		// The collision radius follows the x scale, so it shrinks with each pierce.
		return tr.localScale.x;
	}
	protected override void SetMaterial()
	{
		if (scr_BasicAttackProjectile.powers.lowHealthPowerup.IsPowered())
		{
			SetProj(3);
		}
		else if (amplified)
		{
			SetProj(2);
		}
		else if (IsSpectral())
		{
			SetProj(1);
		}
		else
		{
			SetProj(0);
		}
		// Unlike the shrink logic, the piercing effect follows the piercing power itself, not the
		// remaining pierce count.
		if (piercingFX && piercingFX.activeSelf != scr_BasicAttackProjectile.powers.piercing.IsActive)
		{
			piercingFX.SetActive(scr_BasicAttackProjectile.powers.piercing.IsActive);
		}
	}
	private void SetProj(int id)
	{
		if (id != _CurrentProjId)
		{
			ActivateProj(_CurrentProjId, active: false);
			ActivateProj(id, active: true);
			_CurrentProjId = id;
		}
	}
	private void ActivateProj(int id, bool active)
	{
		switch (id)
		{
		default:
			projNormal.SetActive(active);
			break;
		case 1:
			projSpectral.SetActive(active);
			break;
		case 2:
			projAmplified.SetActive(active);
			break;
		case 3:
			projPowered.SetActive(active);
			break;
		}
	}
	protected override void HitShield(Collider otherCollider)
	{
		// Spectral shots with bypassShield and piercing shots with pierceShield return before base
		// handling, so the shield does not stop them.
		if (IsSpectral() && scr_BasicAttackProjectile.powers.spectral.bypassShield)
		{
			return;
		}
		if (IsPiercing() && scr_BasicAttackProjectile.powers.piercing.pierceShield)
		{
			return;
		}
		GeneratedExpireFx();
		base.HitShield(otherCollider);
	}
}
