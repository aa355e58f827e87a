/*
 * Drives a bubble tied to its owner enemy. It hops to random points near the avatar or the owner
 * and slows projectiles inside it. While the avatar is inside, it slows the avatar and starts a
 * sudden-death countdown. Leaving only flags the countdown for removal, which the next Update or
 * OnDisable carries out, so leaving and re-entering in one frame keeps the countdown. A link mesh
 * is stretched back to the owner each frame, and the bubble destroys itself when the owner dies or
 * is gone.
 */
using UnityEngine;
using System.Collections.Generic;

public class scr_nme33_Bubble : MonoBehaviour
{
    public float timeBeforeAvatarDead;
    private bool _AvatarSlowed;

    public scr_NmeMain owner;
    public float maxDistFromAvatar;
    [HideInInspector]
    public DifficultyFloat minDistanceBetweenOwnerAndAvatar;

    public float timeBetweenHop;
    public float bubbleSpeed;

    public float slowdownRatioProjectile = 0.2f;
    public float slowdownForAvatar = 0.5f;

    private List<scr_BasicAttackProjectile> _BasicProjs = new List<scr_BasicAttackProjectile>();
    private List<scr_Projectile> _Projs = new List<scr_Projectile>();

    private bool _RemoveSuddenDeath;

    private float _Timer;

    private Vector3 _Goal;
    private bool _Moving;
    private Vector3 _Direction;

    public GameObject linkToParent;
    public GameObject scalableLinkPart;

    private LoF_AudioItem _CountdownSound;
    private LoF_AudioItem _CountdownStopSound;

    /// <summary>
    /// Blocks AddSuddenDeath between OnDisable and the next OnEnable.
    /// </summary>
    private bool _Disabled;

    void OnEnable()
    {
        _Disabled = false;
        owner.onDie += SelfDestruct;
        _CountdownSound = owner.audioParams.specialAbilities1;
        _CountdownStopSound = owner.audioParams.specialAbilities2;
    }
    void Activate()
    {
        gameObject.SetActive(true);
    }
    void Deactivate()
    {
        gameObject.SetActive(false);
    }
    void SelfDestruct(scr_NmeMain nme, bool useless)
    {
        if(nme)
            nme.onDie -= SelfDestruct;
        Destroy(gameObject);
    }
    void OnDisable()
    {
        LoF_AudioUtilities.StopSFX(_CountdownSound, false);
        if (_AvatarSlowed)
        {
            RemoveSuddenDeath();
        }

        // Every projectile still inside gets its normal speed ratio back, and both lists start
        // empty.
        for (int i = 0; i < _BasicProjs.Count; i++)
        {
            _BasicProjs[i].slowDownRatio = 1f;
        }
        _BasicProjs = new List<scr_BasicAttackProjectile>();

        for (int i = 0; i < _Projs.Count; i++)
        {
            _Projs[i].slowdownRatio = 1f;
        }
        _Projs = new List<scr_Projectile>();

        if (_RemoveSuddenDeath)
        {
            RemoveSuddenDeath();
        }

        _Disabled = true;
    }
    void Update()
    {
        // With the owner destroyed, the bubble removes itself.
        if (!owner)
        {
            SelfDestruct(null, true);
            return;
        }

        if (_Moving)
        {
            Move();
        }
        else
        {
            _Timer += Time.deltaTime;
            // Hop cycle: wait timeBetweenHop seconds, pick a goal, move to it, then wait again.
            if (_Timer > timeBetweenHop)
            {
                StartMoving();
            }
        }

        if (_RemoveSuddenDeath)
        {
            RemoveSuddenDeath();
        }
    }
    void AddSuddenDeath()
    {
        if (_Disabled)
            return;

        // Re-entering cancels a pending removal and restarts the countdown sound; slow and sudden
        // death are applied only once until removed.
        _RemoveSuddenDeath = false;
        LoF_AudioUtilities.PlaySFX(_CountdownSound, false);
        if (_AvatarSlowed)
        {
            return;
        }

        _AvatarSlowed = true;
        scr_GOList.Instance.GetCurrentAvatarScript().SetSlow(slowdownForAvatar);
        scr_GOList.Instance.GetCurrentAvatarScript().AddSuddenDeath(scr_Avatar.SuddenDeath.AgingBubble, timeBeforeAvatarDead);
    }
    void RemoveSuddenDeath()
    {
        scr_GOList.Instance.GetCurrentAvatarScript().RemoveSlow(slowdownForAvatar);
        scr_GOList.Instance.GetCurrentAvatarScript().RemoveSuddenDeath(scr_Avatar.SuddenDeath.AgingBubble);

        _AvatarSlowed = false;
        _RemoveSuddenDeath = false;
    }
    void StartMoving()
    {
        //Loin, on prend la position de l'owner comme ref
        bool farFromOwner = (owner.tr.position - scr_GOList.Instance.GetAvatarOrBait(transform.position).transform.position).sqrMagnitude < minDistanceBetweenOwnerAndAvatar * minDistanceBetweenOwnerAndAvatar;

        //La on calcul la destination du saut ;
        float randomAngle = Random.Range(0, 360);
        // The random angle is an int from 0 to 359; the offset is a forward vector of random
        // length up to maxDistFromAvatar, rotated by that angle around Y.
        float randomDistance = Random.Range(0, maxDistFromAvatar);
        Vector3 randomOffset = Quaternion.Euler(0, randomAngle, 0) * new Vector3(0, 0, randomDistance);
        // The goal centers on the avatar or bait when the owner is within
        // minDistanceBetweenOwnerAndAvatar of it, otherwise on the owner, and keeps the bubble's
        // height.
        _Goal = (farFromOwner ? scr_GOList.Instance.GetAvatarOrBait(transform.position).transform.position : owner.tr.position) + randomOffset;
        _Goal.y = transform.position.y;

        _Direction = (_Goal - transform.position);
        _Direction = _Direction.normalized;

        _Moving = true;
    }
    void Move()
    {
        Vector3 dirToGoal = _Goal - transform.position;
        float dist = dirToGoal.magnitude;
        // Moves bubbleSpeed per second along the fixed direction and snaps to the goal once it is
        // within one step. Example: speed 4 at 0.02 s per frame moves 0.08 units, so a goal 0.05
        // away is snapped to.
        if (dist > bubbleSpeed * Time.deltaTime)
        {
            transform.position += _Direction * bubbleSpeed * Time.deltaTime;
        }
        else
        {
            transform.position = _Goal;
            _Moving = false;
            _Timer = 0;
        }
    }
    void LateUpdate()
    {
        // The link is turned to face away from the owner, in the link's horizontal plane.
        Vector3 parentPos = owner.tr.position;
        parentPos.y = linkToParent.transform.position.y;
        Vector3 dirToParent = parentPos - linkToParent.transform.position;

        linkToParent.transform.forward = -dirToParent;

        Vector3 scaleLinkDir = (parentPos - scalableLinkPart.transform.position);
        float sqrDist = dirToParent.sqrMagnitude;
        float scaleZ;
        // The stretch is zero when the owner is nearer the link than the scalable part is;
        // otherwise it equals the distance from the scalable part to the owner. Example: part 1
        // unit out, owner 4 units away along the same line gives a scale of 3.
        if (sqrDist < (scalableLinkPart.transform.position - linkToParent.transform.position).sqrMagnitude)
            scaleZ = 0;
        else
            scaleZ = scaleLinkDir.magnitude;

        scalableLinkPart.transform.localScale = new Vector3(1, 1, scaleZ);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("projectile"))
        {
            scr_BasicAttackProjectile basicProj = other.GetComponentInParent<scr_BasicAttackProjectile>();
            if (basicProj)
            {
                // Basic projectiles get the ratio set directly; other projectiles are slowed only
                // when of the Normal type.
                basicProj.slowDownRatio = slowdownRatioProjectile;
                _BasicProjs.Add(basicProj);
            }
            else
            {
                scr_Projectile proj = other.GetComponentInParent<scr_Projectile>();
                if (proj && proj.projType == enm_ProjectileType.Normal)
                {
                    proj.Slowdown(slowdownRatioProjectile);
                    _Projs.Add(proj);
                }
            }
        }
        else if (other.CompareTag("Player"))
        {
            if (other.gameObject != scr_GOList.Instance.GetCurrentAvatar())
                return;
            AddSuddenDeath();
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("projectile"))
        {
            scr_BasicAttackProjectile basicProj = other.GetComponentInParent<scr_BasicAttackProjectile>();
            if (basicProj)
            {
                basicProj.slowDownRatio = 1;
                _BasicProjs.Remove(basicProj);
            }
            else
            {
                scr_Projectile proj = other.GetComponentInParent<scr_Projectile>();
                if (proj && proj.projType == enm_ProjectileType.Normal)
                {
                    proj.Slowdown(slowdownRatioProjectile);
                    _Projs.Remove(proj);
                }
            }
        }
        else if (other.CompareTag("Player"))
        {
            if (other.gameObject != scr_GOList.Instance.GetCurrentAvatar())
                return;
            LoF_AudioUtilities.StopSFX(_CountdownSound, false);
            LoF_AudioUtilities.PlaySFX(_CountdownStopSound, false);
            // The countdown sound is swapped for the stop sound at once; slow and sudden death
            // stay until the flag is handled.
            _RemoveSuddenDeath = true;
        }
    }
}
