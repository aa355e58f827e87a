/*
 * Decides which levels of a run hold a trap card and marks room configs as traps.
 * DistributeTrapCards must run first: outside hardcore mode, it draws a weighted trap count and
 * picks that many distinct levels from weighted level data into a six-slot table.
 * LevelContainTrapCard reads that table. GetAffectedCard draws a weighted card type with some
 * types excluded. The Apply methods flag a config as a trap, and the mystery and shop versions
 * also set a special room. The activated flag gates distribution, the level check and the Apply
 * methods, but not GetAffectedCard.
 */
using System;
using System.Collections.Generic;
using LoF;
using UnityEngine;

public class scr_TrapCardManager : MonoBehaviour
{
    public static scr_TrapCardManager Instance;

    public bool cheatTrapInAllLevels;
    public bool debugAssigns;
    
    [Header("General")]
    public bool activated = true;
    
    [Header("-Mystery Card")]
    public bool babyHead = true;
    public List<NmeToSpawn> nmesToSpawn = new List<NmeToSpawn>();
    
    [Serializable]
    public class NmeToSpawn
    {
        public string level;
        public string ennemyName;
    }

    [Header("-Upgrade Card")]
    public bool loseUpgrade = true;
    
    [Header("-Shop Card")]
    public bool prisonRoom = true;

    /// <summary>
    /// One flag per level, with slot 0 for level 1.
    /// </summary>
    bool[] _TrapCardInLevel = new bool[6];
    int _TrapCardQty;
    
    void Awake()
    {
        Instance = this;
    }
    
    public void DistributeTrapCards()
    {
        // Because the flag is ANDed with itself, hardcore mode turns it off for this instance, and
        // nothing here turns it back on.
        activated = (scr_GameManager.Instance.difficulty != Difficulty.HardcoreMode) && activated;
        
        if (!activated)
        {
            return;
        }
        
        _TrapCardQty = scr_WorkManager.WeightedProbability(scr_ResourceManager.Instance.GetTrapCardQtyData());
        
        for (int i = 0; i < _TrapCardInLevel.Length; i++)
        {
            _TrapCardInLevel[i] = false;
        }
        
        int[] intData = scr_ResourceManager.Instance.GetTrapCardLevelDistributionData();
        int c;
        
        // With a count of six or more, levels are filled in order instead of being drawn.
        if (_TrapCardQty >= 6)
        {
            for (int i = 0; i < _TrapCardQty; i++)
            {
                _TrapCardInLevel[i] = true;
            }
        }
        else
        {
            for (int i = 0; i < _TrapCardQty; i++)
            {
                // Zeroing the drawn weight stops a level from being picked twice. With weights {5,
                // 0, 3, ...}, once slot 0 is drawn, only slots that still have nonzero weight can
                // follow.
                c = scr_WorkManager.WeightedProbability(intData);
                intData[c] = 0;
                _TrapCardInLevel[c] = true;
            }
        }
    }
    
    public bool LevelContainTrapCard(int levelIdx)
    {
        if (!activated)
        {
            return false;
        }
        
        if (cheatTrapInAllLevels)
        {
            return true;
        }
        
        // levelIdx is 1-based, so level 1 reads slot 0. The cheat flag makes every level report a
        // trap, but only while activated is on.
        return _TrapCardInLevel[levelIdx - 1];
    }
    
    public int GetAffectedCard(bool levelHaveRessourceCard, int[] toIgnore)
    {
        int[] intData = scr_ResourceManager.Instance.GetTrapCardTypeData();
        // Index 6 is excluded when the level has a resource card, and index 5 otherwise, so
        // exactly one of the two is always removed before any toIgnore entries are zeroed.
        intData[(levelHaveRessourceCard) ? 6 : 5] = 0;
        
        for (int i = 0; i < toIgnore.Length; i++)
        {
            intData[toIgnore[i]] = 0;
        }
        
        return scr_WorkManager.WeightedProbability(intData);
    }
    
    public void ApplyMysteryMods(scr_RoomConfig config)
    {
        if (!activated)
        {
            return;
        }
        
        config.isTrap = true;
        config.special = specialRoom.Baby;
        
        if (debugAssigns)
        {
            Debug.Log("ApplyMysteryTrap");
        }
    }
    
    public void ApplyUpgradeMods(scr_RoomConfig config)
    {
        if (!activated)
        {
            return;
        }
        
        config.isTrap = true;
        
        if (debugAssigns)
        {
            Debug.Log("ApplyUpgradeTrap");
        }
    }
    
    public void ApplyShopMods(scr_RoomConfig config)
    {
        if (!activated)
        {
            return;
        }
        
        config.isTrap = true;
        config.special = specialRoom.Prison; 
        
        if (debugAssigns)
        {
            Debug.Log("ApplyShopTrap");
        }
    }

    public string GetNmePrefab()
    {
        // Uses the current level's entry when the list has one, and otherwise falls back to the
        // first entry. An empty list throws.
        if (scr_GameManager.levelIndex - 1 < nmesToSpawn.Count)
        {
            return nmesToSpawn[scr_GameManager.levelIndex - 1].ennemyName;
        }
        
        return nmesToSpawn[0].ennemyName;
    }
}
