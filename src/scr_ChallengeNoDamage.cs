/*
 * Fails as soon as the level's DamageTaken stat rises above its value at Init, so earlier damage
 * is ignored; lacking its own success test, it can only be won through EndRoom.
 */
using UnityEngine;

public class scr_ChallengeNoDamage : scr_Challenge
{
    public override string GetName()
    {
        return "NoDamage";
    }
    private int _StartingDamage;

    protected override void InternalInit()
    {
        base.InternalInit();

        _StartingDamage = scr_StatsManager.Instance.GetStat("DamageTaken", LoF.achievementPeriod.Level, LoF.CharacterEnum.All);
    }
    protected override bool CheckForFailure()
    {
        if(scr_StatsManager.Instance.GetStat("DamageTaken", LoF.achievementPeriod.Level, LoF.CharacterEnum.All) > _StartingDamage)
            return true;

        return false;
    }
}
