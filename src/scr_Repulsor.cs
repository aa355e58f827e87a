/*
 * Pushes projectiles away from this object while they are inside its trigger. OnTriggerEnter
 * records enemy projectiles and ally projectiles, with _AllProjs holding each tracked GameObject
 * once, and OnTriggerExit removes them. Update drops destroyed or inactive entries and applies a
 * distance-scaled push to the rest. Disabling forgets every tracked projectile.
 */
using UnityEngine;
using System.Collections.Generic;

public class scr_Repulsor : MonoBehaviour {

    List<scr_BasicAttackProjectile> _BasicProjs = new List<scr_BasicAttackProjectile>();
    List<scr_Projectile> _Projs = new List<scr_Projectile>();
    List<GameObject> _AllProjs = new List<GameObject>();//pour éviter les bugs

    public bool affectNme;
    public bool affectPlayer;

    public float nmeForce = 50f;
    public float playerForce = 200f;
    public float basicAttackForce = 1500f;

    public float maxDist;
    public AnimationCurve forceOverDist;

    public LoF_AudioItem repulsionSound;

    void OnDisable()
    {
        // Replaces all three lists, so nothing tracked before disabling is pushed after it is
        // enabled again.
        _BasicProjs = new List<scr_BasicAttackProjectile>();
        _Projs = new List<scr_Projectile>();
        _AllProjs = new List<GameObject>();
    }

	// Update is called once per frame
	void Update () {
        // The loops run backwards so that RemoveAt does not skip the next entry.
        for (int i = _AllProjs.Count - 1; i >= 0; i--)
        {
            if (_AllProjs[i] == null || !_AllProjs[i].gameObject.activeSelf)
                _AllProjs.RemoveAt(i);
        }

        for (int i = _BasicProjs.Count - 1; i >= 0; i--)
        {
            if (_BasicProjs[i] == null || !_BasicProjs[i].gameObject.activeSelf)
                _BasicProjs.RemoveAt(i);
            else
            {
                scr_BasicAttackProjectile proj = _BasicProjs[i];
                Vector3 dir = proj.tr.position - transform.position;
                float magnitude = dir.magnitude;
                dir = dir / magnitude;

                // The curve input is 1 at the centre and 0 at maxDist, and Lerp clamps the curve's
                // result to 0..1. Example: with maxDist 10, a distance of 2.5 reads the curve at
                // 0.75; a curve value of 0.75 gives 1125 with the default 1500, then scaled by
                // deltaTime.
                float force = Mathf.Lerp(0f, 1f, forceOverDist.Evaluate(1f - (magnitude / maxDist))) * basicAttackForce;

                proj.Affect( (dir * force) * Time.deltaTime);
            }
        }

        for (int i = _Projs.Count - 1; i >= 0; i--)
        {
            if (_Projs[i] == null || !_Projs[i].gameObject.activeSelf)
                _Projs.RemoveAt(i);
            else
            {
                scr_Projectile proj = _Projs[i];
                Vector3 dir = proj.tr.position - transform.position;
                float magnitude = dir.magnitude;
                dir = dir / magnitude;

                // Player-type projectiles use playerForce and every other type uses nmeForce.
                float force = Mathf.Lerp(0f, 1f, forceOverDist.Evaluate(1f - (magnitude / maxDist))) * ( proj.projType == enm_ProjectileType.Player ? playerForce : nmeForce );

                proj.Affect((dir * force) * Time.deltaTime);
            }
        }
	}

    void OnTriggerEnter(Collider projectile)
    {
        if(affectNme && projectile.gameObject.layer == LoF.Layer.ProjectileEnemy)
        {
            // The collider may be on a child, so the scr_Projectile is looked up through the
            // parents; its own GameObject is what gets tracked and checked for duplicates.
            if (_AllProjs.Contains(projectile.gameObject))
                return;

            scr_Projectile proj = projectile.GetComponentInParent<scr_Projectile>();
            if ((bool)proj && !_AllProjs.Contains(proj.gameObject))
            {
                _AllProjs.Add(proj.gameObject);
                _Projs.Add(proj);
                LoF_AudioUtilities.PlaySFX(repulsionSound);
            }
        }
        else if(affectPlayer && projectile.gameObject.layer == LoF.Layer.ProjectileAlly)
        {
            if (_AllProjs.Contains(projectile.gameObject))
                return;

            scr_BasicAttackProjectile proj = projectile.GetComponent<scr_BasicAttackProjectile>();
            // BigMo basic attacks, and objects without a basic-attack component, go to the generic
            // scr_Projectile list instead.
            if((bool)proj && !(proj is scr_BasicAttackProjectile_BigMo))
            {
                _AllProjs.Add(proj.gameObject);
                _BasicProjs.Add(proj);
                LoF_AudioUtilities.PlaySFX(repulsionSound);
            }
            else
            {
                scr_Projectile proj2 = projectile.GetComponent<scr_Projectile>();
                if ((bool)proj2)
                {
                    _AllProjs.Add(proj2.gameObject);
                    _Projs.Add(proj2);
                    LoF_AudioUtilities.PlaySFX(repulsionSound);
                }
            }
        }
    }

    void OnTriggerExit(Collider projectile)
    {
        GameObject obj = projectile.gameObject;
        // An untracked collider is mapped to its parent projectile's object, matching how
        // OnTriggerEnter recorded enemy projectiles.
        if (!_AllProjs.Contains(obj))
        {
            scr_Projectile parentProj = projectile.GetComponentInParent<scr_Projectile>();
            if ((bool)parentProj)
                obj = parentProj.gameObject;
        }

        bool contain = false;
        for(int i = 0; i < _AllProjs.Count; i++)
        {
            if(_AllProjs[i] == obj)
            {
                _AllProjs.RemoveAt(i);
                contain = true;
                break;
            }
        }

        // Only objects found in _AllProjs are searched for in the typed lists, and each is removed
        // from the first list that holds it.
        if (!contain)
            return;

        for(int i = 0; i < _Projs.Count; i++)
        {
            if(_Projs[i].gameObject == obj)
            {
                _Projs.RemoveAt(i);
                return;
            }
        }

        for (int i = 0; i < _BasicProjs.Count; i++)
        {
            if (_BasicProjs[i].gameObject == obj)
            {
                _BasicProjs.RemoveAt(i);
                return;
            }
        }
    }
}
