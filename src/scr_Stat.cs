/*
 * Describes a tracked stat: its name, which periods it counts in, and how it is saved. A
 * multipleType stat stands for a family of names built as statName plus an underscore plus each
 * typeList entry; Equals, GetNameList and GetStats expand it that way. LoadValue and SaveValue
 * work on single-named stats and persist only global ones through the save manager under statName,
 * and CompareTo sorts by name ignoring case.
 */
using System;
using System.Collections.Generic;
using LoF;
using UnityEngine;

[Serializable]
public class scr_Stat : IEquatable<String>, IComparable<scr_Stat> {
    public String statName;
    public bool showStat { get; set; }
    public bool multipleType = false;
    public List<String> typeList;
    public bool saveForIndividualCharacter;
    public bool analyticOnly = false;
    public bool disableOnTutorial = false;
    public bool global;
    public bool playthrough;
    public bool level;
    public bool room;
    /// <summary>
    /// When set, the default for a missing or unsaved value is int.MaxValue instead of 0.
    /// </summary>
    public bool defaultIsMax = false;
    public bool saveOnSteam = false;
    public bool showSubtypes = false;
    public bool resizeSubtypes = false;
    public int goalForSubTypesCount = 0;
    public bool deleting;

    public scr_Stat() {
        statName = "Unnamed";
        typeList = new List<string>();
    }

    /// <summary>
    /// Builds one sub-stat that copies the parent's period, save and tutorial flags. The sub-stat's
    /// type list is left null.
    /// </summary>
    private scr_Stat(scr_Stat mainType, int subTypeIndex) {
        // Example: statName "Kills" with a typeList entry "Sword" becomes "Kills_Sword".
        statName = mainType.statName + "_" + mainType.typeList[subTypeIndex];
        multipleType = false;
        saveForIndividualCharacter = mainType.saveForIndividualCharacter;
        analyticOnly = mainType.analyticOnly;
        disableOnTutorial = mainType.disableOnTutorial;
        global = mainType.global;
        playthrough = mainType.playthrough;
        level = mainType.level;
        room = mainType.room;
        saveOnSteam = mainType.saveOnSteam;
        defaultIsMax = mainType.defaultIsMax;
    }

    /// <summary>
    /// Per-character copy named after the character's enum value. saveForIndividualCharacter is
    /// cleared so the copy is not split again; disableOnTutorial is not copied and typeList stays
    /// null.
    /// </summary>
    public scr_Stat(scr_Stat mainType, CharacterEnum character) {
        statName = mainType.statName + "_" + character;
        saveForIndividualCharacter = false;
        analyticOnly = mainType.analyticOnly;
        global = mainType.global;
        playthrough = mainType.playthrough;
        level = mainType.level;
        room = mainType.room;
        saveOnSteam = mainType.saveOnSteam;
        defaultIsMax = mainType.defaultIsMax;
    }
    
    /// <summary>
    /// A multi-type stat matches only its expanded names, never its bare statName.
    /// </summary>
    public bool Equals(string other) {
        if (multipleType) {
            return typeList.Exists(delegate (string subType) {
                return other == statName+"_"+subType;
            });
        } else {
            return statName == other;
        }
    }

    public int CompareTo(scr_Stat other) {
        return string.Compare(statName, other.statName, StringComparison.InvariantCultureIgnoreCase);
    }

    /// <summary>
    /// Maps a period to its flag; unknown periods are logged and treated as not included.
    /// </summary>
    public bool IsInPeriod(achievementPeriod period) {
        switch (period) {
            case achievementPeriod.Global: {
                return global;
            }
            case achievementPeriod.Playthrough: {
                return playthrough;
            }
            case achievementPeriod.Level: {
                return level;
            }
            case achievementPeriod.Room: {
                return room;
            }
            default: {
                Debug.Log("Unknown Period : " + period);
                return false;
            }
        }
    }

    public List<string> GetNameList() {
        List<string> names = new List<string>();
        if (multipleType) {
            typeList.ForEach(delegate (string subType) {
                names.Add(statName + "_" + subType);     
            });
        } else {
            names.Add(statName);
        }
        return names;
    }
    /// <summary>
    /// A multi-type stat returns new sub-stat objects on every call, while a single stat returns a
    /// list holding this same instance.
    /// </summary>
    public List<scr_Stat> GetStats() {
        List<scr_Stat> localScrStats = new List<scr_Stat>();
        if (multipleType) {
            for (int i = 0; i < typeList.Count; i++) {
                localScrStats.Add(new scr_Stat(this, i));
            }
        } else {
            localScrStats.Add(this);
        }
        return localScrStats;
    }

    /// <summary>
    /// Returns the default when the stat is not global, saved is false, or saving is disabled;
    /// otherwise reads the saved int, with the default as fallback. A multiple-type stat only logs
    /// an error and continues.
    /// </summary>
    public int LoadValue(bool saved) {
        if (multipleType) {
            Debug.LogError("Loading a multiple value stat, should load children only");
        }
        int def = (defaultIsMax) ? int.MaxValue : 0;
        if (!global || !saved) {
            return def;
        }
        if (!scr_DevManager.Instance.enableLoadAndSave) {
            return def;
        }
        int var = scr_SaveManager.instance.GetInt(statName, def, false);
        SaveOnSteam(var);
        return var;
    }

    /// <summary>
    /// Writes only global stats and only while the dev switch allows saving; multiple-type stats
    /// log an error but still proceed.
    /// </summary>
    internal void SaveValue(int value) {
        if (multipleType) {
            Debug.LogError("Saving a multiple value stat, should save children only");
        }
        if (!global) {
            return;
        }
        if (!scr_DevManager.Instance.enableLoadAndSave) {
            return;
        }
        scr_SaveManager.instance.SetInt(statName, value, false);
        SaveOnSteam(value);
    }
    void SaveOnSteam(int value) {
    }
}
