using LoF;
using UnityEngine;

/// <summary>
/// Hero whose basic attack is a continuous beam. Firing heats the beam; after maxHeat seconds of
/// firing it overheats and cannot fire until it has cooled down completely. With the energy
/// transfer buff, spending power on a glyph or a shadow walk cools it at once.
/// </summary>
public class scr_Avatar_BigMo : scr_Avatar
{
	public BasicAttack_BigMo basicAttackParameters;
	public scr_BasicAttackProjectile_BigMo beam;
	public float maxHeat = 3f;
	/// <summary>
	/// Heat lost per second while not firing.
	/// </summary>
	public float coolingSpeed = 1.5f;
	[System.NonSerialized]
	public bool energyTransfer;

	public bool IsOverHeating { get; private set; }
	float _Heat;
	bool _Shooting;
	bool _ErrorPlayed;

	public override void Awake()
	{
		basicAttackParam = basicAttackParameters;
		base.Awake();
	}

	public override void PrepareForRoom()
	{
		base.PrepareForRoom();
		StopBeam();
		CoolDown();
	}

	protected override void UpdateBasicAttack()
	{
		isBasicAttacking = false;
		float dt = Time.deltaTime * GetReverseTimeRatio();
		AttackDir = CanBasicAttack() ? _InputManager.AttackDirection : Vector3.zero;
		// Trying to fire while overheated plays the error cue once per press.
		if (IsOverHeating && AttackDir != Vector3.zero && !_ErrorPlayed)
		{
			LoF_AudioUtilities.PlaySFX(audioParameters.basicAttack_BigMo.attackError);
		}
		_ErrorPlayed = AttackDir != Vector3.zero;
		if (IsOverHeating || AttackDir == Vector3.zero)
		{
			StopBeam();
			_Heat -= coolingSpeed * dt;
			if (_Heat <= 0f && IsOverHeating)
			{
				LoF_AudioUtilities.PlaySFX(audioParameters.basicAttack_BigMo.attackRecharge);
				CoolDown();
			}
			_Heat = Mathf.Max(0f, _Heat);
			return;
		}
		isBasicAttacking = true;
		_LastBasicAttackTime = Time.time;
		AttackDir -= new Vector3(0f, AttackDir.y, 0f);
		tr.forward = AttackDir;
		if (!_Shooting)
		{
			_Shooting = true;
			beam.gameObject.SetActive(true);
			beam.BeginShoot(basicAttackParameters);
			LoF_AudioUtilities.PlaySFX(audioParameters.basicAttack_BigMo.attackPhase1);
			FireBasicAttack();
		}
		// The second phase cue starts halfway to overheating.
		if (_Heat < maxHeat * 0.5f && _Heat + dt >= maxHeat * 0.5f)
		{
			LoF_AudioUtilities.PlaySFX(audioParameters.basicAttack_BigMo.attackPhase2);
		}
		_Heat += dt;
		if (_Heat >= maxHeat)
		{
			StopBeam();
			IsOverHeating = true;
			animator.SetBool("Attack_Overheat", true);
			LoF_AudioUtilities.PlaySFX(audioParameters.basicAttack_BigMo.attackOverheat);
			scr_StatsManager.Instance.AddStat("OverheatCount");
		}
	}

	void StopBeam()
	{
		if (!_Shooting)
		{
			return;
		}
		_Shooting = false;
		beam.EndShoot();
		beam.gameObject.SetActive(false);
		LoF_AudioUtilities.StopSFX(audioParameters.basicAttack_BigMo.attackPhase1);
		LoF_AudioUtilities.StopSFX(audioParameters.basicAttack_BigMo.attackPhase2);
	}

	void CoolDown()
	{
		_Heat = 0f;
		IsOverHeating = false;
		animator.SetBool("Attack_Overheat", false);
	}

	protected override void OnUseEnergyOnGlyph()
	{
		if (energyTransfer)
		{
			CoolDown();
		}
	}

	protected override void OnUseEnergyOnShadowWalk()
	{
		OnUseEnergyOnGlyph();
	}

	public override void ResetPermanentBuffs()
	{
		base.ResetPermanentBuffs();
		energyTransfer = false;
	}

	protected override void OnDie()
	{
		StopBeam();
	}
}
