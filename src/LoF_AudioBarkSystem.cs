/*
 * Plays a bark from the enemy closest to the current avatar at random intervals between
 * minBarkDelay and maxBarkDelay, counting time only while scr_GOList.Instance.nmes is non-empty.
 * Init picks the first delay, and Process must run each frame to advance the timer.
 */
using UnityEngine;

[System.Serializable]
public class LoF_AudioBarkSystem
{
    public float minBarkDelay;
    public float maxBarkDelay;

    private float _RealBarkDelay;
    private float _BarkingTimer;

    public void Init()
    {
        _RealBarkDelay = GiveMeNewBarkDelay();
    }

    public void Process()
    {
        // With no enemies the timer keeps its value and does not reset.
        if (scr_GOList.Instance && scr_GOList.Instance.nmes.Count > 0)
        {
            _BarkingTimer += Time.deltaTime;

            if (_BarkingTimer > _RealBarkDelay)
            {
                PlayBark();

                _BarkingTimer = 0f;

                _RealBarkDelay = GiveMeNewBarkDelay();
            }
        }
    }

    float GiveMeNewBarkDelay()
    {
        return Random.Range(minBarkDelay, maxBarkDelay);
    }

    void PlayBark()
    {
        scr_NmeMain closestNme = scr_ResourceManager.Instance.GetClosestNme(scr_GOList.Instance.GetCurrentAvatarScript().tr.position);

        if (closestNme == null || closestNme.Equals(null))
        {
            Debug.LogError("ERROR 91 : Cannot find NME to bark with");
            return;
        }	

        LoF_AudioUtilities.PlaySFX(closestNme.audioParams.bark);
    }
}
