using LoF;
using UnityEngine;

/// <summary>
/// Chains the enemy closest to the tapped point to the avatar and burns it every tickRate while
/// the chain holds. The chain breaks after duration or when the enemy gets farther than
/// maxDistance from the avatar.
/// </summary>
[System.Serializable]
public class scr_RelicBasicChain : scr_Relic
{
	public GameObject chainPrefab;
	public float targetingRadius;
	public float damage;
	public float tickRate;
	public float duration;
	public float attachSpeed;
	public float maxDistance;

	/// <summary>
	/// Damage per tick, with the avatar's relic bonuses.
	/// </summary>
	public float Damage
	{
		get { return damage * _Avatar.RelicDamageRatio; }
	}

	public override void Shoot()
	{
		base.Shoot();
		scr_NmeMain nme = scr_ResourceManager.Instance.GetClosestNmeWithinRadius(_InputManager.TargetList[0], targetingRadius, false, null);
		if (!nme)
		{
			return;
		}
		// The burn is the "Chain" buff itself, so it stops when the chain head ends and removes it.
		HitData hitData = new HitData(true, Damage, usePushBack, useSpecialDeath, useExplosiveDeath, default(Vector3), pushback, "BasicChain");
		nme.AddBuff(new Nme_BuffItem_DoT("Chain", hitData, tickRate, duration), true, true);
		GameObject go = MonoBehaviour.Instantiate(chainPrefab, _Avatar._ShootingHand.position, _Avatar.tr.rotation) as GameObject;
		scr_ChainHead head = go.GetComponent<scr_ChainHead>();
		head.target = nme;
		head.owner = projectileOwnerType.byAvatar;
		head.DataLoad(duration, attachSpeed, maxDistance);
		go.GetComponentInChildren<scr_ChainBody>().DataLoad(this);
	}
}
