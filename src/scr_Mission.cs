/*
 * Tracks a selectable mission whose goal is defined by one or more StatNeeded entries, and turns
 * their values into a progress fraction, a completion or a failure. CheckCompletion and
 * CheckFailure both return early unless the mission is selected and neither completed nor failed,
 * so SetSelected must run first. CheckCompletion either updates progress and raises OnProgressed
 * or calls Complete, which counts the success, saves, notifies the player, analytics and stats
 * manager, and raises OnCompleted. CheckFailure calls Fail when the mission's level has passed or
 * an upper-bound stat is exceeded. Save and Load persist the selection and success counts, and
 * Load also restores the used-last-time flag, under keys built from uniqueID.
 */
using System;
using System.Collections.Generic;
using LoF;
using UnityEngine;


[Serializable]
public class scr_Mission : IComparable<scr_Mission> {
    public int uniqueID;
    public int rank = 0;
    public CharacterEnum character;

    public string statName;
    /// <summary>
    /// CheckCompletion, GetCharacter, GetRealStatValue and GetStatGoal index stats[0], so the list
    /// needs at least one entry; only the int constructor guarantees that.
    /// </summary>
    public List <StatNeeded> stats = new List<StatNeeded>();
    public string subStatName;
    /// <summary>
    /// When true, the stat values are summed and compared against the mission-level condition and
    /// goal; otherwise each StatNeeded uses its own goal.
    /// </summary>
    public bool aggregateStats;
    public achievementCondition condition;
    public int goal;
    public achievementPeriod period = achievementPeriod.Global;
    /// <summary>
    /// When true, reaching the goal only completes the mission if CheckCompletion is called with
    /// periodComplete set.
    /// </summary>
    public bool onPeriodCompletionOnly;
    /// <summary>
    /// Zero means any level; otherwise CheckCompletion only runs while levelIndex equals this
    /// value, and GetLevel falls back to it.
    /// </summary>
    public int specificPeriod = 0;
    public bool onSpecificDifficulty = false;
    public Difficulty specificDifficulty;
    public bool ShowMilliInSeconds;
    public bool dontCheckStatForFail;
    public int forcedLevelOnLabel = 0;
    public int numberOfSuccess = 0;
    public int numberOfSelected = 0;
    public bool dontDisplayProgressBar = false;
    public bool displayProgressWithLabel = false;
    public bool dontDisplayProgress = false;
    public bool displayFailureProgress;
    public string progressLabel;

    public bool completed = false;
    /// <summary>
    /// The callbacks default to empty lambdas so Complete, Fail and CheckCompletion can invoke them
    /// without a null check.
    /// </summary>
    public System.Action OnCompleted = () => { };
    public bool selected = false;
    
    /// <summary>
    /// Fraction between 0 and 1 for display; Complete forces it to 1.
    /// </summary>
    public double progress = 0.0f;
    public System.Action OnProgressed = () => { };
    /// <summary>
    /// Blocks SetSelected unless ignoreLimitation is passed; stored separately under the
    /// "UsedLastTime" key.
    /// </summary>
    public bool usedLastTime = false;
    public bool failed = false;
    public System.Action OnFailed = () => { };
    public List<string> missionTags = new List<string>();
    public bool showMission = false;
    public bool deleting;

    public scr_Mission() {

    }
    public scr_Mission(int id) {
        uniqueID = id;
        stats = new List<StatNeeded>(){new StatNeeded()};
    }

    void Start() {
    }

    void Update() {
    }

    public void ResetProgress() {
        progress = 0.0f;
        completed = false;
        selected = false;
        failed = false;
        Load();
    }

    /// <summary>
    /// Orders by character first, then rank: two missions for the same character with ranks 1 and 2
    /// sort 1 before 2.
    /// </summary>
    public int CompareTo(scr_Mission other) {
        int compare = 0;
        compare = GetCharacter().CompareTo(other.GetCharacter());
        if (compare == 0) {
            compare = rank.CompareTo(other.rank);
        }
        return compare;
    }
    public string GetLocalization()
    {
        return Localization.Get("Mission_" + uniqueID + "_description");
    }

    /// <summary>
    /// Logs one combined guard test, which includes a difficulty check, and when it blocks, prints
    /// the value of each part.
    /// </summary>
    void DebugCompletion() {
        bool test = scr_DevManager.Instance.disableMission
                    || completed || !selected || failed
                    || (onSpecificDifficulty && specificDifficulty != scr_GameManager.Instance.difficulty)
                    || (specificPeriod != 0 && scr_GameManager.levelIndex != specificPeriod);
        Debug.Log("Checking the Completion: #"+ uniqueID + "Will it go throught? " + (test ? "No..." : "Yes!"));
        if (test) {
            Debug.Log("Stopped by: " +
                          "DevManager's disableMission:" + scr_DevManager.Instance.disableMission + "; " +
                      "or is completed or isn't selected:" + (completed || !selected) + "; " +
                      "or is failed:" + failed + "; " +
                      "or wrong difficulty:" + (onSpecificDifficulty && specificDifficulty != scr_GameManager.Instance.difficulty) + "; " +
                      "or wrong period:" + (specificPeriod != 0 && scr_GameManager.levelIndex != specificPeriod) );
        }
    }
    /// <summary>
    /// failed is cleared first because Complete ignores failed missions.
    /// </summary>
    public void DebugForceCompletion() {
        failed = false;
        Complete();
    }
    public void CheckCompletion(bool periodComplete = false)
    {
        if (completed || !selected) return;

        if (failed) return;

        if (scr_DevManager.Instance.disableMission) return;

        if (specificPeriod != 0 && scr_GameManager.levelIndex != specificPeriod) return;

        // Example: onPeriodCompletionOnly true and periodComplete false means a met goal does not
        // complete, but progress is still updated in the else branches.
        bool evaluatedPeriodCompletion = !onPeriodCompletionOnly || periodComplete;

        bool hasChangedProgress = false;

        if (stats.Count == 1) {
            double f = 0;
            if (stats[0].Evaluate(period, ref f) && evaluatedPeriodCompletion) {
                Complete();
            } else {
                if (displayFailureProgress)
                {
                    int value = stats[0].GetStatValue(period);
                    int goalValue = stats[0].goal;
                    // Replaces the fraction produced by Evaluate with value over goal from
                    // EvaluateFailureProgress.
                    f = EvaluateFailureProgress(value, goalValue);
                }
                // Reported only when progress rises or resets to zero: from 0.5, a new 0.3 gives
                // false, while 0 gives true.
                hasChangedProgress = f > progress || (f == 0.0f && progress != 0.0f);
                progress = f;
            }
        }
        else if (aggregateStats) {
            // Sums every stat's value for the mission's period before testing it against the
            // mission goal.
            int value = 0;
            for (int i = 0; i < stats.Count; i++) {
                value += stats[i].GetStatValue(period);
            }
            double f = 0;
            if (condition.Evaluate(value, goal, ref f) && evaluatedPeriodCompletion) {
                Complete();
            } else {
                if (displayFailureProgress) {
                    f = EvaluateFailureProgress(value, goal);
                }
                hasChangedProgress = f > progress || (f == 0.0f && progress != 0.0f);
                progress = f;
            }
        } else {
            // With several non-aggregated stats, progress reflects the first stat only, while
            // completion needs every stat to evaluate true.
            double f = 0;
            bool res = stats[0].Evaluate(period, ref f);
            if (displayFailureProgress) {
                int value = stats[0].GetStatValue(period);
                int goalValue = stats[0].goal;
                f = EvaluateFailureProgress(value, goalValue);
            }
            hasChangedProgress = f > progress || (f == 0.0f && progress != 0.0f);
            progress = f;
            // The loop stops at the first stat that fails, leaving res false.
            for (int i = 1; i<stats.Count && res; i++) {
                res = stats[i].Evaluate(period);
            }
            if (res && evaluatedPeriodCompletion) {
                Complete();
            }
        }

        // OnProgressed is suppressed once completed or when dontDisplayProgress is set.
        if (hasChangedProgress && !completed && !dontDisplayProgress) {
            OnProgressed();
        }
    }

    /// <summary>
    /// Equal yields 0; HigherEqual and MinusEqual yield value over goal capped at 1: value 3, goal
    /// 10 gives 0.3, value 15 gives 1. With goal 0 the double division gives infinity (capped to
    /// 1), or NaN when value is also 0.
    /// </summary>
    double EvaluateFailureProgress(int value, int goal)
    {
        switch (condition)
        {
            case achievementCondition.Equal:
            {
                return 0;
            }

            case achievementCondition.HigherEqual:
            case achievementCondition.MinusEqual:
            {
                return Math.Min(1, (double)value/(double)goal);
            }
        }
        // Any other condition logs an error and reports zero progress.
        Debug.LogError("Unrecognised condition : " + condition);
        return 0;
    }

    /// <summary>
    /// Returns true only when this call failed the mission.
    /// </summary>
    public bool CheckFailure(bool fromLobby = false) {
        if (failed) return false;

        if (completed || !selected) return false;

        if (scr_DevManager.Instance.disableMission) return false;

        // From the lobby, a level-bound mission fails once the next level exceeds its level:
        // GetLevel 3 fails at levelIndex 3 (3+1 > 3) but not at levelIndex 2.
        if (fromLobby && GetLevel() != 0 && scr_GameManager.levelIndex+1 > GetLevel()) {
            Fail();
            return true;

        }

        // Stat-based failure is checked only for Playthrough missions, or when specificPeriod is
        // nonzero and equals the current levelIndex.
        if ((specificPeriod == 0 || specificPeriod != scr_GameManager.levelIndex)
            && period != achievementPeriod.Playthrough) {
            return false;
        }

        if (dontCheckStatForFail) return false;

        if (!aggregateStats) {
            for (int i = 0; i<stats.Count; i++) {
                StatNeeded stat = stats[i];
                // Only upper-bound (MinusEqual) stats with a nonnegative goal can fail: goal 2
                // fails once the value reaches 3.
                if (stat.condition == achievementCondition.MinusEqual && stat.goal >= 0) {
                    int statValue = stat.GetStatValue(period);
                    if (statValue > stat.goal) {
                        Fail();
                        return true;
                    }
                }
            }
        } else {
            // In aggregate mode the summed value is compared against the mission-level goal
            // instead.
            if (condition == achievementCondition.MinusEqual && goal >= 0) {
                int statValue = 0;
                for (int i = 0; i<stats.Count; i++) {
                    StatNeeded stat = stats[i];
                    statValue += stat.GetStatValue(period);
                }
                if (statValue > goal) {
                    Fail();
                    return true;
                }
            }
    
        }

        return false;
    }

    /// <summary>
    /// Does nothing if already completed or failed, so OnFailed fires at most once per run; failure
    /// is not saved.
    /// </summary>
    private void Fail() {
        if (completed || failed) return;
        failed = true;
        
        OnFailed();
    }
    /// <summary>
    /// Guarded like Fail, so the success count and notifications happen once until ResetProgress
    /// clears the flags.
    /// </summary>
    void Complete() {
        if (completed || failed) return;
        
        completed = true;
        progress = 1.0f;
        numberOfSuccess++;
        Save();
        // The player and analytics are told only when rank is nonzero or the first player level is
        // at most zero.
        if (this.rank != 0 || scr_Player.Instance.playerLevels[0] <= 0) {
            scr_Player.Instance.AddMission(scr_GameManager.Instance.difficulty == Difficulty.HardcoreMode);
            scr_Analytic.Instance.CompleteMission(GetCharacter(), uniqueID, this.rank, IsHard());
        }
        
        OnCompleted();
        
        // Queued for the stats manager, then the two mission-count stats are set from the player's
        // totals with KeepNew.
        scr_StatsManager.Instance.recentlyCompletedMissions.Enqueue(this);
        scr_StatsManager.Instance.SetStat("MissionCompleted", scr_Player.Instance.GetRealMissionsCount(), StatOverride.KeepNew);
        scr_StatsManager.Instance.SetStat("SteamStats_MissionCompleted", scr_Player.Instance.GetTotalMissionsCount(), StatOverride.KeepNew);

    }
    /// <summary>
    /// A completed mission always reports 1, otherwise the stored double narrowed to float.
    /// </summary>
    public float GetProgress() {
        if (completed) {
            return 1.0f;
        }
        return Convert.ToSingle(progress);
    }

    public int GetLevel() {
        if (forcedLevelOnLabel != 0) {
            return forcedLevelOnLabel;
        }
        return specificPeriod;
    }
    /// <summary>
    /// Returns the magnitude, so a negative stored value such as -4 is shown as 4.
    /// </summary>
    public int GetStatValue() {
        int value = GetRealStatValue();
        if (value < 0) {
            value *= -1;
        }
        return value;
    }
    /// <summary>
    /// For non-Global periods the value is rebuilt from progress times goal and rounded: goal 10,
    /// progress 0.26 gives 3. Math.Round rounds halves to even, so 2.5 gives 2.
    /// </summary>
    int GetRealStatValue() {
        if (period != achievementPeriod.Global) {
            int goal = GetStatGoal();
            return Convert.ToInt32(System.Math.Round(((double)goal)*progress));
        } else {
            if (aggregateStats) {
                int val = 0;
                for (int i = 0; i < stats.Count; i++) {
                    val += stats[i].GetStatValue(period);
                }
                // Integer division truncates milliseconds: 2500 becomes 2.
                if (ShowMilliInSeconds) {
                    val /= 1000;
                }
                return val;
            } else {
                int val = stats[0].GetStatValue(period);
                if (ShowMilliInSeconds) {
                    val /= 1000;
                }
                return val;
            }
        }
    }
    /// <summary>
    /// Scales milliseconds to seconds when requested and returns the magnitude: -5000 becomes 5.
    /// </summary>
    public int GetStatGoal() {
        if (aggregateStats) {
            int val = goal;
            if (ShowMilliInSeconds) {
                val /= 1000;
            }
            if (val < 0) {
                return -val;
            }
            return val;
        } else {
            int val = stats[0].goal;
            if (ShowMilliInSeconds) {
                val /= 1000;
            }
            if (val < 0) {
                return -val;
            }
            return val;
        }
    }

    /// <summary>
    /// A negative character value is returned as is without checking the other stats; otherwise any
    /// disagreement between stats yields All.
    /// </summary>
    public CharacterEnum GetCharacter() {
        CharacterEnum res = stats[0].character;
        if (res < 0) {
            return res;
        }
        for (int i = 1; i<stats.Count; i++) {
            if (res != stats[i].character) {
                return CharacterEnum.All;
            }
        }
        return res;
    }

    /// <summary>
    /// Uses the first letter of the enum name, or the full word for All.
    /// </summary>
    public string GetCharacterString()
    {
        CharacterEnum c = GetCharacter();
        if (c == CharacterEnum.All)
            return "All";
        else
            return c.ToString().Substring(0,1);
    }

    /// <summary>
    /// Unless ignoreLimitation is set, refuses when already selected or used last time. The used
    /// flag is written straight to the save manager because Save does not store it.
    /// </summary>
    public bool SetSelected(bool ignoreLimitation = false)
    {
        if( !ignoreLimitation )
        {
            if (selected || usedLastTime) return false;
        }

        scr_SaveManager.instance.SetBool("Mission"+uniqueID+"UsedLastTime", true, false);
        usedLastTime = true;
        selected = true;
        numberOfSelected++;
        Save();
        return true;
    }

    /// <summary>
    /// Reverses SetSelected: clears the used flag both in memory and in the save, and decrements
    /// the selection count.
    /// </summary>
    public bool UndoSelection()
    {
        if (!selected) return false;
        usedLastTime = false;
        scr_SaveManager.instance.SetBool("Mission" + uniqueID + "UsedLastTime", false, false);
        selected = false;
        numberOfSelected--;
        Save();
        return true;
    }
    
    /// <summary>
    /// Only reports the proposal to analytics; no mission state changes.
    /// </summary>
    public void ConfirmSelected()
    {
        scr_Analytic.Instance.ProposeMission(GetCharacter(), uniqueID, this.rank, IsHard());
    }

    public bool IsHard() {
        return onSpecificDifficulty && specificDifficulty == Difficulty.HardcoreMode;
    }

    /// <summary>
    /// Does nothing when the dev manager disables loading and saving.
    /// </summary>
    public void Save()
    {
        if (!scr_DevManager.Instance.enableLoadAndSave) return;
        
        scr_SaveManager.instance.SetInt("Mission"+uniqueID+"Selected", numberOfSelected, false);
        scr_SaveManager.instance.SetInt("Mission"+uniqueID+"Completed", numberOfSuccess, false);
    }

    /// <summary>
    /// Restores the counts and the used flag, defaulting to 0 and false when no key exists; gated
    /// by the same dev switch as Save.
    /// </summary>
    public void Load()
    {
        if (!scr_DevManager.Instance.enableLoadAndSave) return;
        
        numberOfSelected = scr_SaveManager.instance.GetInt("Mission"+uniqueID+"Selected", 0, false);
        numberOfSuccess = scr_SaveManager.instance.GetInt("Mission"+uniqueID+"Completed", 0, false);
        usedLastTime = scr_SaveManager.instance.GetBool("Mission"+uniqueID+"UsedLastTime", false, false);
    }
    
    /// <summary>
    /// Clears only the saved flag; the in-memory usedLastTime keeps its value until the next Load.
    /// </summary>
    public void ResetUsedLastTime() {
        scr_SaveManager.instance.SetBool("Mission"+uniqueID+"UsedLastTime", false, false);
    }
}
