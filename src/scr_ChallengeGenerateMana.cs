/*
 * Wins once the mana spawned after Init reaches a goal set from the mean mana of every enemy
 * template in the room. It listens to manaSpawned from Init until its end. It has no failure test,
 * so it ends only by reaching the goal or through EndRoom.
 */
using UnityEngine;

public class scr_ChallengeGenerateMana : scr_Challenge
{
    public override string GetName()
    {
        return "ManaDrop";
    }

    private int _ManaCounter;
    private int _ManaGoal;
    
    protected override void InternalInit()
    {
        base.InternalInit();
        float totalMana = 0;
        foreach(scr_AggroCylinder ac in _Room.nmeManager.aggroZoneList)
        {
            foreach(scr_NmeMain nme in ac.nmeTemplates)
            {
                totalMana += scr_LootManager.instance.GetMeanLoot(nme.generalParameters.creatureType);
            }
        }
        // With 200 mean mana and 0.5 ± 0.1, the goal lands between 80 and 120, floored.
        totalMana *= scr_ChallengeData.instance.totalManaPercentNeeded + Random.Range(0, scr_ChallengeData.instance.randomPercentRange * 2) - scr_ChallengeData.instance.randomPercentRange;
        _ManaGoal = Mathf.FloorToInt(totalMana);

        _Panel.UpdateManaCounter(_ManaCounter, _ManaGoal);

        scr_LootManager.instance.manaSpawned += OnManaSpawn;
    }
    protected override void InternalEnd()
    {
        scr_LootManager.instance.manaSpawned -= OnManaSpawn;
        base.InternalEnd();
    }
    protected override bool CheckForSucess()
    {
        if(_ManaCounter >= _ManaGoal)
            return true;
        return false;
    }
    private void OnManaSpawn(int manaCount)
    {
        _ManaCounter += manaCount;

        _Panel.UpdateManaCounter(_ManaCounter, _ManaGoal);
    }
}
