using LoF;
using UnityEngine;

/// <summary>
/// Chains the enemy closest to the tapped point to the avatar: the enemy is held while the chain
/// lasts, and from tierForSpikeEffect the chain grows spike rings that hurt other enemies.
/// </summary>
[System.Serializable]
public class scr_RelicChains : scr_Relic
{
	/// <summary>
	/// Chain head, with its body as a child.
	/// </summary>
	public GameObject chainPrefab;
	public float targetingRadius;
	public float attachSpeed;

	public float durationTier1;
	public float durationTier2;
	public float durationTier3;

	public float spikeDamagePerTick;
	public float spikeTickRate;
	public int tierForSpikeEffect;
	public float spikeDist;
	public GameObject ringPrefab;

	public override void Shoot()
	{
		base.Shoot();
		scr_NmeMain nme = scr_ResourceManager.Instance.GetClosestNmeWithinRadius(_InputManager.TargetList[0], targetingRadius, false, null);
		if (!nme)
		{
			return;
		}
		// The chain head ends itself when this buff is gone, and removes it when it ends.
		nme.AddBuff(new Nme_BuffItem_Stun("Chain", GetDuration()), true, true);
		GameObject go = MonoBehaviour.Instantiate(chainPrefab, _Avatar._ShootingHand.position, _Avatar.tr.rotation) as GameObject;
		scr_ChainHead head = go.GetComponent<scr_ChainHead>();
		head.target = nme;
		head.owner = projectileOwnerType.byAvatar;
		head.DataLoad(this);
		go.GetComponentInChildren<scr_ChainBody>().DataLoad(this, nme);
	}

	public float GetDuration()
	{
		switch (tier)
		{
			default:
				return durationTier1;
			case 2:
				return durationTier2;
			case 3:
				return durationTier3;
		}
	}
}
