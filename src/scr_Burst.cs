/*
 * Runs a delayed area burst: DataLoad fills the base hit values with zero delay, and ExtraLoad
 * overloads add a freeze or extend the delay and damage. Update advances a timer in
 * avatar-relative time and fires MakeBurst once the delay is passed, after which the early return
 * stops it. MakeBurst damages every enemy in the radius, freezes survivors when frozen, records
 * kill stats and analytics, may spawn burst remains, and destroys the object a second later so its
 * FX can play. OnDestroy sends the analytic created in DataLoad.
 */
using System.Collections.Generic;
using UnityEngine;
using LoF;

public class scr_Burst : MonoBehaviour
{
    public GameObject fx;
    public GameObject frozenFx;
    public GameObject frozenNMEFX;

    public projectileOwnerType owner;
    public float damage;
    public float radius;
    public float delay;
    public bool usePushBack;
    public bool useSpecialDeath;
    public bool useExplosiveDeath;
    public scr_Pushback pushback;

    public bool freeze;
    public float freezeTime;

    float _Timer;
    scr_PowerAnalytic _analytic;

    void Start ()
    {
        if (!fx)
            Debug.LogError("Must attach and reference burst FX");

        if(!frozenFx)
            Debug.LogError("Must attach and reference burst Frozen FX");

        fx.SetActive(false);
        frozenFx.SetActive(false);
    }

    void Update ()
    {
        // Once the timer has passed the delay, the burst has already happened and nothing more
        // runs.
        if (_Timer > delay)
            return;

        // Scaling by the reverse-time ratio makes the delay follow the avatar's time rather than
        // raw game time.
        _Timer += Time.deltaTime * scr_GOList.Instance.GetCurrentAvatarScript().GetReverseTimeRatio();
        if (_Timer > delay)
            MakeBurst();
    }

    public void DataLoad(scr_MobilityBurst param)
    {
        _analytic = new scr_PowerAnalytic(param);
        damage = param.damage;
        radius = param.radius;
        usePushBack = param.usePushBack;
        useSpecialDeath = param.useSpecialDeath;
        useExplosiveDeath = param.useExplosiveDeath;
        // Delay starts at zero so ExtraLoad(Vortex) can add its duration afterwards; load order
        // must be DataLoad first.
        delay = 0;
        pushback = param.pushback;
    }

    public void ExtraLoad(scr_MobilityBurstFrozen param)
    {
        freeze = true;
        freezeTime = param.freezeTime;
        frozenNMEFX = param.frozenNMEFX;
        damage += param.extraDamage;
    }

    public void ExtraLoad(scr_MobilityBurstVortex param)
    {
        // Both extras add on top of DataLoad values, e.g. base damage 20 with extraDamage 5 gives
        // 25 before the mobility modifier.
        delay += param.duration;
        damage += param.extraDamage;
    }

    void MakeBurst()
    {
        fx.SetActive(true);
        frozenFx.SetActive(freeze);

        if (freeze)
            LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.shadowwalks.frozenIcyExplosion, false);

        List<scr_NmeMain> nmes = scr_GOList.Instance.GetNmesWithinRadius(transform.position, radius);
        // The mobility modifier is applied at burst time, after all extras have added their
        // damage.
        damage = scr_GOList.Instance.GetCurrentAvatarScript().GetModifiedMobilityDamage(damage);
        HitData data = new HitData(false, damage, usePushBack, useSpecialDeath, useExplosiveDeath, transform.position, pushback);

        int killCount = 0;
        foreach (scr_NmeMain nme in nmes)
        {
            // Only hits that ReceiveDamage accepts count toward damage totals and kills.
            if (nme.ReceiveDamage(data))
            {
                if (nme.healthParameters.realHealth <= 0)
                {
                    scr_StatsManager.Instance.AddStat("CreatureKilledWithPower_Burst", 1);
                    ++killCount;
                }
                _analytic.totalDamage += data.damage;
            }

            // Freezing is applied only to enemies still alive after the hit.
            if(freeze && nme.healthParameters.realHealth > 0)
            {
                // Minibosses get a shortened freeze, e.g. freezeTime 4 with BossCrowdControlRatio
                // 0.5 gives 2 seconds.
                float realFreezeTime = nme.generalParameters.creatureType == creatureTypeEnum.miniboss?
                                             freezeTime*nme.BossCrowdControlRatio : freezeTime;

                nme.AddBuff(new Nme_BuffItem_Frozen("BurstFreeze", realFreezeTime), true, true);
                nme.AddBuff(new Nme_BuffItem_AddFX("BurstFrozenFX", frozenNMEFX, true, realFreezeTime, false), false, false);
            }
        }

        scr_StatsManager.Instance.SetStat("CreatureKilledWithOnePower_Burst", killCount, StatOverride.KeepNew);

        // Remains are spawned at the burst position only when that upgrade is active.
        if (scr_PowerInfoManager.instance.mobility.burstRemaining.IsActive)
            scr_PowerInfoManager.instance.mobility.burstRemaining.SpawnRemain(transform.position);

        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.shadowwalks.burstExplosion, false);
        Destroy(gameObject, 1.0f);
    }

    private void OnDestroy()
    {
        _analytic.SendEvent();

        if(freeze)
            LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.shadowwalks.frozenIceDisappear, false);
    }
}
