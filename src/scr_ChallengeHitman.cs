/*
 * Marks the first randomly spawned enemy of the room's single aggro zone as the target. It fails
 * when a kill happens while the target is missing or dead, before the zone's kill total is
 * reached. With no success test of its own, it succeeds only through EndRoom.
 */
using UnityEngine;

public class scr_ChallengeHitman : scr_Challenge
{
    public override string GetName()
    {
        return "MarkedMan";
    }

    private int _StartingDeath;
    private int _NumberOfEnnemies;
    bool _TargetFound;

    private scr_NmeMain _Target;
    protected override void InternalInit()
    {
        base.InternalInit();

        _StartingDeath = scr_StatsManager.Instance.GetStat("AnyCreatureKilled", LoF.achievementPeriod.Level, LoF.CharacterEnum.All);
        if(_Room.nmeManager.aggroZoneList.Count > 1)
            Debug.LogError("Trying to use Hitman Challenge on a room with more than 1 aggrozone");
        _NumberOfEnnemies = _Room.nmeManager.aggroZoneList[0].nmeListToSpawn.Count;

        _Room.nmeManager.aggroZoneList[0].randomNmeSpawned += OnSpawnRandomNME;
    }
    protected override bool CheckForFailure()
    {
        // With 5 to spawn and 12 kills at Init: killing the target first gives 13, under 17, so it
        // fails; killing the other four first and the target last reaches 17, which does not fail.
        if(scr_StatsManager.Instance.GetStat("AnyCreatureKilled", LoF.achievementPeriod.Level, LoF.CharacterEnum.All) > _StartingDeath)
        {
            if(_Target == null || _Target.Dead)
            {
                if(scr_StatsManager.Instance.GetStat("AnyCreatureKilled", LoF.achievementPeriod.Level, LoF.CharacterEnum.All) < _StartingDeath + _NumberOfEnnemies)
                    return true;
            }
        }

        return false;
    }
    private void OnSpawnRandomNME(scr_NmeMain nme)
    {
        if(ended)
            return;
        if(_Target)
            return;
        _Target = nme;
        nme.AddBuff(new Nme_BuffItem_AddPrefabMarker("ChallengeTarget", scr_ChallengeData.instance.targetFxPrefab, 0), false, false);
        nme.marked = true;
        RemoveDelegates();
    }
    void RemoveDelegates()
    {
        foreach(scr_AggroCylinder ac in _Room.nmeManager.aggroZoneList)
        {
            ac.randomNmeSpawned -= OnSpawnRandomNME;
        }

    }
}
