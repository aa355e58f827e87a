/*
 * Moves a chain head from its spawn point onto a target enemy and keeps it there, facing the
 * avatar and refreshing the chain body each frame. The chain lives until its duration ends, the
 * target dies or loses its Chain buff, or an optional maximum distance to the avatar is exceeded.
 * DataLoad needs target assigned first and must run before Start, since Start schedules
 * destruction from duration. OnDestroy removes the target's Chain buff.
 */
using UnityEngine;

public class scr_ChainHead : MonoBehaviour
{
    public GameObject body;
    scr_ChainBody _BodyScript;
    public LoF.projectileOwnerType owner;
    public scr_NmeMain target;
    scr_Avatar _Avatar;
    public float duration;

    public float height = 1;

    bool _useMaxDistance = false;
    float _maxDistance;

    public Transform tr { get; set; }

    float _StartTime;
    float _AttachEndTime;
    float _ReverseTimeRatio;
    Vector3 _StartPos;
    bool _IsImpact = true;

    void Awake ()
    {
        tr = transform;
    }

    void Start ()
    {
        _Avatar = scr_GOList.Instance.GetCurrentAvatarScript();

        _BodyScript = GetComponentInChildren<scr_ChainBody>();

        Destroy(gameObject, duration);
    }

    void Update ()
    {
        // The Equals(null) check also catches destroyed Unity objects whose reference is not yet
        // null.
        if (target == null || target.Equals(null) || target.Dead || target.GetBuff("Chain") == null)
        {
            Destroy(gameObject);
            return;
        }

        if(_useMaxDistance && Vector3.Distance(_Avatar.tr.position, target.tr.position) > _maxDistance)
        {
            Destroy(gameObject);
            return;
        }

        Vector3 p = target.generalParameters.toAim.transform.position;
        // The head is held at a fixed height rather than at the target's own height.
        p.y = height;
        // Unscaled time keeps the attach travel independent of time scale.
        if (Time.unscaledTime > _AttachEndTime)
        {
            tr.position = p;

            if (_IsImpact)
            {
                // The impact sound plays only on the first frame after attaching.
                _IsImpact = false;
                LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.glyphs.chainsImpact, false);
            }
        }
        else
        {
            // Multiplying elapsed time by 1/attachDuration maps the travel to 0..1, e.g. 6 units
            // at speed 12 gives 0.5 s and a ratio of 2.
            tr.position = Vector3.Lerp(_StartPos, p, (Time.unscaledTime - _StartTime) * _ReverseTimeRatio);
        }

        Vector3 toPlayer = _Avatar.tr.position - tr.position;
        // Flattening y keeps the chain's rotation horizontal toward the avatar.
        toPlayer.y = 0;
        tr.rotation = Quaternion.LookRotation(toPlayer);
        _BodyScript.UpdateTransform();
    }

    public void DataLoad(scr_RelicChains relic)
    {
        duration = relic.GetDuration();
        _StartTime = Time.unscaledTime;
        _StartPos = tr.position;
        float attachDuration = (target.tr.position - tr.position).magnitude / relic.attachSpeed;
        _AttachEndTime = _StartTime + attachDuration;
        _ReverseTimeRatio = 1.0f / attachDuration;
    }

    /// <summary>
    /// Same attach setup as the relic version, with an explicit duration and speed, plus a maximum
    /// distance to the avatar that ends the chain.
    /// </summary>
    public void DataLoad(float dur, float speed, float maxDistance)
    {
        duration = dur;
        _StartTime = Time.unscaledTime;
        _StartPos = tr.position;
        float attachDuration = (target.tr.position - tr.position).magnitude / speed;
        _AttachEndTime = _StartTime + attachDuration;
        _ReverseTimeRatio = 1.0f / attachDuration;

        _useMaxDistance = true;
        _maxDistance = maxDistance;
    }

    void OnDestroy()
    {
        if (target != null)
            target.RemoveBuff("Chain");
    }
}
