/*
 * Trigger volume that damages the avatar, enemies and destructibles, hurts bait clones and
 * destroys projectiles, choosing one effect per collider by tag. On enable it treats every
 * collider already overlapping as an entry, and an instant damager stops after that sweep. While
 * the avatar stays inside, Update damages it every frame until the optional duration ends. Damage
 * over time on enemies is a buff named after this object, removed on exit or disable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LoF;

public class scr_Damager : MonoBehaviour {

    public float impactHeight = 1.5f;

    [HideInInspector] public DifficultyInt damageToAvatar;

    public string damageName;
    public int damageToNme;
    public int damageToObstacle;
    public bool destroyProjectile;
	public bool relicDamage = false;

    // Next attacks are only usable if you can damage obstacles & enemies
    public bool useLastHit;
    public bool usePushback;
    public bool useExplosiveDeath;

    public bool instant;
    public bool damageOverTime;
    public float timeBetweenDamage;
    /// <summary>
    /// Set by DamageAvatar and cleared on exit or disable. While it is true, Update calls
    /// DamageAvatar again every frame.
    /// </summary>
    private bool _AvatarInDamager = false;
    private bool _Enabled = true;
    private bool _Timed = false;
    public float duration;
    private float _DurationTimer;

    public scr_Pushback pushback;

    public GameObject impactPrefab;
    public LoF_AudioItem impactSound;
    private scr_Avatar _avatar;

    /// <summary>
    /// Enemies given the damage-over-time buff, kept so OnDisable can remove it. An enemy that
    /// enters twice is listed twice.
    /// </summary>
    private List<scr_NmeMain> _AffectedNmes = new List<scr_NmeMain>();

    void Awake() {
        _avatar = scr_GOList.Instance.GetCurrentAvatarScript();
    }

    private void OnEnable() {
        _Enabled = true;
        // A duration of zero or less means the damager never times out.
        _Timed = duration > 0;
        _DurationTimer = 0f;

        Collider col = GetComponent<Collider>();

        // Other collider types keep a radius of 0. The sphere also ignores the collider's center
        // and scale.
        float radius = 0f;

        if (col is SphereCollider) {
            radius = (col as SphereCollider).radius;
        }

        if (col is CapsuleCollider) {
            radius = (col as CapsuleCollider).radius;
        }
        Collider[] colliders = Physics.OverlapSphere(transform.position, radius);
        foreach (Collider c in colliders) {
            OnTriggerEnter(c);
        }
        // From here on, OnTriggerEnter and Update return early, so an instant damager hits only
        // what the sweep found.
        if (instant) {
            _Enabled = false;
        }
    }

    void Update() {
        if (!_Enabled) {
            return;
        }

        // With a duration of 2, the avatar is damaged each frame for about two seconds after
        // enabling and then no more.
        if (_Timed && _DurationTimer > duration) {
            return;
        }

        _DurationTimer += Time.deltaTime;

        if (_AvatarInDamager) {
            DamageAvatar();
        }
    }

    private void OnDisable() {
        _Enabled = false;
        _AvatarInDamager = false;
        _avatar.IsInDamagingAura = false;

        for (int i = 0; i < _AffectedNmes.Count; i++) {
            if (_AffectedNmes[i] && !(_AffectedNmes[i].Equals(null))) {
                _AffectedNmes[i].RemoveBuff(name + "DoT");
            }
        }
        _AffectedNmes = new List<scr_NmeMain>();
    }

    private void DamageAvatar() {
        // ReceiveDamage reports whether the hit landed. The impact effect, raised by impactHeight
        // above the avatar, and the sound play only then.
        bool hasBeenHit = scr_GOList.Instance.GetCurrentAvatarScript().ReceiveDamage(damageToAvatar, damageName);
        if (hasBeenHit && impactPrefab) {
            Vector3 pos = scr_GOList.Instance.GetCurrentAvatarScript().transform.position + new Vector3(0.0f, impactHeight, 0.0f);
            scr_Pooler.instance.InstantiateFXFromPool(impactPrefab, pos, Quaternion.identity, null, 1f);
        }
        if(hasBeenHit && impactSound != null) {
            LoF_AudioUtilities.PlaySFX(impactSound, false);
        }
        _AvatarInDamager = true;
        _avatar.IsInDamagingAura = true;
    }

    private void DamageEnemy(scr_NmeMain nme) {
        if (!nme) {
            return;
        }

        if (damageOverTime) {
            // The buff name, this object's name plus DoT, is the key RemoveBuff uses on exit and
            // disable.
            nme.AddBuff(new Nme_BuffItem_DoT(name + "DoT", GetHitData(), timeBetweenDamage), false, false);
            _AffectedNmes.Add(nme);
        } else {
            nme.ReceiveDamage(GetHitData());
        }
    }

    void OnTriggerEnter(Collider other) {
        if (!_Enabled) {
            return;
        }
        // Branches are tried in order, so a collider gets at most one effect. Enemies count only
        // through their trigger colliders.
        if (other.isTrigger == true && damageToNme > 0 && other.CompareTag("nme")) {
            scr_NmeMain nme = other.GetComponent<scr_NmeMain>();
            DamageEnemy(nme);
        } else if (damageToObstacle > 0 && other.CompareTag("destructible")) {
            scr_DestructibleObjects obj = other.GetComponentInParent<scr_DestructibleObjects>();
            if (obj) {
                obj.ReceiveDamage(GetHitData(true));
            }
        } else if (damageToAvatar > 0 && other.CompareTag("Player")) {
            scr_Avatar avatar = other.GetComponent<scr_Avatar>();
            if (avatar) {
                DamageAvatar();
            } else {
                scr_BaitClone bait = other.GetComponent<scr_BaitClone>();
                if (bait) {
                    bait.ReceiveDamage();
                }
            }
        } else if (destroyProjectile && other.CompareTag("projectile")) {
            scr_Projectile proj = other.GetComponent<scr_Projectile>();
            if (!proj) {
                proj = other.transform.parent.GetComponent<scr_Projectile>();
            }
            if (proj) {
                Destroy(proj.gameObject);
            }
        }
    }

    void OnTriggerExit(Collider other) {
        // Exit is not gated by the enabled flag, so leaving still removes the buff or clears the
        // avatar flag after the damager has stopped.
        if (damageOverTime && other.isTrigger == true && damageToNme > 0 && other.CompareTag("nme")) {
            scr_NmeMain nme = other.GetComponent<scr_NmeMain>();
            if (nme) {
                nme.RemoveBuff(name + "DoT");
            }
        } else if (damageToAvatar > 0 && other.CompareTag("Player")) {
            _AvatarInDamager = false;
            _avatar.IsInDamagingAura = false;
        }
    }

    HitData GetHitData(bool obstacle = false) {
        return new HitData(relicDamage, obstacle ? damageToObstacle : damageToNme, usePushback, useLastHit, useExplosiveDeath, transform.position, pushback, damageName);
    }
}
