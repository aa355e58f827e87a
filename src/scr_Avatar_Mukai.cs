/*
 * Ties Mukai's melee slash and the following spirit into the base avatar's hooks. Firing shoots
 * the slash and animates the spirit, and the relic, shadow walk, visibility and death hooks are
 * passed on to the spirit. The spirit shield refills in PrepareForRoom and is spent in
 * TryShieldDamage, only after the base shields absorb nothing.
 */
using System.Collections.Generic;
using LoF;
using UnityEngine;

/// <summary>
/// Hero whose basic attack is a melee slash, shown by a spirit that follows the hero. A spirit
/// shield absorbs the first maxShield hits of each room; with the explosive shield, each break
/// also blasts the enemies within explosiveShieldRadius.
/// </summary>
public class scr_Avatar_Mukai : scr_Avatar
{
	public BasicAttack basicAttackParameters;
	public scr_BasicAttackProjectile_Mukai slash;
	public GameObject attackSpirit;
	public int maxShield = 1;
	public float explosiveShieldDamage;
	public float explosiveShieldRadius;
	public GameObject explosiveShieldFX;

	public int CurrentShield { get; private set; }
	scr_MukaiAttackSpirit _Spirit;

	public override void Awake()
	{
		basicAttackParam = basicAttackParameters;
		// Every spirit call below uses _Spirit unchecked, so attackSpirit must carry
		// scr_MukaiAttackSpirit.
		_Spirit = attackSpirit.GetComponent<scr_MukaiAttackSpirit>();
		base.Awake();
	}

	public override void PrepareForRoom()
	{
		base.PrepareForRoom();
		// With maxShield 1, one hit per room is absorbed.
		CurrentShield = maxShield;
	}

	public override void FireBasicAttack()
	{
		base.FireBasicAttack();
		slash.Shoot();
		_Spirit.Attack();
	}

	public override bool TryShieldDamage(int amount, string sourceName, scr_NmeMain source, GameObject sourceGo)
	{
		// Returning false lets the hit through to the hero.
		if (base.TryShieldDamage(amount, sourceName, source, sourceGo))
		{
			return true;
		}
		if (CurrentShield <= 0)
		{
			return false;
		}
		CurrentShield--;
		// Each absorbed hit also grants invincibilityTimeOnHit of spirit shield invincibility.
		AddInvincibility(invincibility.SpiritShield, invincibilityTimeOnHit);
		if (!attack.mukaiExplosiveShield.IsActive)
		{
			LoF_AudioUtilities.PlaySFX(audioParameters.shieldLost_Mukai);
			return true;
		}
		LoF_AudioUtilities.PlaySFX(audioParameters.shieldLost_Explosive_Mukai);
		scr_Pooler.instance.InstantiateFXFromPool(explosiveShieldFX, tr.position, Quaternion.identity, tr.parent, 2f);
		// Following the HitData argument order used by the other powers, the blast pushes back and
		// uses explosive deaths, centred on the hero.
		HitData hitData = new HitData(false, explosiveShieldDamage, true, false, true, tr.position, null, "ExplosiveShield");
		List<scr_NmeMain> nmes = scr_GOList.Instance.GetNmesWithinRadius(tr.position, explosiveShieldRadius);
		foreach (scr_NmeMain nme in nmes)
		{
			if (nme)
			{
				nme.ReceiveDamage(hitData);
			}
		}
		return true;
	}

	public override void StartSuperAttackAnimation(avatarRelicAnimationEnum anim, float speed)
	{
		base.StartSuperAttackAnimation(anim, speed);
		_Spirit.StartRelic(relics.currentRelic is scr_RelicSnipe);
	}

	public override void StartShadowWalk()
	{
		_Spirit.startMobility();
		base.StartShadowWalk();
	}

	protected override void OnMobilityEnd()
	{
		_Spirit.endMobility();
	}

	public override void ShowMaterial(bool activate)
	{
		base.ShowMaterial(activate);
		// Hiding the hero's material makes the spirit disappear too; showing it resets the
		// spirit's visibility.
		if (activate)
		{
			_Spirit.ResetVisibility();
		}
		else
		{
			_Spirit.Disappear();
		}
	}

	protected override void OnDie()
	{
		_Spirit.OnDie();
	}
}
