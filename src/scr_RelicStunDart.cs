/*
 * Fires a stun dart from the shooting hand while a spirit visual faces the aim. On request it also
 * spawns pigmy allies after a delay, snapped to the nearest pathfinding node. Initiate and Shoot
 * keep a single spirit instance, replacing or recreating it as needed. Spawned pigmies are tracked
 * so that Reset can kill them all and empty the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using LoF;

[System.Serializable]
public class scr_RelicStunDart : scr_Relic 
{
	GameObject _Spirit;
	public GameObject spiritPrefab;
	public float spiritDuration;

	public GameObject projectile;
	public float projectileSpeed;

    public int damageTier1;
    public int damageTier2;
    public int damageTier3;

    public GameObject pigmyPrefab;

	public bool pigmyUsePushback;
	public bool pigmySpecialDeath;
	public bool pigmyExplosiveDeath;

    public float pigmySpawnTime = 0.5f;

    public float pigmyDamageTier1;
    public float pigmyDamageTier2;
    public float pigmyDamageTier3;

    List<scr_NmeMain> _Pigmies = new List<scr_NmeMain>();

	public override void Initiate ()
	{
        base.Initiate ();

		// Replaces any spirit left from an earlier cast.
		if(_Spirit)
		{
			MonoBehaviour.Destroy(_Spirit);
		}

		_Spirit = MonoBehaviour.Instantiate(spiritPrefab,_Avatar.tr.position, _Avatar.tr.rotation) as GameObject;
	}

	public override void WaitForTarget ()
	{
        // Until a target is chosen, with non-iOS behaviour, the spirit turns toward the pointer at
        // avatar height.
        if (!scr_PerformanceManager.instance.BehaveLikeIOS && scr_UserInput.Instance.TargetList.Count < 1)
        {
			Vector3 aim = _InputManager.GetTouchPosition(aimAtAttackHeight);
			aim.y = _Avatar.tr.position.y;
			_Spirit.transform.LookAt(aim);
		}
        
		base.WaitForTarget ();
	}

	public override void Shoot()
	{
		base.Shoot();

		// Recreates the spirit if it was destroyed after Initiate.
		if(!_Spirit)
		{
			_Spirit = MonoBehaviour.Instantiate(spiritPrefab,_Avatar.tr.position,  _Avatar.tr.rotation) as GameObject;
		}

		_Spirit.transform.rotation = _Avatar.tr.rotation;
        _Spirit.SendMessage("Shoot");

        Vector3 pos = _Avatar._ShootingHand.position;

        GameObject go = MonoBehaviour.Instantiate(projectile, pos, _Avatar.tr.rotation) as GameObject;
        scr_StunDartProjectile proj = go.GetComponent <scr_StunDartProjectile>();

        // The self-destruct delay comes from the projectile's own settings.
        ProjectileBasicData data = new ProjectileBasicData(projectileSpeed, GetDamage(), useSpecialDeath, useExplosiveDeath, usePushBack, proj.basicParam.selfDestructDelay, true, false);
        proj.DataLoad(this, data);
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.glyphs.dartMissile, false);
    }

    public int GetDamage()
    {
        // Tiers below 2 use damageTier1, tier 2 uses damageTier2, and 3 and above use damageTier3;
        // 7 damage at a 1.3 ratio rounds 9.1 to 9.
        int d = tier < 3 ? (tier < 2 ? damageTier1 : damageTier2) : damageTier3;

        return Mathf.RoundToInt(d * _Avatar.RelicDamageRatio);
    }

    public int GetPigmyDamage()
    {
        float d = tier < 3 ? (tier < 2 ? pigmyDamageTier1 : pigmyDamageTier2) : pigmyDamageTier3;

        return Mathf.RoundToInt(d * _Avatar.RelicDamageRatio);
    }

    public void SpawnPigmy(Vector3 pos)
    {
        _Avatar.StartCoroutine(SpawnPigmyCo(pos));
    }

    IEnumerator SpawnPigmyCo(Vector3 pos)
    {
        // Waits in avatar time before placing the pigmy.
        yield return Utils.WaitForSecondsAvatarTime(pigmySpawnTime);

        pos = GetClosestPos(pos);
        GameObject pigmy = MonoBehaviour.Instantiate(pigmyPrefab, pos, Quaternion.identity) as GameObject;

        scr_StunDartPigmy pigmyScript = pigmy.GetComponent<scr_StunDartPigmy>();
        pigmyScript.DataLoad(this);
        _Pigmies.Add(pigmyScript.mainScript);
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.glyphs.golemAppearance, false);
    }

    Vector3 GetClosestPos(Vector3 pos)
    {
        if (!AstarPath.active)
        {
            return pos;
        }
        // graphMask 1 restricts the nearest-node search to the first graph.
        NNConstraint c = new NNConstraint()
        {
            graphMask = 1
        };

        NNInfo i = AstarPath.active.GetNearest(pos, c);

        // Falls back to the raw position when no node is found.
        if (i.node == null)
        {
            return pos;
        }

        return (Vector3)(i.node.position);
    }

    public override void Reset()
    {
        base.Reset();

        foreach(scr_NmeMain pigmy in _Pigmies)
        {
            // Each live pigmy is killed with a zero-damage hit; one that is still not marked dead
            // then has its scr_NmeMain component destroyed.
            if (pigmy)
                pigmy.NMEDeath(false, new HitData(false, 0, false, false, false, Vector3.zero, null, null));

            if(pigmy && !pigmy.Dead)
            {
                MonoBehaviour.Destroy(pigmy);
            }
        }

        _Pigmies.Clear();
    }
}
