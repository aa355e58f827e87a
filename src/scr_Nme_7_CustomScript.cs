/*
 * Manages one enemy's equipment: a gun or a melee weapon, plus an optional shield. When the enemy
 * loses its shield it plays a disarm animation, and in version V1 it loses the gun. On death every
 * item still equipped is detached and thrown off with an explosion force. The Tuto version also
 * runs a brief random animator speed at start and feeds thrown items to the controls tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LoF;

public class scr_Nme_7_CustomScript : MonoBehaviour
{
    public nmeVersionEnum enemyVersion;

    public GameObject meleeWeapon;

    public GameObject gun;
    public GameObject shield;

    public Material disarmedMaterial;

    public float disarmementDelay = 1;
    public float disarmementForce = 200.0f;
    public float disarmementRadius = 2.5f;
    public float disarmementUpwardForce = 0.25f;

    public float stunForMiniBoss = 5.0f;

    public float pushbackForce;
    public int pushbackDuration;

    private scr_NmeMain nmeScript = null;
    private Transform _Tr;

    /// <summary>
    /// _Disarmed makes the unshielded disarm happen once; _DeathProcessed does the same for the
    /// death throw.
    /// </summary>
    private bool _Disarmed;
    private bool _DeathProcessed;

    /// <summary>
    /// These flags decide which items DeathDisarmement throws; Update clears them for items lost to
    /// the disarm.
    /// </summary>
    private bool _MeleeWeaponEquiped;
    private bool _GunEquiped;
    private bool _ShieldEquiped;

    void Awake()
    {
        nmeScript = GetComponent<scr_NmeMain>();
        _Tr = transform;
    }
    void Start()
    {
        if (gun)
        {
            gun.SetActive(true);
            _GunEquiped = true;
        }
        if (shield)
        {
            shield.SetActive(true);
            _ShieldEquiped = true;
        }
        if (meleeWeapon)
        {
            // The melee weapon is shown only when no gun was equipped.
            meleeWeapon.SetActive(!_GunEquiped);
            _MeleeWeaponEquiped = !_GunEquiped;
        }

        if (enemyVersion == nmeVersionEnum.Tuto)
        {
            StartCoroutine(RandomizeAnimator());
        }
    }
    IEnumerator RandomizeAnimator()
    {
        // Int overload, so the speed is a whole number from 2 to 19 for 0.2 to 0.8 seconds, then
        // settles near 1.
        nmeScript.myAnimator.speed = (float)Random.Range(2, 20);
        yield return new WaitForSeconds(Random.Range(0.2f, 0.8f));
        nmeScript.myAnimator.speed = Random.Range(0.9f, 1.1f);
    }

    void Update()
    {
        if (!nmeScript.initialized)
            return;

        // On the first dead frame the throw starts and the switch below still runs, but its
        // conditions require a live enemy.
        if (nmeScript.Dead)
        {
            if (_DeathProcessed)
                return;
            StartCoroutine(DeathDisarmement());
            _DeathProcessed = true;
        }

        switch (enemyVersion)
        {
            case nmeVersionEnum.V1:
                if (!nmeScript.GetShielded() && !_Disarmed && !nmeScript.Dead)
                {
                    List<GameObject> toDisarm = new List<GameObject>();
                    Disarm(toDisarm);

                    // V1 drops both shield and gun flags, so death throws only the melee weapon if
                    // equipped; Tuto drops only the shield.
                    _ShieldEquiped = false;
                    _GunEquiped = false;
                }
                break;
            case nmeVersionEnum.Tuto:
                if (!nmeScript.GetShielded() && !_Disarmed && !nmeScript.Dead)
                {
                    List<GameObject> toDisarm = new List<GameObject>();
                    Disarm(toDisarm);

                    _ShieldEquiped = false;
                }
                break;
        }
    }

    IEnumerator DeathDisarmement()
    {
        // Waits for the end of the frame before reactivating and throwing the items.
        yield return new WaitForEndOfFrame();

        List<GameObject> toBlow = new List<GameObject>();
        if (_ShieldEquiped)
        {
            MakeObjectActive(shield);
            toBlow.Add(shield);
        }
        if (_GunEquiped)
        {
            MakeObjectActive(gun);
            toBlow.Add(gun);

            if (scr_GameManager.Instance.inTutorial == InTutorialEnum.ControlsTutorial && enemyVersion == nmeVersionEnum.Tuto)
                scr_TutorialManager.Instance.phase5Shield.Add(gun);
        }
        if (_MeleeWeaponEquiped)
        {
            MakeObjectActive(meleeWeapon);
            toBlow.Add(meleeWeapon);
        }

        for (int i = 0; i < toBlow.Count; i++)
        {
            StartCoroutine(DisarmementBlow(toBlow[i], false));
        }
    }

    private void Disarm(List<GameObject> toDisarm)
    {
        if (nmeScript.Dead)
            return;

        nmeScript.SetInterrupted(true);
        nmeScript.EndLastBehavior();

        StartCoroutine(nmeScript.ChangeAnimationCo("Disarm"));
 
        for (int i = 0; i < toDisarm.Count; i++)
        {
            StartCoroutine(DisarmementBlow(toDisarm[i], true));
            if (enemyVersion == nmeVersionEnum.Tuto)
            {
                if (scr_GameManager.Instance.inTutorial == InTutorialEnum.ControlsTutorial)
                {
                    scr_TutorialManager.Instance.phase5Shield.Add(toDisarm[i]);
                }
            }
        }

        _Disarmed = true;

        scr_StatsManager.Instance.AddStat("CopsDisarmed", 1);
    }
    IEnumerator DisarmementBlow(GameObject go, bool withDelay)
    {
        // Disarm throws wait disarmementDelay; death throws wait a fixed 0.02 seconds.
        yield return new WaitForSeconds(withDelay ? disarmementDelay : 0.02f);

        // The explosion origin is 0.75 units above the enemy, sampled after the wait.
        Vector3 blowPos = _Tr.position;
        blowPos.y += 0.75f;

        // The item may have been destroyed during the wait.
        if (!go || go.Equals(null))
            yield break;

        Renderer rend = go.GetComponentInChildren<MeshRenderer>();
        rend.material = disarmedMaterial;

        // Reparenting to the enemy's parent lets the item fall free of the enemy's body.
        go.transform.parent = transform.parent;
        go.GetComponent<Collider>().isTrigger = false;

        Rigidbody rigid = go.GetComponent<Rigidbody>();
        rigid.useGravity = true;
        rigid.isKinematic = false;
        rigid.AddExplosionForce(disarmementForce, blowPos, disarmementRadius, disarmementUpwardForce);

        // A living enemy's renderer cache is refreshed once the item has left its hierarchy.
        if (!nmeScript.Dead)
            nmeScript.CacheRenderers();
    }

    private void MakeObjectActive(GameObject go)
    {
        if (!go || go.Equals(null))
            return;

        go.SetActive(true);
        Renderer rend = go.GetComponent<Renderer>();
        if (rend) rend.enabled = true;
        // Moved to the Ragdoll layer before being thrown.
        go.layer = Layer.Ragdoll;
    }

    void AnimDisarmToOff()
    {
        nmeScript.myAnimator.SetBool("Disarm", false);
        nmeScript.myAnimator.SetBool("HasShield", false);
    }
    public void EquipMeleeWeapon()
    {
        if (nmeScript.Dead)
            return;
        // Only a living V1 enemy that has no melee weapon equipped takes one.
        if (enemyVersion != nmeVersionEnum.V1)
            return;
        if (_MeleeWeaponEquiped)
            return;

        meleeWeapon.SetActive(true);
        _MeleeWeaponEquiped = true;
    }

    private void BashAvatar()
    {
        // The pushback applies only when the current behavior targets the current avatar.
        if (nmeScript.currentBehavior.GetTarget() == scr_GOList.Instance.GetCurrentAvatar())
        {
            StartCoroutine(scr_GOList.Instance.GetCurrentAvatarScript().AvatarPushBack(_Tr.position, pushbackForce, pushbackDuration));
        }
    }
}
