using LoF;
using UnityEngine;

/// <summary>
/// Homing missile fired at the end of a shadow walk. It flies toward its target enemy, or straight
/// ahead without one, and hits as a mobility power. Upgrades confuse the enemy it hits, or make it
/// explode on the enemies around.
/// </summary>
public class scr_ProjectileMobilityMissile : scr_Projectile
{
	float _ConfusionDuration;
	scr_MobilityMissileExplosive _Explosive;

	public void DataLoad(scr_MobilityMissile param, Transform target)
	{
		damageName = "HomingMissile";
		statOnKill = "CreatureKilledWithPower_Missile";
		float damage = scr_GOList.Instance.GetCurrentAvatarScript().GetModifiedMobilityDamage(param.damage);
		// The lifetime stays the one set in the prefab.
		DataLoader(new ProjectileBasicData(param.speed, Mathf.RoundToInt(damage), param.useSpecialDeath, param.useExplosiveDeath, param.usePushBack, basicParam.selfDestructDelay));
		pushback = param.pushback;
		this.target = target;
		movementType = target ? projectileMovement.TowardTarget : projectileMovement.Forward;
	}

	public void ExtraLoad(scr_MobilityMissileConfusion param)
	{
		_ConfusionDuration = param.duration;
	}

	public void ExtraLoad(scr_MobilityMissileExplosive param)
	{
		_Explosive = param;
	}

	protected override void DamageEnnemy(scr_NmeMain ennemy, int damage, Vector3 collisionPos)
	{
		if (!piercing)
		{
			SelfDestruct();
		}
		HitData hitData = new HitData(false, damage, basicParam.pushBack, basicParam.specialDeath, basicParam.explosiveDeath, collisionPos, pushback, damageName, true);
		if (ennemy.ReceiveDamage(hitData))
		{
			TotalDamage += damage;
		}
		if (ennemy.Dead)
		{
			scr_StatsManager.Instance.AddStat(statOnKill);
		}
		else if (_ConfusionDuration > 0f)
		{
			ennemy.AddBuff(new Nme_BuffItem_Confusing("MissileConfusion", _ConfusionDuration, true), true, true);
		}
		if (_Explosive == null)
		{
			return;
		}
		float explosionDamage = scr_GOList.Instance.GetCurrentAvatarScript().GetModifiedMobilityDamage(_Explosive.damage);
		HitData blast = new HitData(false, explosionDamage, _Explosive.usePushBack, _Explosive.useSpecialDeath, _Explosive.useExplosiveDeath, collisionPos, _Explosive.pushback, damageName, true);
		foreach (scr_NmeMain nme in scr_GOList.Instance.GetNmesWithinRadius(collisionPos, _Explosive.radius))
		{
			if (nme && nme != ennemy)
			{
				nme.ReceiveDamage(blast);
			}
		}
	}
}
