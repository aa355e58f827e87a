/*
 * Damages the current avatar for as long as it stays inside this trigger, with damage chosen by
 * difficulty, and can remove itself after a set duration.
 */
using UnityEngine;
using System.Collections.Generic;

public class scr_Nme_HeartBleed : MonoBehaviour
{
    public bool useDuration;
    public float duration;
    
    [HideInInspector]public List<DifficultyToInt> damageByDiff;
    public LoF_AudioItem hitSfx;

    private float _DurationTimer;

    public int Damage
    {
        get
        {
            return DifficultyUtil.GetIntInList(damageByDiff, 1);
        }
    }
    void Update()
    {
        if (useDuration)
        {
            _DurationTimer += Time.deltaTime;
            if (_DurationTimer >= duration)
            {
                Destroy(gameObject);
            }
        }
    }
    void OnTriggerStay(Collider other)
    {
        // Runs each physics step while overlapping; the hit sound plays only when ReceiveDamage
        // returns true.
        if (other.tag == "Player")
        {
            scr_Avatar avatarScript = scr_GOList.Instance.GetCurrentAvatarScript();
            if (avatarScript.gameObject == other.gameObject)
            {
                if (scr_GOList.Instance.GetCurrentAvatarScript().ReceiveDamage(Damage, "Heart Bleed", null, gameObject))
                    LoF_AudioUtilities.PlaySFX(hitSfx, false);
            }
        }
    }
}
