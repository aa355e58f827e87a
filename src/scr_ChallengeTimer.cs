/*
 * Countdown challenge: the clock drops by frame time and fails at zero or below. Each aggro zone
 * activation, and each kill of an enemy spawned in those zones, adds seconds from
 * scr_ChallengeData. Spawned enemies are hooked through nmeSpawned so their deaths reach
 * OnNmeDeath. Success comes only through EndRoom, which also records the whole seconds left.
 */
using UnityEngine;

public class scr_ChallengeTimer : scr_Challenge
{
    public override string GetName()
    {
        return "Timer";
    }
    private float _Timer;
    private int _AggroCount;
    protected override void InternalInit()
    {
        base.InternalInit();
        _Timer = scr_ChallengeData.instance.secForFirstAggro;
        _Timer += Random.Range(-scr_ChallengeData.instance.randomTimeRange, scr_ChallengeData.instance.randomTimeRange);
        for(int i = 0; i < _Room.nmeManager.aggroZoneList.Count; i++)
        {
            _Room.nmeManager.aggroZoneList[i].nmeSpawned += OnSpawnNme;
            _Room.nmeManager.aggroZoneList[i].onActivation += OnAggroActivation;
        }
        _Panel.InitTimer(_Timer);
        
    }
    protected override void InternalUpdate()
    {
        if(ended)
            return;
        // Checks run before the decrement, so a clock that crosses zero fails on the next frame.
        base.InternalUpdate();

        _Panel.UpdateTimer(_Timer);

        _Timer -= Time.deltaTime;

        _Panel.UpdateTimer(_Timer);
    }
    protected override bool CheckForFailure()
    {
        if(_Timer <= 0)
            return true;
        return false;
    }
    void OnAggroActivation()
    {
        _Timer += scr_ChallengeData.instance.secPerAggroAfter;
        _Panel.UpdateTimer(_Timer);
    }
    void OnSpawnNme(scr_NmeMain nme)
    {
        nme.onDie += OnNmeDeath;
    }
    void OnNmeDeath(scr_NmeMain nme, bool lastHit)
    {
        switch(nme.generalParameters.creatureType)
        {
            case LoF.creatureTypeEnum.grunt:
                _Timer += scr_ChallengeData.instance.secPerGrunts;
                break;
            case LoF.creatureTypeEnum.soldier:
                _Timer += scr_ChallengeData.instance.secPerSoldier;
                break;
            case LoF.creatureTypeEnum.sergeant:
                _Timer += scr_ChallengeData.instance.secPerSergeant;
                break;
            default:
                // Other creature types add no time.
                Debug.LogError("Challenge Timer : creature type not valid : " + nme.generalParameters.creatureType);
                break;
        }
    }
    protected override void InternalEnd()
    {
        if(success)
        {
            // Floored: 7.9 s left is stored as 7.
            scr_StatsManager.Instance.SetStat("ChallengeTimerTimeLeft", Mathf.FloorToInt(_Timer), StatOverride.KeepNew);
        }
        base.InternalEnd();
    }
}
