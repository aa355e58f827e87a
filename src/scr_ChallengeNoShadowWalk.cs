/*
 * Fails as soon as the level's ChargeUsed_Mobility stat exceeds its value at Init, so charges used
 * earlier don't count; lacking its own success test, it can only be won through EndRoom.
 */
using UnityEngine;

public class scr_ChallengeNoShadowWalk : scr_Challenge
{
    public override string GetName()
    {
        return "Walk";
    }

    private int _StartingShadowWalkCount;

    protected override void InternalInit()
    {
        base.InternalInit();

        _StartingShadowWalkCount = scr_StatsManager.Instance.GetStat("ChargeUsed_Mobility", LoF.achievementPeriod.Level, LoF.CharacterEnum.All);
    }
    protected override bool CheckForFailure()
    {
        if(scr_StatsManager.Instance.GetStat("ChargeUsed_Mobility", LoF.achievementPeriod.Level, LoF.CharacterEnum.All) > _StartingShadowWalkCount)
            return true;

        return false;
    }
}
