using UnityEngine;

/// <summary>
/// Dart of the stun dart glyph: a pigmy ally is summoned where it hits an enemy.
/// </summary>
public class scr_StunDartProjectile : scr_Projectile
{
	scr_RelicStunDart _Relic;

	public void DataLoad(scr_RelicStunDart relic, ProjectileBasicData data)
	{
		_Relic = relic;
		damageName = "StunDart";
		statOnKill = "CreatureKilledWithPower_StunDart";
		DataLoader(data);
		pushback = relic.pushback;
	}

	protected override void DamageEnnemy(scr_NmeMain ennemy, int damage, Vector3 collisionPos)
	{
		base.DamageEnnemy(ennemy, damage, collisionPos);
		_Relic.SpawnPigmy(collisionPos);
	}
}
