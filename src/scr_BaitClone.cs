/*
 * Drives a bait decoy spawned by the mobility power: DataLoad sets lifetime and projectile
 * absorption, and optional ExtraLoad overloads layer on explosive, pinata or reflective behaviour.
 * Update counts up to the duration and then calls AutoDestruct, which explodes or pops the bait,
 * unregisters it from scr_GOList and destroys it. Pinata hits arrive through ReceiveDamage, which
 * the reflective variant wires to its reflector's reflectProjectile event. The XP and mana
 * counters are rate limiters that Update drains at their per-second caps. OnDestroy always sends
 * the analytic, so DataLoad must run first to create it.
 */
using System.Collections.Generic;
using UnityEngine;
using LoF;

public class scr_BaitClone : MonoBehaviour
{
    float _Duration;
    float _Timer;

    bool _AbsorbProjectile;

    public GameObject projectileReflector;
    public GameObject popPrefabNormal;
    public GameObject popPrefabExplosive;

    // Explosive Bait
    GameObject _ExplosionFXPrefab;
    bool _Explosive;
    float _Damage;
    float _Radius;
    bool _UsePushBack;
    scr_Pushback _Pushback;
    bool _UseSpecialDeath;
    bool _UseExplosiveDeath;

    /// <summary>
    /// Set by AutoDestruct, which has already called DeleteBait, so OnDestroy skips a second
    /// unregistration.
    /// </summary>
    bool _WasDeleted;

    // Bait Pinata
    float _XpDropChance;
    int _MaxXpPerSeconds;
    float _CurrentDroppedXp;
    int _ManaPerHit;
    int _MaxManaPerSecond;
    float _CurrentDroppedMana;

    int _KillCount;
    scr_PowerAnalytic _analytic;

    public void DataLoad(scr_MobilityBait param)
    {
        _analytic = new scr_PowerAnalytic(param);
        _Duration = param.duration;
        _AbsorbProjectile = param.absorbProjectile;
    }

    public void ExtraLoad(scr_MobilityBaitExplosive param)
    {
        _Explosive = true;
        _ExplosionFXPrefab = param.explosionFXPrefab;
        // Damage is scaled by the avatar's mobility modifier once, here at load time, not at
        // explosion time.
        _Damage = scr_GOList.Instance.GetCurrentAvatarScript().GetModifiedMobilityDamage(param.damage);
        _Radius = param.radius;
        _UsePushBack = param.usePushBack;
        _UseSpecialDeath = param.useSpecialDeath;
        _UseExplosiveDeath = param.useExplosiveDeath;
        _Pushback = param.pushback;

        // Every child renderer gets the explosive material chosen for the current character, so
        // the whole bait looks explosive.
        Renderer[] w = GetComponentsInChildren<Renderer>();
        foreach(Renderer r in w)
            r.material = param.GetExplosiveMaterial(scr_GOList.Instance.currentCharacter);
    }

    public void ExtraLoad(scr_MobilityBaitPinata param)
    {
        _ManaPerHit = param.manaPerHit;
        _MaxManaPerSecond = param.maxManaPerSeconds;
        _XpDropChance = param.xpDropChance;
        _MaxXpPerSeconds = param.maxXpPerSeconds;

        GameObject obj = Instantiate(param.fx, transform.position, transform.rotation) as GameObject;
        // Parenting the pinata FX keeps it attached to the bait and removes it when the bait is
        // destroyed.
        obj.transform.parent = transform;
    }

    public void ExtraLoad(scr_MobilityBaitReflective param)
    {
        projectileReflector.SetActive(true);

        // ReceiveDamage only fires on reflections when the pinata power is also active; otherwise
        // the reflector just blocks.
        if (scr_PowerInfoManager.instance.mobility.baitPinata.IsActive)
        {
            projectileReflector.GetComponent<scr_PlayerShield>().reflectProjectile += ReceiveDamage;
        }        
        return;
    }

    /// <summary>
    /// Rasimov gets a chance-based life-essence drop; all other characters get _ManaPerHit mana
    /// pickups per hit. Each branch adds to its counter and refuses once the counter exceeds the
    /// per-second cap, e.g. cap 10 and 3 mana per hit: hits take the counter to 3, 6, 9, 12, then
    /// further hits are refused until Update drains it back to 10 or less.
    /// </summary>
    public void ReceiveDamage()
    {
        if(scr_GOList.Instance.GetCurrentAvatarScript().currentCharacter == CharacterEnum.Rasimov)
        {
            if (Random.value < _XpDropChance)
            {
                // The chance roll happens before the cap check, so a capped hit still consumes its
                // roll.
                if (_CurrentDroppedXp > _MaxXpPerSeconds)
                    return;

                LoF_AudioUtilities.PlaySFX_withCombatParam(LoF_AudioManager.Instance.loots.lootExplosionLarge, -1);
                ++_CurrentDroppedXp;
                scr_LootManager.instance.SpawnLoot(lootType.LifeEssence, transform.position, 0, 2);
            }
        }
        else
        {
            if (_CurrentDroppedMana > _MaxManaPerSecond)
                return;

            _CurrentDroppedMana += _ManaPerHit;
            // The large loot sound plays only when one hit yields more than the mini mana value.
            if (_ManaPerHit > 0 && _ManaPerHit > LoF_AudioManager.Instance.loots.miniManaValue)
                LoF_AudioUtilities.PlaySFX_withCombatParam(LoF_AudioManager.Instance.loots.lootExplosionLarge, -1);

            for (int i = 0; i < _ManaPerHit; ++i)
                scr_LootManager.instance.SpawnLoot(lootType.Mana, transform.position, 0, 2);
        }        

        return;
    }

	void Start ()
    {
        // Registering with scr_GOList lets other code find the bait; the pop FX matches the
        // explosive or normal variant.
        scr_GOList.Instance.SetBait(gameObject);
        scr_Pooler.instance.InstantiateFXFromPool(_Explosive ? popPrefabExplosive : popPrefabNormal,
                                                  transform.position, transform.rotation, null, 1.0f, false);
    }

    private void OnDestroy()
    {
        _analytic.SendEvent();
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.shadowwalks.baitExplosive, false);

        if (_WasDeleted)
            return;

        scr_GOList.Instance.DeleteBait(gameObject);
    }

    void Update ()
    {
        _Timer += Time.deltaTime;

        // AutoDestruct may be reached on later frames too, because Destroy only takes effect at
        // the end of the frame.
        if (_Timer > _Duration)
            AutoDestruct();

        // Draining at the cap rate means the counter falls back by the full cap each second,
        // reopening drops.
        if (_CurrentDroppedMana > 0)
            _CurrentDroppedMana -= Time.deltaTime * _MaxManaPerSecond;

        if (_CurrentDroppedXp > 0)
            _CurrentDroppedXp -= Time.deltaTime * _MaxXpPerSeconds;
    }
    
    public void AutoDestruct()
    {
        if (_Explosive)
            Explode();
        else
            scr_Pooler.instance.InstantiateFXFromPool(popPrefabNormal, transform.position, transform.rotation, null, 1.0f, false);

        scr_GOList.Instance.DeleteBait(gameObject);
        _WasDeleted = true;
        Destroy(gameObject);
    }

    void Explode()
    {
        scr_Pooler.instance.InstantiateFXFromPool(_ExplosionFXPrefab, transform.position, transform.rotation, null, 3.0f, false);

        // One HitData is shared by every enemy in the radius; the kill count is reset per
        // explosion.
        HitData param = new HitData(false, _Damage, _UsePushBack, _UseSpecialDeath, _UseExplosiveDeath, transform.position, _Pushback);
        List<scr_NmeMain> enemies = scr_GOList.Instance.GetNmesWithinRadius(transform.position, _Radius);

        _KillCount = 0;
        foreach(scr_NmeMain nme in enemies)
        {
            if (nme.ReceiveDamage(param) && nme.healthParameters.realHealth <= 0)
                ++_KillCount;
        }

        // KeepNew is the override mode passed for this per-power kill count.
        scr_StatsManager.Instance.SetStat("CreatureKilledWithOnePower_BaitExplosive", _KillCount, StatOverride.KeepNew);
    }

    void OnTriggerEnter(Collider other)
    {
        // Only baits loaded with absorbProjectile swallow enemy projectiles; others let them pass.
        if (!_AbsorbProjectile)
            return;

        if(other.tag == "projectile" && other.gameObject.layer == Layer.ProjectileEnemy)
        {
            Destroy(other.gameObject);
            return;
        }
    }
}
