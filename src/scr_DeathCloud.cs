/*
 * Runs a death cloud that applies a DoT to enemies inside a sphere trigger. DataLoad sets the hit,
 * tick rate and radius, stops damage after duration via Invoke, and destroys the object one second
 * later. Impact sound is throttled: a sound clears the flag and Update restores it after the
 * minimum delay.
 */
using UnityEngine;
using LoF;

public class scr_DeathCloud : MonoBehaviour
{
    float _TickRate;
    HitData _HitData;
    bool _Disabled;

    public float minimumDelaiBetweenImpactSfx;
    bool m_CanPlayImpactsfx;
    float m_TimerImpactsfx;
    
    void OnDisable()
    {
        // Disabling the cloud removes it entirely.
        Destroy(gameObject);
    }

    public void DataLoad(scr_AttackPowerDeathCloud param)
    {
        _HitData = new HitData(false, param.damage, param.usePushBack, param.useSpecialDeath, param.useExplosiveDeath, Vector3.zero, param.pushback, "SpiritCloud", false);
        _TickRate = param.tickRate;
        // Damage stops at duration, while the object stays one more second before destruction.
        Invoke("Disable", param.duration);
        Destroy(gameObject, param.duration + 1.0f);
        ((SphereCollider)(GetComponent<Collider>())).radius = param.radius;

        m_CanPlayImpactsfx = true;
    }

    private void Update()
    {
        if(!m_CanPlayImpactsfx)
        {
            m_TimerImpactsfx += Time.deltaTime;

            if (m_TimerImpactsfx > minimumDelaiBetweenImpactSfx)
            {
                m_TimerImpactsfx = 0;
                m_CanPlayImpactsfx = true;
            }
        }
    }

    void Disable()
    {
        _Disabled = true;
    }

    void OnTriggerStay(Collider other)
    {
        if (_Disabled)
            return;
        
        if (other.tag != "nme")
            return;

        // Enemy colliders may be children, so the enemy script is looked up in parents.
        scr_NmeMain nme = other.GetComponentInParent<scr_NmeMain>();
        if (!nme)     // not valid target
            return;

        // A new DoT is passed to AddBuff on every physics step the enemy stays inside; the true
        // flags decide how AddBuff handles an existing DeathCloud buff.
        Nme_BuffItem_DoT buff = new Nme_BuffItem_DoT("DeathCloud", _HitData, _TickRate,0.1f);
        PlayImpactSfx();
        nme.AddBuff(buff, true, true);
    }

    void PlayImpactSfx()
    {
        if (!m_CanPlayImpactsfx)
            return;

        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.magicAttacks.deathCloud_Impact, false);

        m_CanPlayImpactsfx = false;
    }
}
