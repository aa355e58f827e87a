/*
 * Singleton that keeps game statistics in four period dictionaries (Global, Playthrough, Room,
 * Level), each mapping stat names to live Stats entries. Init for a period rebuilds its dictionary
 * from the statistics list, links that period's unfinished achievements and missions to the stats
 * they read, and then applies any pending save state. AddStat and SetStat write a name into every
 * period dictionary that contains it, and each change rechecks the linked achievements and
 * missions. EndPhase runs the final checks and empties the period. Awake must run before LoadDatas
 * or StartPhase, because it creates the dictionaries. The manager also tracks play hours, install
 * date and unique equipped relics, which are stored as JSON.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;
using LoF;
using Rewired;
using UnityEngine;

public class scr_StatsManager : MonoBehaviour
{
    private static scr_StatsManager _instance;

    public static scr_StatsManager Instance
    {
        get { return _instance; }
    }

    public bool showStats = false;
    public bool showAchievement = false;
    public bool showMission = false;
    public bool showTags = false;
    public bool showCurrentStats = false;
    public bool hideAllAchievement = false;

    /// <summary>
    /// Keyed first by period, then by stat name. Awake creates all four periods; Init and EndPhase
    /// replace a period's inner dictionary with a new one rather than clearing it.
    /// </summary>
    public Dictionary<achievementPeriod, Dictionary<string, Stats>> Dicts { get; set; }
    /// <summary>
    /// One stat's live value. Global instances (_Saved) persist every change and may hold one child
    /// per character, indexed by the character's enum value.
    /// </summary>
    public class Stats
    {
        private readonly bool _Saved;

        public scr_Stat stats;
        public int value;
        
        public List<Stats> subCharacterStats = new List<Stats>();

        public List<scr_Achievement> relatedAchievements;
        public List<scr_Mission> relatedMissions;

        public Stats(scr_Stat baseStats, bool global)
        {
            stats = baseStats;
            _Saved = global;
            value = baseStats.LoadValue(_Saved);

            relatedAchievements = new List<scr_Achievement>();
            relatedMissions = new List<scr_Mission>();

            // Only saved stats flagged as per-character get children, one for each character index
            // from 0 to QtyCharacters()-1.
            if (!_Saved || !stats.saveForIndividualCharacter)
                return;
            for (int i = 0; i < scr_CharacterUtils.QtyCharacters(); i++)
            {
                subCharacterStats.Add(new Stats(new scr_Stat(baseStats, (CharacterEnum) i), _Saved));
            }
        }

        public void AddValue(int addedValue)
        {
            // A stat that opts out is ignored while any tutorial state is active.
            if (stats.disableOnTutorial && scr_GameManager.Instance.inTutorial != InTutorialEnum.NotInTutorial) return;

            value += addedValue;
            if (_Saved)
            {
                stats.SaveValue(value);
                // The total and the current character's child both get the same amount:
                // AddValue(2) raises each of them by 2.
                if (subCharacterStats.Count > 0)
                    subCharacterStats[(int) scr_GOList.Instance.currentCharacter].AddValue(addedValue);
            }
            ProcessAchievement();
        }

        public void SetValue(int newValue, StatOverride overrideRule)
        {
            SetValue(newValue, overrideRule, scr_GOList.Instance.currentCharacter);
        }

        public void SetValue(int newValue, StatOverride overrideRule, CharacterEnum character)
        {
            if (stats.disableOnTutorial && scr_GameManager.Instance.inTutorial != InTutorialEnum.NotInTutorial) return;

            // KeepNew replaces the value, Max keeps the larger one, and any other rule keeps the
            // smaller one. With value 10 and newValue 7, Max gives 10 and the other rule gives 7.
            if (overrideRule == StatOverride.KeepNew)
                value = newValue;
            else if (overrideRule == StatOverride.Max)
                value = Mathf.Max(value, newValue);
            else
                value = Mathf.Min(value, newValue);

            if (_Saved)
            {
                stats.SaveValue(value);
                if (subCharacterStats.Count > 0)
                    subCharacterStats[(int) character].SetValue(newValue, overrideRule);
            }

            ProcessAchievement();
        }

        public int GetValue(CharacterEnum character)
        {
            if (character == CharacterEnum.All)
                return value;

            // Per-period stats record only the current character. Other characters read as
            // int.MaxValue when defaultIsMax is set, and as 0 otherwise.
            if (!_Saved)
            {
                if(character == scr_GOList.Instance.currentCharacter)
                    return value;
                else
                    return stats.defaultIsMax ? int.MaxValue : 0;
            }

            if(subCharacterStats.Count > 0)
                return subCharacterStats[(int) character].value;
            
            // A saved stat with no per-character children has no per-character value, so this logs
            // and returns 0.
            Debug.Log("trying to get character specific stat but none exist : " + stats.statName + ", on global scale");
            return 0;
        }

        public void AddRelatedAchievement(scr_Achievement achievement)
        {
            CharacterEnum character = achievement.GetCharacter();
            // An unsaved stat holds only the current character's value, so an achievement tied to
            // a different specific character is not linked to it.
            if(!_Saved && character!= CharacterEnum.All && character!=scr_GOList.Instance.currentCharacter)
                return;
            
            relatedAchievements.Add(achievement);
        }

        public void AddRelatedMission(scr_Mission mission)
        {
            CharacterEnum character = mission.GetCharacter();
            if(!_Saved && character!= CharacterEnum.All && character!=scr_GOList.Instance.currentCharacter)
                return;
            
            relatedMissions.Add(mission);
        }

        /// <summary>
        /// Runs after every change. It passes false to the checks, while EndPhase passes true.
        /// </summary>
        private void ProcessAchievement()
        {
            for (int i = 0; i < relatedAchievements.Count; i++)
            {
                relatedAchievements[i].CheckCompletion(false);
            }
            for (int i = 0; i < relatedMissions.Count; i++)
            {
                relatedMissions[i].CheckCompletion(false);
                relatedMissions[i].CheckFailure(false);
            }
        }
    }

    // Stat analytical
    private DateTime _InstallTime;
    /// <summary>
    /// Fractional days between now and the install date saved on the first launch.
    /// </summary>
    public float DaysSinceInstall { get { return (float)(DateTime.Now - _InstallTime).TotalDays; } }

    public float gamePlayHours = 0;
    public float lastPlaythroughTime = 0;
    public bool currentTimeNewRecord = false;
    public int lastPlaythroughTotalKills = 0;
    public int lastPlaythroughTotalLastHits = 0;

    private int _UnlockedUpgradeCount = 0;
    
    /// <summary>
    /// Set by LoadState once the saved values for the Level or the Playthrough period have been
    /// applied.
    /// </summary>
    private bool _savedLevelStatsLoaded = false;
    private bool _savedPlaythroughStatsLoaded = false;
    
    public List<scr_Stat> statistics = new List<scr_Stat>();
    
    // Achievements
    public List<scr_Achievement> achievements = new List<scr_Achievement>();
    public Queue<scr_Achievement> recentlyCompletedAchievements = new Queue<scr_Achievement>();

    public Queue<scr_Mission> recentlyCompletedMissions = new Queue<scr_Mission>();
    public List<scr_Mission> toDisplayMissionsList = new List<scr_Mission>();
    public List<scr_Mission> missions = new List<scr_Mission>();

    public List<String> tags = new List<string>();

    public Dictionary<CharacterEnum, float> gamePlayHoursByCharacter = new Dictionary<CharacterEnum, float>();
    public List<string> equippedRelics = new List<string>();
    public List<string> equippedGoldRelics = new List<string>();
    public List<string> playthroughRelic = new List<string>();

    private void Awake()
    {
        // A second manager destroys its own GameObject before touching save data, so the first
        // instance stays in charge.
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        if (scr_SaveManager.instance.GetBool("InstallDateSaved", false, false))
        {
            // The date is stored as the string from DateTime.ToString and read back with
            // DateTime.Parse; the flag key records that it was written.
            _InstallTime = DateTime.Parse(scr_SaveManager.instance.GetString("InstallDate", false));
        }
        else
        {
            _InstallTime = DateTime.Now;
            scr_SaveManager.instance.SetString("InstallDate", _InstallTime.ToString(), false);
            scr_SaveManager.instance.SetBool("InstallDateSaved", true, false);
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);

        // All four periods exist from this point, so Dicts[period] lookups succeed; each
        // dictionary stays empty until Init runs for it.
        Dicts = new Dictionary<achievementPeriod, Dictionary<string, Stats>>
        {
            {achievementPeriod.Global, new Dictionary<string, Stats>()},
            {achievementPeriod.Playthrough, new Dictionary<string, Stats>()},
            {achievementPeriod.Room, new Dictionary<string, Stats>()},
            {achievementPeriod.Level, new Dictionary<string, Stats>()},
        };
    }

    public void SaveState(scr_SaveState saveState)
    {
        saveState.stats = new List<scr_SaveState.SavedStat>();
        // The recursive list expands multi-type stats: a stat "Kill" with types A and B is saved
        // as "Kill_A" and "Kill_B". Values are read for the current character.
        var levelList = GetStatListRecursive(achievementPeriod.Level);
        var playthroughList = GetStatListRecursive(achievementPeriod.Playthrough);
        for(int i = 0; i < levelList.Count; i++)
        {
            scr_SaveState.SavedStat savedStat = new scr_SaveState.SavedStat();
            savedStat.period = achievementPeriod.Level;
            savedStat.name = levelList[i];
            savedStat.value = GetStat(levelList[i],savedStat.period,scr_GOList.Instance.currentCharacter);
            saveState.stats.Add(savedStat);
        }
        for (int i = 0; i < playthroughList.Count; i++)
        {
            scr_SaveState.SavedStat savedStat = new scr_SaveState.SavedStat();
            savedStat.period = achievementPeriod.Playthrough;
            savedStat.name = playthroughList[i];
            savedStat.value = GetStat(playthroughList[i], savedStat.period, scr_GOList.Instance.currentCharacter);
            saveState.stats.Add(savedStat);
        }
        //Missions
        saveState.recentlyCompletedMissionsID = new List<int>();
        foreach (scr_Mission team_mission in recentlyCompletedMissions)
        {
            saveState.recentlyCompletedMissionsID.Add(team_mission.uniqueID);
        }
        
        //Achievement 
        saveState.shownMission = scr_Player.Instance.missionCountShown[(int) scr_GOList.Instance.currentCharacter];
        saveState.shownLevel = scr_Player.Instance.playerLevelsShown[(int) scr_GOList.Instance.currentCharacter];
    }

    public void LoadState(scr_SaveState load, achievementPeriod period)
    {
        for (int i = 0; i < load.stats.Count; i++)
        {
            var savedStat = load.stats[i];
            // Only entries of the requested period are applied. Names missing from the fresh
            // dictionary are skipped, and KeepNew lets the saved value replace the one Init
            // loaded.
            if(savedStat.period!=period)
                continue;
            
            if (Dicts[savedStat.period].ContainsKey(savedStat.name))
            {
                Dicts[savedStat.period][savedStat.name].SetValue(savedStat.value,StatOverride.KeepNew);
            }
        }
        
        if(period == achievementPeriod.Level)
            _savedLevelStatsLoaded = true;
        if (period == achievementPeriod.Playthrough)
        {
            _savedPlaythroughStatsLoaded = true;
            // Missions
            if (load.recentlyCompletedMissionsID != null)
            {
                for (int i = 0; i < load.recentlyCompletedMissionsID.Count; i++)
                {
                    // An ID with no matching mission is dropped.
                    scr_Mission mission = missions.Find(m=>m.uniqueID == load.recentlyCompletedMissionsID[i]);
                    if (mission != null)
                        recentlyCompletedMissions.Enqueue(mission);
                }
            }
        }
    }

    private void TryLoadState(achievementPeriod period)
    {
        if (scr_SaveManager.instance.saveStateLoading)
            LoadState(scr_SaveManager.instance.saveStateLoading, period);
    }

    /// <summary>
    /// Achievements and missions load their own state before Init(Global) links them and checks
    /// completion against the loaded stat values.
    /// </summary>
    public void LoadDatas()
    {
        for (int i = 0; i < achievements.Count; i++)
        {
            achievements[i].Load();
        }

        for (int i = 0; i < missions.Count; i++)
        {
            missions[i].Load();
        }
        
        // Init also calls TryLoadState for Global, but SaveState writes only Level and Playthrough
        // entries, so save states written by it change nothing here.
        Init(achievementPeriod.Global);
        
        LoadEquipedRelic();
        LoadEquipedGoldRelic();


        gamePlayHours = scr_SaveManager.instance.GetFloat("GameplayHours", 0, false);

        gamePlayHoursByCharacter.Clear();
        for (int i = 0; i < scr_CharacterUtils.QtyCharacters(); i++)
        {
            CharacterEnum character = (CharacterEnum)i;
            // Each character's hours live under "GameplayHours_" followed by the enum name.
            gamePlayHoursByCharacter.Add(character, scr_SaveManager.instance.GetFloat("GameplayHours_"+character,0,false));
        }
    }

    public void SaveAchievements()
    {
        for (int i = 0; i < achievements.Count; i++)
        {
            // Only achievements not yet completed are saved.
            if (!achievements[i].completed)
            {
                achievements[i].Save();
            }
        }
    }

    public void ResetMissions()
    {
        for (int i = 0; i < missions.Count; i++)
        {
            missions[i].ResetProgress();
        }
    }

    // ANALYTICS
    public void AddGamePlayHour(float hours)
    {
        // Each call adds 0.001 hours on top of the given time, so a call with 0.5 adds 0.501, and
        // even a call with 0 raises the total.
        gamePlayHours += hours + 0.001f;
        scr_SaveManager.instance.SetFloat("GameplayHours", gamePlayHours, false);

        CharacterEnum character = scr_GOList.Instance.currentCharacter;
        if (gamePlayHoursByCharacter.ContainsKey(character))
            gamePlayHoursByCharacter[character] += hours + 0.001f;
        else
            gamePlayHoursByCharacter.Add(character, hours + 0.001f);
        
        scr_SaveManager.instance.SetFloat("GameplayHours_"+character, gamePlayHoursByCharacter[character], false);
    }

    public void ProcessCompletedAchievementUnlock()
    {
        // The counter restarts at 0 here and grows only through AddUnlockedUpgrade, which
        // publishes it as the UpgradeUnlocked stat.
        _UnlockedUpgradeCount = 0;

        foreach (scr_Achievement achievement in achievements)
        {
            achievement.Init();
            if (achievement.completed)
                achievement.ProcessUnlocks();
        }
    }

    public void AddUnlockedUpgrade()
    {
        _UnlockedUpgradeCount++;
        SetStat("UpgradeUnlocked", _UnlockedUpgradeCount, StatOverride.KeepNew);
    }


    // =====
    // Analytical
    public void AddEquipedRelic(scr_Relic relic)
    {
        // A tier-3 relic is counted in the gold list and also in the general list. Both lists hold
        // unique internal names, so equipping the same relic again changes no count and saves
        // nothing.
        if (relic.tier == 3)
        {
            if (!equippedGoldRelics.Contains(relic.internalName))
            {
                equippedGoldRelics.Add(relic.internalName);
                SetStat("EquippedUniqueRelic_Gold", equippedGoldRelics.Count, StatOverride.KeepNew);
                SaveEquipedGoldRelic();
            }
        }

        if (!equippedRelics.Contains(relic.internalName))
        {
            equippedRelics.Add(relic.internalName);
            SetStat("EquippedUniqueRelic_Any", equippedRelics.Count, StatOverride.KeepNew);
            SetStat("SteamStats_EquippedUniqueRelic", equippedRelics.Count, StatOverride.KeepNew);
            SaveEquipedRelic();
        }

        // CurrentRelic holds the relic's index in the full relic list; IndexOf gives -1 when the
        // relic is not in it.
        SetStat("CurrentRelic", scr_PowerInfoManager.instance.relics.GetAllPower().IndexOf(relic),
            StatOverride.KeepNew);
    }

    private void SetCurrentRelicStat()
    {
        scr_Relic currentRelic = scr_PowerInfoManager.instance.relics.currentRelic;
        SetStat("CurrentRelic", scr_PowerInfoManager.instance.relics.GetAllPower().IndexOf(currentRelic), StatOverride.KeepNew);   
    }

    private void LoadEquipedRelic()
    {
        // When the dev manager disables loading and saving, both relic lists live only in memory.
        if (!scr_DevManager.Instance.enableLoadAndSave)
            return;

        JSONObject saveData = scr_SaveManager.instance.GetJson("EquipedRelicList");
        if (saveData == null)
            return;

        // The stored shape is an object with a "sortedList" array of names. Loading replaces the
        // in-memory list instead of merging into it.
        JSONArray list = saveData.GetArray("sortedList");

        equippedRelics = new List<string>();
        foreach (JSONValue data in list)
        {
            equippedRelics.Add(data.Str);
        }

        SetStat("EquippedUniqueRelic_Any", equippedRelics.Count, StatOverride.KeepNew);
        SetStat("SteamStats_EquippedUniqueRelic", equippedRelics.Count, StatOverride.KeepNew);
    }

    private void SaveEquipedRelic()
    {
        if (!scr_DevManager.Instance.enableLoadAndSave)
            return;

        JSONObject list = new JSONObject();
        JSONArray sortedList = new JSONArray();
        foreach (string s in equippedRelics)
        {
            sortedList.Add(s);
        }
        list.Add("sortedList", sortedList);

        scr_SaveManager.instance.SetJson("EquipedRelicList", list);
    }

    // Load the list of unique gold relics that have been equipped
    private void LoadEquipedGoldRelic()
    {
        if (!scr_DevManager.Instance.enableLoadAndSave)
            return;

        JSONObject saveData = scr_SaveManager.instance.GetJson("EquipedGoldRelicList");
        if (saveData == null)
            return;

        JSONArray list = saveData.GetArray("sortedList");

        equippedGoldRelics = new List<string>();
        foreach (JSONValue data in list)
        {
            equippedGoldRelics.Add(data.Str);
        }

        SetStat("EquippedUniqueRelic_Gold", equippedGoldRelics.Count, StatOverride.KeepNew);
    }

    // Save the list of unique gold relics that have been equipped
    private void SaveEquipedGoldRelic()
    {
        if (!scr_DevManager.Instance.enableLoadAndSave)
            return;

        JSONObject list = new JSONObject();
        JSONArray sortedList = new JSONArray();
        foreach (string s in equippedGoldRelics)
        {
            sortedList.Add(s);
        }
        list.Add("sortedList", sortedList);

        scr_SaveManager.instance.SetJson("EquipedGoldRelicList", list);
    }

    private void Init(achievementPeriod period)
    {
        if (period == achievementPeriod.Playthrough)
        {
            // Starting a playthrough clears its relic list and sets the last-playthrough kill and
            // last-hit totals to -1.
            playthroughRelic = new List<string>();
            Instance.lastPlaythroughTotalKills = -1;
            Instance.lastPlaythroughTotalLastHits = -1;
        }

        // A new dictionary is used, so Stats objects still held elsewhere are detached rather than
        // emptied.
        if(Dicts[period].Count>0)
            Dicts[period]= new Dictionary<string, Stats>();

        foreach (scr_Stat baseStat in statistics)
        {
            if (!baseStat.IsInPeriod(period))
                continue;

            // GetStats expands one base stat into concrete stats. Each name must be unique within
            // a period, because Dictionary.Add throws on a duplicate key.
            List<scr_Stat> stats = baseStat.GetStats();
            foreach (scr_Stat stat in stats)
            {
                Dicts[period].Add(stat.statName, new Stats(stat,period==achievementPeriod.Global));
            }
        }

        PopulateRelatedAchievement(period);
        PopulateRelatedMission(period);

        // CurrentRelic is refreshed on every init, and the pending save state is applied last so
        // it overrides loaded and default values.
        SetCurrentRelicStat();

		TryLoadState(period);
    }

    private void PopulateRelatedAchievement(achievementPeriod period)
    {
        for (int i = 0; i < achievements.Count; i++)
        {
            // Completed achievements are never linked, so stat changes never recheck them.
            if (achievements[i].period != period || achievements[i].completed)
                continue;

            for (int j = 0; j < achievements[i].stats.Count; j++)
            {
                string statName = achievements[i].stats[j].GetStatName();

                if (Dicts[period].ContainsKey(statName))
                    Dicts[period][statName].AddRelatedAchievement(achievements[i]);
            }

            // Global achievements are checked at once, because stored values may already meet
            // their goals.
            if (period == achievementPeriod.Global)
                achievements[i].CheckCompletion(false);
        }
    }

    private void PopulateRelatedMission(achievementPeriod period)
    {
        for (int i = 0; i < missions.Count; i++)
        {
            if (missions[i].period != period || missions[i].completed)
                continue;

            for (int j = 0; j < missions[i].stats.Count; j++)
            {
                string statName = missions[i].stats[j].GetStatName();

                if (Dicts[period].ContainsKey(statName))
                    Dicts[period][statName].AddRelatedMission(missions[i]);
            }

            if (period == achievementPeriod.Global)
            {
                missions[i].CheckCompletion(false);
                missions[i].CheckFailure(false);
            }
        }
    }

    public List<string> GetStatList(achievementPeriod period)
    {
        List<string> toReturn = new List<string>();

        foreach (scr_Stat stat in statistics)
        {
            if (stat.IsInPeriod(period) && !stat.analyticOnly)
                toReturn.Add(stat.statName);
        }

        return toReturn;
    }

    /// <summary>
    /// Unlike GetStatList, this returns the concrete per-type names that are the keys of the period
    /// dictionaries.
    /// </summary>
    public List<string> GetStatListRecursive(achievementPeriod period)
    {
        List<string> toReturn = new List<string>();

        foreach (scr_Stat stat in statistics)
        {
            if (!stat.IsInPeriod(period) || stat.analyticOnly)
                continue;
            if (stat.multipleType)
            {
                foreach (string type in stat.typeList)
                {
                    toReturn.Add(stat.statName+"_"+type);
                }
            }
            else
                toReturn.Add(stat.statName);
        }

        return toReturn;
    }

    public bool CheckNameValidity(string nameChecked)
    {
        for (int i = 0; i < statistics.Count; i++)
        {
            if (statistics[i].Equals(nameChecked))
                return true;
        }

        return false;
    }

    // ACTION ON STATS
    public void AddStat(string statName, int number = 1)
    {
        AddStatToDicts(statName, number);
    }

    public void SetStat(string statName, int number, StatOverride overrideRule = StatOverride.KeepNew)
    {
        SetStatInDicts(statName, number, overrideRule);
    }

    public void SetStat(string statName, int number, CharacterEnum character, StatOverride overrideRule = StatOverride.KeepNew)
    {
        // This overload touches only the Global dictionary, because only saved stats keep
        // per-character values.
        Stats relatedStat;
        if (Dicts[achievementPeriod.Global].TryGetValue(statName, out relatedStat))
            relatedStat.SetValue(number,overrideRule,character);
    }

    public int GetStat(string statName, achievementPeriod period, CharacterEnum character = CharacterEnum.All)
    {
        // A period that has not started or has ended returns 0 without logging; an unknown name in
        // a populated period logs an error and returns -1.
        if (Dicts[period].Count == 0)
            return 0;

        Stats stats = null;

        if (Dicts[period].TryGetValue(statName, out stats))
            return stats.GetValue(character);
        else
        {
            Debug.LogError("Trying to get inexistant Statistics " + statName + " from " + period);
            return -1;
        }
    }

    // =================
    // PUSH EVENT
    // =================
    public void StartPhase(achievementPeriod period)
    {
        Init(period);
    }

    public void EndPhase(achievementPeriod period)
    {
        // Each linked achievement and mission gets its final check with true. Afterwards the
        // dictionary is replaced, so GetStat returns 0 for this period until the next StartPhase.
        foreach (Stats stats in Dicts[period].Values)
        {
            foreach (scr_Achievement achievement in stats.relatedAchievements)
            {
                achievement.CheckCompletion(true);
            }

            foreach (scr_Mission mission in stats.relatedMissions)
            {
                mission.CheckCompletion(true);
                mission.CheckFailure(false);
            }
        }

        Dicts[period] = new Dictionary<string, Stats>();
    }

    
    // PRIVATE METHOD
    // ================
    private void AddStatToDicts(string stat, int number)
    {
        // A name present in several periods, such as Global and Level, gets the increment in each
        // of them.
        foreach (Dictionary<string, Stats> statsDict in Dicts.Values)
        {   
            if (!statsDict.ContainsKey(stat))
                continue;
            statsDict[stat].AddValue(number);
        }
    }

    private void SetStatInDicts(string stat, int number, StatOverride overrideRule)
    {
        foreach (Dictionary<string, Stats> statsDict in Dicts.Values)
        {
            if (!statsDict.ContainsKey(stat))
                continue;

            statsDict[stat].SetValue(number,overrideRule);
        }
    }
}
