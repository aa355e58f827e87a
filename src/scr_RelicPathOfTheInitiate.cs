/*
 * Lays a flame trail between the two tapped points. From tierForDouble it adds a second trail of
 * equal length that crosses the first at its midpoint. Each spawned flame is kept in _Flames so
 * the next cast or Reset can clear it. Each flame takes its settings from this relic through the
 * tier getters and reports its total damage back through a callback. The looping sound starts with
 * each cast unless it is already playing, and Reset stops it.
 */
using UnityEngine;
using System.Collections.Generic;
using LoF;
using FMODUnity;
using FMOD.Studio;

[System.Serializable]
public class scr_RelicPathOfTheInitiate : scr_RelicWall 
{
    public GameObject flamePrefab;
    public GameObject flamePrefabTier2;

    public GameObject nmeOnFireFX;

    public int flameDamageTier1;
    public int flameDamageTier2;
    public int flameDamageTier3;

    public float damageTickFrequency;

    public float durationTier1;
    public float durationTier2;
    public float durationTier3;
    public float flameUpSpeed;

    public int tierForPersistance;
    public float persistanceTime;
    public int persistanceDamagePerTick;
    public float persistanceTickRate;

    public int tierForDouble;

    /// <summary>
    /// Flames from the latest cast; emptied before each new cast.
    /// </summary>
    List<GameObject> _Flames = new List<GameObject>();

    public override void Shoot()
    {
        base.Shoot();
        Reset();
        RemoveOldTrail();
        SpawnTrail(_InputManager.TargetList[0], _InputManager.TargetList[1]);
        if(tier >= tierForDouble)
        {
            // Rotates the half-segment 90 degrees in the XZ plane. Targets (0,0,0) and (4,0,0)
            // give center (2,0,0) and diff (-2,0,0), which turns to (0,0,2), so the second trail
            // runs from (2,0,2) to (2,0,-2).
            Vector3 center = (_InputManager.TargetList[0] + _InputManager.TargetList[1]) * 0.5f;
            Vector3 diff = _InputManager.TargetList[0] - center;
            float temp = diff.x;
            diff.x = diff.z;
            diff.z = -temp;
            SpawnTrail(center + diff, center - diff);
        }
        StartSound();
    }

    public override void Reset()
    {
        RemoveOldTrail();
        StopSound();
    }

    public static void StartSound()
    {
        PLAYBACK_STATE pbs = PLAYBACK_STATE.STOPPED;
        // If the instance exists but its state can't be read, nothing plays; without an instance,
        // pbs stays STOPPED and the sound starts.
        if (LoF_AudioManager.Instance.powers.glyphs.pathOfInitiate.eventInstance != null && LoF_AudioManager.Instance.powers.glyphs.pathOfInitiate.eventInstance.getPlaybackState(out pbs) != FMOD.RESULT.OK)
        {
            return;
        }

        if (pbs != PLAYBACK_STATE.PLAYING)
        {
            LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.glyphs.pathOfInitiate, false);
        }
    }

    public static void StopSound()
    {
        LoF_AudioUtilities.StopSFX(LoF_AudioManager.Instance.powers.glyphs.pathOfInitiate, false);
    }

    void RemoveOldTrail()
    {
        while (_Flames.Count > 0)
        {
            // Entries whose objects are already destroyed are dropped without a Destroy call.
            if (_Flames[0] && !_Flames[0].Equals(null))
            {
                MonoBehaviour.Destroy(_Flames[0]);
            }
            _Flames.RemoveAt(0);
        }
    }

    private void SpawnTrail(Vector3 start, Vector3 end)
    {
        GameObject go = MonoBehaviour.Instantiate(GetFlamePrefab(), start, Quaternion.identity) as GameObject;
        // Turns the flame so its forward axis runs from start to end.
        go.transform.forward = end - start;
        scr_PathOfInitiate pi = go.GetComponent<scr_PathOfInitiate>();
        pi.DataLoad(this);
        pi.endCallback = delegate(scr_PathOfInitiate callbackPathOfInitiate)
        {
            scr_PowerAnalytic analytic = new scr_PowerAnalytic(this);
            // Each flame reports on its own, so a doubled cast sends two events.
            analytic.totalDamage = callbackPathOfInitiate.TotalDamage;
            analytic.SendEvent();
        };

        _Flames.Add(go);
    }

    public GameObject GetFlamePrefab()
    {
        // Tier 1 and any tier outside 2 to 3 use the base prefab; tiers 2 and 3 share one prefab.
        switch (tier)
        {
            default:
                return flamePrefab;
            case 2:
            case 3:
                return flamePrefabTier2;
        }
    }

    public float GetFlameDamage()
    {
        switch (tier)
        {
            default:
                // Example: 20 base damage at a 1.5 ratio gives 30.
                return flameDamageTier1 * _Avatar.RelicDamageRatio;
            case 2:
                return flameDamageTier2 * _Avatar.RelicDamageRatio;
            case 3:
                return flameDamageTier3 * _Avatar.RelicDamageRatio;
        }
    }

    public float GetDuration()
    {
        switch (tier)
        {
            default:
                return durationTier1;
            case 2:
                return durationTier2;
            case 3:
                return durationTier3;
        }
    }
}
