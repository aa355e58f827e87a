using System.Collections.Generic;
using LoF;
using UnityEngine;

/// <summary>
/// Ghost left by the damage-through shadow walk. It follows the avatar for the whole dash and hits
/// once every enemy that comes within the power's radius, adding the marks, slows, links and burns
/// of the active upgrades. It fades lifeTimeAfterArrival seconds after the dash ends.
/// </summary>
public class scr_PlayerClone : MonoBehaviour
{
	public float lifeTimeAfterArrival = 0.5f;
	public GameObject linkFX;

	scr_MobilityDmgThrough _Param;
	scr_MobilityDmgThroughHunterMark _HunterMark;
	scr_MobilityDmgThroughSlow _Slow;
	scr_MobilityDmgThroughLink _Link;
	scr_MobilityDmgThroughFlame _Flame;
	scr_Avatar _Followed;
	Vector3 _Destination;
	bool _StayOnGround;
	float _Damage;
	List<scr_NmeMain> _Hits = new List<scr_NmeMain>();

	public void DataLoad(scr_MobilityDmgThrough param)
	{
		_Param = param;
		_Damage = scr_GOList.Instance.GetCurrentAvatarScript().GetModifiedMobilityDamage(param.damage);
	}

	public void ExtraLoad(scr_MobilityDmgThroughHunterMark param)
	{
		_HunterMark = param;
	}

	public void ExtraLoad(scr_MobilityDmgThroughSlow param)
	{
		_Slow = param;
	}

	public void ExtraLoad(scr_MobilityDmgThroughLink param)
	{
		_Link = param;
	}

	public void ExtraLoad(scr_MobilityDmgThroughFlame param)
	{
		_Flame = param;
	}

	/// <summary>
	/// Follows the avatar on tr until its dash toward destination ends. With stayOnGround (a jump)
	/// the ghost keeps its own height instead of rising with the avatar.
	/// </summary>
	public void FollowMe(Transform tr, Vector3 destination, bool stayOnGround)
	{
		_Followed = tr.GetComponent<scr_Avatar>();
		_Destination = destination;
		_StayOnGround = stayOnGround;
	}

	void Update()
	{
		if (!_Followed)
		{
			return;
		}
		Vector3 pos = _Followed.tr.position;
		if (_StayOnGround)
		{
			pos.y = transform.position.y;
		}
		transform.position = pos;
		HitAround(pos);
		Vector3 toEnd = _Destination - pos;
		toEnd.y = 0f;
		if (!_Followed.ReturnShadowWalkStatus() || toEnd.sqrMagnitude < 0.25f)
		{
			_Followed = null;
			Destroy(gameObject, lifeTimeAfterArrival);
		}
	}

	void HitAround(Vector3 pos)
	{
		HitData hitData = new HitData(false, _Damage, _Param.usePushBack, _Param.useSpecialDeath, _Param.useExplosiveDeath, pos, _Param.pushback, "DamageThrough", true);
		foreach (scr_NmeMain nme in scr_GOList.Instance.GetNmesWithinRadius(pos, _Param.radius))
		{
			if (!nme || _Hits.Contains(nme))
			{
				continue;
			}
			nme.ReceiveDamage(hitData);
			if (!nme.Dead)
			{
				AddUpgrades(nme);
			}
			_Hits.Add(nme);
		}
	}

	void AddUpgrades(scr_NmeMain nme)
	{
		if (_HunterMark != null)
		{
			nme.AddBuff(new Nme_BuffItem_Hunted("DmgThroughHunterMark", _HunterMark.duration), true, true);
		}
		if (_Slow != null)
		{
			nme.AddBuff(new Nme_BuffItem_Slowdown("DmgThroughSlow", _Slow.speedRatio, _Slow.duration), true, true);
		}
		if (_Flame != null)
		{
			HitData burn = new HitData(false, _Flame.dotDamage, false, _Param.useSpecialDeath, _Param.useExplosiveDeath, default(Vector3), null, "DamageThroughFlame", true);
			nme.AddBuff(new Nme_BuffItem_DoT("DmgThroughFlame", burn, _Flame.tickRate, _Flame.duration), true, true);
		}
		// Each enemy goes through passes its damage on to the one met before it; the link ends
		// its "DmgThroughLinkFX" buff when it breaks.
		scr_NmeMain previous = _Hits.Count > 0 ? _Hits[_Hits.Count - 1] : null;
		if (_Link != null && previous && !previous.Dead)
		{
			nme.AddBuff(new Nme_BuffItem_DmgLink("DmgThroughLink", previous, _Link.duration), true, true);
			nme.AddBuff(new Nme_BuffItem_AddFX("DmgThroughLinkFX", linkFX, false, _Link.duration), true, true);
		}
	}
}
