/*
 * Casts a damage field around the avatar. Shoot can hit obstacles once, then restarts a single
 * coroutine that keeps an FX object alive and damages enemies around the cast point every tickRate
 * for time seconds. From tierForSlowdown, each tick also applies a slowdown buff; for minibosses
 * its ratio is moved toward 1 in three stages chosen from _timer. A new cast stops the previous
 * coroutine and its FX, so only one field runs at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LoF;

[System.Serializable]
public class scr_RelicRetribution : scr_Relic {

	public GameObject fxPrefab;
    public GameObject fxPrefabTier3;
    private GameObject _Fx;

    public GameObject slowedEnemyFxMarker;

    public bool damageObstacles;

	public int damageTier1;
	public int damageTier2;
	public int damageTier3;

    public float tickRate;
    /// <summary>
    /// Elapsed time of the running field; DamageEveryone reads it to pick the miniboss slowdown
    /// stage.
    /// </summary>
    float _timer;

	public float time;
	public float radius;

    public int tierForSlowdown;
    public float slowdownRatio;
    public float slowdownTime;

    Coroutine damageOverTimeCoroutine;

	public override void Shoot()
	{
        LoF_AudioUtilities.StopSFX(LoF_AudioManager.Instance.uiSFX.bulletTimeGlyphs, false);
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.glyphs.retribution, false);
		base.Shoot();

		if(damageObstacles)
		{
			DamageEverything();
		}

		if(_Fx)
		{
			MonoBehaviour.Destroy(_Fx);
		}

		// Stops the previous field; its FX object was already destroyed just above.
		if(damageOverTimeCoroutine!=null)
		{
			_Avatar.StopCoroutine(damageOverTimeCoroutine);
		}
		damageOverTimeCoroutine = _Avatar.StartCoroutine(DamageOverTime());
	}

    public override void Reset()
    {
        base.Reset();
        if (_Fx)
        {
            MonoBehaviour.Destroy(_Fx);
        }

    }

	IEnumerator DamageOverTime()
	{
		_Fx = MonoBehaviour.Instantiate(GetFX(),_Avatar.tr.position,_Avatar.tr.rotation) as GameObject;

		// Damage stays centred where the cast started, even if the avatar moves.
		Vector3 damageCenter = _Avatar.tr.position;

        _timer = 0;
		// dotTimer starts at tickRate, so the first frame's growth pushes it past the threshold
		// and the first tick lands right away.
		float endTimer = 0, dotTimer = tickRate;
        while(endTimer < time)
		{
			// All three timers advance in avatar-scaled time.
			endTimer += Time.deltaTime * _Avatar.GetReverseTimeRatio();
			dotTimer += Time.deltaTime * _Avatar.GetReverseTimeRatio();
            _timer += Time.deltaTime * _Avatar.GetReverseTimeRatio();

			yield return null;

			// A long frame can owe several ticks: with tickRate 0.5 and dotTimer at 1.3, two ticks
			// fire and 0.3 carries over.
			while(dotTimer > tickRate)
			{
				DamageEveryone(damageCenter);
				dotTimer -= tickRate;
			}
		}

		if(_Fx)
		{
			MonoBehaviour.Destroy(_Fx);
		}
	}

	void DamageEverything()
	{
		// Damage walls, cacti and other obstacles

		int obstacleMask = 1 << Layer.Obstacle;
		// Only colliders on the obstacle layer within radius of the avatar are hit, each for 1
		// damage with no pushback.
		Collider[] colliders = Physics.OverlapSphere(_Avatar.tr.position,radius,obstacleMask);

		HitData hitData = new HitData(true,1,false,false,false,Vector3.zero,null,null);

		for(int i = 0;i<colliders.Length;i++)
		{
			scr_Damageable d = colliders[i].GetComponent<scr_Damageable>();

			if(d)
			{
				d.ReceiveDamage(hitData);
			}
		}
	}

    void DamageEveryone(Vector3 pos)
    {
        List<scr_NmeMain> nmesWithinRadius = scr_GOList.Instance.GetNmesWithinRadius(pos,radius, null);
        HitData data = new HitData(true, GetDamage(), usePushBack, useSpecialDeath, useExplosiveDeath, _Avatar.tr.position, pushback, "RetributionDoT");

        for (int i = 0; i < nmesWithinRadius.Count; i++)
		{
			// Skips entries whose enemy object is already destroyed.
			if(!nmesWithinRadius[i])
			{
				continue;
			}

			nmesWithinRadius[i].ReceiveDamage(data);
            LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.glyphs.retributionImpact, false);

            if (tier >= tierForSlowdown)
            {
                float sSlowdownRatio = slowdownRatio;

                if (nmesWithinRadius[i].generalParameters.creatureType == LoF.creatureTypeEnum.miniboss)
                {
                    // The ratio is moved toward 1 by the stage's crowd-control factor:
                    // slowdownRatio 0.5 with a factor of 0.4 gives 0.5 + 0.5 × 0.6 = 0.8.
                    if (_timer < time * 0.3333f)
                        sSlowdownRatio = slowdownRatio + (1-slowdownRatio) * (1- scr_MiscellaneousManager.Instance.bossCrowdControlRatioStep1);
                    else if (_timer < time * 0.6666f)
                        sSlowdownRatio = slowdownRatio + (1 - slowdownRatio) * (1 - scr_MiscellaneousManager.Instance.bossCrowdControlRatioStep2);
                    else
                        sSlowdownRatio = slowdownRatio + (1 - slowdownRatio) * (1 - scr_MiscellaneousManager.Instance.bossCrowdControlRatioStep3);

                    // Minibosses drop the old buff so that the current stage's ratio replaces it.
                    nmesWithinRadius[i].RemoveBuff("RetributionTier3");
                }
                nmesWithinRadius[i].AddBuff(new Nme_BuffItem_Slowdown("RetributionTier3", sSlowdownRatio, slowdownTime, true), true, true);
            }
        }
    }

	float GetDamage()
	{
		switch(tier)
		{
		case 1:
		default:
            return damageTier1 * _Avatar.RelicDamageRatio;
		case 2:
            return damageTier2 * _Avatar.RelicDamageRatio;
        case 3:
            return damageTier3 * _Avatar.RelicDamageRatio;
        }
	}

    GameObject GetFX()
    {
        // Only tier 3 uses the alternate FX prefab.
        if(tier == 3)
        {
            return fxPrefabTier3;
        }
        else
        {
            return fxPrefab;
        }
    }
}
