using UnityEngine;

/// <summary>
/// Shot of the multiple shot glyph. The splash variant, fired last from tierForSplashEnding,
/// also hurts every other enemy within splashRange of the enemy it hits.
/// </summary>
public class scr_MultipleShotProjectile : scr_Projectile
{
	bool _Splash;
	float _SplashRange;

	public void DataLoader(scr_RelicMultipleShot relic, bool splash)
	{
		damageName = "MultipleShot";
		statOnKill = "CreatureKilledWithPower_MultipleShot";
		// The lifetime stays the one set in the prefab.
		DataLoader(new ProjectileBasicData(relic.projectileSpeed, relic.GetDamage(), relic.useSpecialDeath, relic.useExplosiveDeath, relic.usePushBack, basicParam.selfDestructDelay));
		pushback = relic.pushback;
		_Splash = splash;
		_SplashRange = relic.splashRange;
	}

	protected override void DamageEnnemy(scr_NmeMain ennemy, int damage, Vector3 collisionPos)
	{
		base.DamageEnnemy(ennemy, damage, collisionPos);
		if (!_Splash)
		{
			return;
		}
		foreach (scr_NmeMain nme in scr_GOList.Instance.GetNmesWithinRadius(collisionPos, _SplashRange))
		{
			if (nme && nme != ennemy)
			{
				base.DamageEnnemy(nme, damage, collisionPos);
			}
		}
	}
}
