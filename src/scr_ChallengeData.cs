/*
 * Scene-wide inspector tuning for challenges and room modifiers, reached through the static
 * instance set in Awake. GetDifficulty maps each modifier type to its configured
 * ModifierDifficulty. GetCombatDifficulty, GetModifierCost and GetReward all derive their answer
 * from that one value. It also holds the chosen glyph reward id between SetGlyphReward and
 * GetGlyphReward.
 */
using UnityEngine;
using System.Collections.Generic;
public class scr_ChallengeData : MonoBehaviour
{
    /// <summary>
    /// Null until Awake runs; with several instances, the last one to wake replaces the others
    /// here.
    /// </summary>
    public static scr_ChallengeData instance;
    [Header("General")]
    public bool canAffectBoss;

    /// <summary>
    /// The mana goal is this fraction of the room's mean mana, shifted by up to randomPercentRange
    /// either way: 0.5 and 0.1 give 0.4 to 0.6.
    /// </summary>
    [Space(3)]
    [RangeAttribute(0, 1)]
    [Header("Generate Mana")]
    public float totalManaPercentNeeded = 0.5f;
    [RangeAttribute(0, 1)]
    public float randomPercentRange = 0.1f;
    public LoF.combatType negativeModsCombatType = LoF.combatType.Medium;
    public LoF.combatType positiveModsCombatType = LoF.combatType.Hard;

    [Header("Hitman")]
    [Space(3)]
    public GameObject targetFxPrefab;

    /// <summary>
    /// Timer seconds: the start is secForFirstAggro plus or minus randomTimeRange (20 and 10 give
    /// 10 to 30). Each aggro activation adds secPerAggroAfter, and each kill adds the amount for
    /// its creature type.
    /// </summary>
    [Header("Timer")]
    [Space(3)]
    public float secForFirstAggro = 20;
    public float secPerAggroAfter = 15;
    public float secPerGrunts = 0.5f;
    public float secPerSoldier = 1;
    public float secPerSergeant = 2;
    public float randomTimeRange = 10;

    /// <summary>
    /// Costs returned by GetModifierCost for the matching difficulty; Beneficial costs nothing.
    /// </summary>
    public int mildCost = 15;
    public int toughCost = 35;
    public int chtuluCost = 50;
    /// <summary>
    /// goldenDifficulty and infiniteDifficulty have no initializer, so they start as Beneficial,
    /// the enum's first value, until set in the inspector.
    /// </summary>
    public ModifierDifficulty goldenDifficulty;
    public Material goldenMat;
    [Space(3)]
    [Header("Golden Enemies")]
    public float lastHitManaMultiplier = 3;
    public float lastHitXpMultiplier = 2;
    public float lastHitExtraLootChange = 15;

    [Header("Heaven or Hell")]
    [Space(3)]
    public ModifierDifficulty heavenDifficulty = ModifierDifficulty.Tough;

    [Header("Icy Floor")]
    [Space(3)]
    [Range(0.9f, 1)]
    public float icinessFactor = 0.975f;
    [Range(0.9f, 1)]
    public float avatarStoppedIcinessFactor = 0.99f;
    [Range(0.9f, 1)]
    public float avatarMovingIcinessFactor = 0.99f;

    public ModifierDifficulty icyDifficulty = ModifierDifficulty.Tough;
    public Material[] normalFloorMaterials;
    public Material[] icyFloorMaterials;

    [Header("Infinite Charges")]
    [Space(3)]
    public ModifierDifficulty infiniteDifficulty;

    [Header("No Charges")]
    [Space(3)]
    public ModifierDifficulty nochargeDifficulty = ModifierDifficulty.Mild;


    [Header("Glitched Relic")]
    [Space(3)]
    public bool useWallRelics;

    public ModifierDifficulty glitchDifficulty = ModifierDifficulty.Mild;
    /// <summary>
    /// Glyph reward id, stored and returned unchanged.
    /// </summary>
    private int relic;


    [Header("Resource Steal")]
    [Space(3)]
    public bool loseOnlyHalf = true; 

    public ModifierDifficulty stealDifficulty = ModifierDifficulty.Mild;


    [Header("Hell or Hell")]
    [Space(3)]
    public int extraDamage = 1;

    public ModifierDifficulty hellDifficulty = ModifierDifficulty.Tough;

    [Header("No UI")]
    [Space(3)]
    public ModifierDifficulty nouiDifficulty = ModifierDifficulty.Mild;

    [Header("Reverse Controls")]
    [Space(3)]
    public ModifierDifficulty reverseDifficulty = ModifierDifficulty.Tough;

    [Header("Vortex")]
    [Space(3)]
    public float vortexStartTime = 1.5f;

    public ModifierDifficulty vortexDifficulty = ModifierDifficulty.Mild;

    [Header("Wind")]
    [Space(3)]
    public GameObject windCameraFX;
    public float windStrenght = 5;
    public float windDuration = 2;
    public float minDelayBetweenWind = 2;
    public float maxDelayBetweenWind = 4;
    public float addedInitialDelay = 2;
    public AnimationCurve windCurve;

    public ModifierDifficulty windDifficulty = ModifierDifficulty.Tough;

    [Range(0, 1)]
    [Header("Chtulhu")]
    [Space(3)]
    public ModifierDifficulty chtulhuDifficulty = ModifierDifficulty.Chtulhu;

    [Header("Modifier General")]
    [Space(3)]
    public List<ModifierReward> rewardsMild= new List<ModifierReward>();
    public List<ModifierReward> rewardsTough= new List<ModifierReward>();
    public List<ModifierReward> rewardsChtulhu= new List<ModifierReward>();

    [Range(1, 3)]
    public int glyphRewardTierAct1 = 2;
    [Range(1, 3)]
    public int glyphRewardTierAct2 = 3;


    /// <summary>
    /// Any modifier type that GetDifficulty does not list counts as Beneficial.
    /// </summary>
    public enum ModifierDifficulty
    {
        Beneficial,
        Mild,
        Tough,
        Chtulhu,
    }

    void Awake()
    {
        instance = this;

    }

    public int GetGlyphReward()
    {
        return relic;
    }
    public void SetGlyphReward(int relicID)
    {
        relic = relicID;
    }
    /// <summary>
    /// Mild and Tough give the negative type; Chtulhu reaches the default branch, so it gets the
    /// positive type like Beneficial.
    /// </summary>
    public LoF.combatType GetCombatDifficulty(LoF.modifierTypeEnum  modifierType)
    {
        ModifierDifficulty diff = GetDifficulty(modifierType);
        switch (diff)
        {
            case ModifierDifficulty.Beneficial :
                return positiveModsCombatType;
            case ModifierDifficulty.Mild:
            case ModifierDifficulty.Tough:
                return negativeModsCombatType;
            default :
                return positiveModsCombatType;
        }
    }
    public int GetModifierCost(LoF.modifierTypeEnum modifierType)
    {
        ModifierDifficulty diff = GetDifficulty(modifierType);
        switch (diff)
        {
            case ModifierDifficulty.Beneficial:
                return 0;
            case ModifierDifficulty.Mild:
                return mildCost;
            case ModifierDifficulty.Tough:
                return toughCost;
            case ModifierDifficulty.Chtulhu:
                return chtuluCost;
            default:
                return 0;
        }
    }
    /// <summary>
    /// Beneficial gives no reward; otherwise it returns a random entry of that difficulty's pool,
    /// and an empty pool throws because Random.Range(0, 0) returns 0.
    /// </summary>
    public ModifierReward GetReward(LoF.modifierTypeEnum modifierType)
    {
        ModifierDifficulty diff = GetDifficulty(modifierType);
        switch(diff)
        {
            case ModifierDifficulty.Beneficial : 
                return null;
            case ModifierDifficulty.Mild :
                return rewardsMild[Random.Range(0, rewardsMild.Count)];
            case ModifierDifficulty.Tough:
                return rewardsTough[Random.Range(0, rewardsTough.Count)];
            case ModifierDifficulty.Chtulhu:
                return rewardsChtulhu[Random.Range(0, rewardsChtulhu.Count)];
            default :
                return null;
        }
    }
    /// <summary>
    /// Ids wrap modulo the pool total plus one, with 0 meaning no reward. With 2 Mild, 3 Tough and
    /// 1 Chtulhu the modulus is 7: id 9 becomes 2, giving rewardsMild[1]; id 5 gives
    /// rewardsTough[2]; id 6 gives rewardsChtulhu[0].
    /// </summary>
    public ModifierReward GetSpecificReward(int id)
    {
        id = id % (1 + rewardsMild.Count + rewardsTough.Count + rewardsChtulhu.Count);
        switch(id)
        {
            case 0:
                return null;
            default:
                if(id < rewardsMild.Count + 1)
                    return rewardsMild[id - 1];
                if(id < rewardsMild.Count + rewardsTough.Count + 1)
                    return rewardsTough[id - (rewardsMild.Count + 1)];
                return rewardsChtulhu[id - (rewardsMild.Count + rewardsTough.Count + 1)];
        }
    }
    /// <summary>
    /// Reads the inspector field for each modifier type, so changing a difficulty there changes
    /// cost, reward and combat type together.
    /// </summary>
    public ModifierDifficulty GetDifficulty(LoF.modifierTypeEnum modifierType)
    {
        switch(modifierType)
        {
            case LoF.modifierTypeEnum.GoldMonster :
                return goldenDifficulty;
            case LoF.modifierTypeEnum.HeavenOrHell :
                return heavenDifficulty;
            case LoF.modifierTypeEnum.IceFloor :
                return icyDifficulty;
            case LoF.modifierTypeEnum.InfiniteCharge :
                return infiniteDifficulty;
            case LoF.modifierTypeEnum.NoCharge :
                return nochargeDifficulty;
            case LoF.modifierTypeEnum.GlitchedGlyph :
                return glitchDifficulty;
            case LoF.modifierTypeEnum.HellOrHell :
                return hellDifficulty;
            case LoF.modifierTypeEnum.NoUI :
                return nouiDifficulty;
            case LoF.modifierTypeEnum.ResourceSteal :
                return stealDifficulty;
            case LoF.modifierTypeEnum.VoidRoom :
                return vortexDifficulty;
            case LoF.modifierTypeEnum.Wind :
                return windDifficulty;
            case LoF.modifierTypeEnum.Chtulhu :
                return chtulhuDifficulty;
            default :
                return ModifierDifficulty.Beneficial;
        }
    }
}

/// <summary>
/// A loot type and amount; serializable so the reward lists can be edited in the inspector.
/// </summary>
[System.Serializable]
public class ModifierReward
{
    public LoF.lootType type;
    public int qty;
}
