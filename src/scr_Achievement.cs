#region

using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using LoF;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Object = UnityEngine.Object;

#endregion

[Serializable]
public class scr_Achievement : IComparable<scr_Achievement>
{
    public CharacterEnum character;
    public int uniqueID;
    public string googleID;
    public AchievementType achievementType;
    public string achievementName;
    public bool aggregateStats;
    public achievementCondition condition;
    public int goal;
    public achievementPeriod period;
    public bool onPeriodCompletionOnly;
    public int specificPeriod;
    public bool onSpecificDifficulty;
    public Difficulty specificDifficulty;
    public double progress;
    public bool sent;
    public bool completed;
    public bool processed;

    //Unlockables
    public scr_Unlock unlockable1;
    public bool showAchievement;
    public bool deleting;

    public List<StatNeeded> stats = new List<StatNeeded>();

    public scr_Achievement()
    {
    }

    /// <summary>
    /// This is used only for the creation of a custom achievement
    /// </summary>
    /// <param name="id">Achievement ID</param>
    public scr_Achievement(int id)
    {
        uniqueID = id;
        achievementName = "Unnamed";
        stats = new List<StatNeeded> {new StatNeeded()};
    }

    /// <summary>
    /// Incomplete achievements sort before completed ones, then by character, then by name.
    /// </summary>
    public int CompareTo(scr_Achievement other)
    {
        if (completed == other.completed)
        {
            return GetCharacter() == other.GetCharacter() ? achievementName.CompareTo(other.achievementName) : GetCharacter().CompareTo(other.GetCharacter());
        }
        return completed ? 1 : -1;
    }

    public float GetProgress()
    {
        return completed ? 1f : Convert.ToSingle(progress);
    }

    /// <summary>
    /// Returns the magnitude, since goals and stats may be negative for lower-is-better conditions.
    /// </summary>
    public int GetStatValue()
    {
        var value = GetRealStatValue();
        return value < 0 ? value * -1 : value;
    }

    /// <summary>
    /// Only the Total period reads live stats; other periods rebuild the value from stored
    /// progress, e.g. goal 50 and progress 0.4 give 20.
    /// </summary>
    private int GetRealStatValue()
    {
        if (period == achievementPeriod.Global)
        {
            if (aggregateStats)
            {
                var value = 0;
                for (var i = 0; i < stats.Count; i++)
                {
                    value += stats[i].GetStatValue(period);
                }
                return value;
            }
            return stats[0].GetStatValue(period);
        }
        return aggregateStats ? Convert.ToInt32(Math.Round(goal * progress)) : Convert.ToInt32(Math.Round(stats[0].goal * progress));
    }

    /// <summary>
    /// Returns the magnitude of the goal. With no stats it logs an error and returns 0.
    /// </summary>
    public int GetStatGoal()
    {
        if (aggregateStats)
        {
            return goal < 0 ? -goal : goal;
        }
        if (stats.Count == 0)
        {
            Debug.LogError("Error with achievement " + uniqueID + " : " + achievementName);
            return 0;
        }
        return stats[0].goal < 0 ? -stats[0].goal : stats[0].goal;
    }

    /// <summary>
    /// Negative values mean All, ForAll or Gone and are returned as they are. Mixed characters
    /// across the stats collapse to All.
    /// </summary>
    public CharacterEnum GetCharacter()
    {
        var character = stats[0].character;
        if (character < 0) // All, ForAll, Gone
        {
            return character;
        }
        for (var i = 1; i < stats.Count; i++)
        {
            if (character != stats[i].character)
            {
                return CharacterEnum.All;
            }
        }
        return character;
    }

    public void CheckCompletion(bool periodComplete = false)
    {
        if (scr_DevManager.Instance.disableAllAchievement)
        {
            return;
        }
        if (completed)
        {
            return;
        }
        if (onSpecificDifficulty && specificDifficulty != scr_GameManager.Instance.difficulty)
        {
            return;
        }
        if (specificPeriod != 0 && scr_GameManager.levelIndex != specificPeriod)
        {
            return;
        }

        // When completion counts only at the end of a period, progress still updates but the
        // achievement cannot complete before then.
        var canCheck = (!onPeriodCompletionOnly || periodComplete);

        if (stats.Count == 1)
        {
            var progression = 0d;
            if (stats[0].Evaluate(period, ref progression) && canCheck)
            {
                Complete();
            }
            else
            {
                // Progress never goes down, so a period reset cannot lower the stored bar.
                progress = Math.Max(progress, progression);
            }
        }
        else if (aggregateStats)
        {
            var value = 0;
            for (var i = 0; i < stats.Count; i++)
            {
                value += stats[i].GetStatValue(period);
            }

            var progression = 0d;
            if (condition.Evaluate(value, goal, ref progression) && canCheck)
            {
                Complete();
            }
            else
            {
                progress = Math.Max(progress, progression);
            }
        }
        else
        {
            // Here progress is written directly from the first stat only and is not kept at its
            // maximum. The remaining stats must all pass, and checking stops at the first failure.
            var check = stats[0].Evaluate(period, ref progress);
            for (var i = 1; i < stats.Count && check; i++)
            {
                check = stats[i].Evaluate(period);
            }
            if (check && canCheck)
            {
                Complete();
            }
        }
    }

    /// <summary>
    /// Stored under "AC_" plus the unique ID, so that ID must stay stable across builds.
    /// </summary>
    public void Save()
    {
        if (!scr_DevManager.Instance.enableLoadAndSave) return;
        var jsonObject = new JSONObject();
        jsonObject.Add("Sent", sent);
        jsonObject.Add("Completed", completed);
        jsonObject.Add("Processed", processed);
        jsonObject.Add("Progress", progress);
        scr_SaveManager.instance.SetJson("AC_" + uniqueID, jsonObject);
    }

    public void Load()
    {
        if (scr_DevManager.Instance.disableAllAchievement)
        {
            return;
        }
        if (!scr_DevManager.Instance.enableLoadAndSave) return;
        // A missing save counts as not completed and not processed; progress keeps its current
        // value.
        var jsonObject = scr_SaveManager.instance.GetJson("AC_" + uniqueID) ?? null;
        if (jsonObject != null)
        {
            completed = jsonObject.GetBoolean("Completed");
            processed = jsonObject.GetBoolean("Processed");
            // A completed achievement always loads as full progress. Older saves without a
            // Progress field load as 0.
            progress = completed ? 1f : jsonObject.ContainsKey("Progress") ? jsonObject.GetNumber("Progress") : 0f;
            ReportAchievement();
        }
        else
        {
            completed = false;
            processed = false;
        }
    }

    /// <summary>
    /// The order matters: analytics, the recently completed queue, platform report, unlock rewards,
    /// then save, so the rewards are granted before processed is stored.
    /// </summary>
    private void Complete()
    {
        if (completed)
        {
            return;
        }
        completed = true;
        progress = 1;
       scr_Analytic.Instance.CompleteAchievement(achievementName, achievementType);

        scr_StatsManager.Instance.recentlyCompletedAchievements.Enqueue(this);

        ReportAchievement();
        ProcessUnlocks();
        Save();
    }

    private void ReportAchievement()
    {
        // The platform takes a percentage from 0 to 100, so a progress of 0.35 is reported as 35.
        var steamAchievementProgression = completed ? 100f : (float) progress*100f;
        // Reporting is skipped when there is no platform ID or the user is not signed in.
        if (!string.IsNullOrEmpty(googleID) && Social.localUser.authenticated)
        {
            Social.ReportProgress(googleID, steamAchievementProgression, ReportProgressDebug);
        }
    }

    private void ReportProgressDebug(bool reportSuccess)
    {
        Debug.Log("Achievement Report for " + achievementName + ", ID " + googleID + " : " + reportSuccess);
    }

    /// <summary>
    /// Called so that an unlock puts its reward back into the locked state. ProcessUnlocks later
    /// grants it again for completed achievements.
    /// </summary>
    public void Init()
    {
        if (scr_DevManager.Instance.disableAllAchievement)
        {
            return;
        }
        if (unlockable1 != null)
        {
            unlockable1.Init(this);
        }
    }

    /// <summary>
    /// firstTime is true only before processed is set. Completing the achievement saves twice: once
    /// here and once in Complete.
    /// </summary>
    public void ProcessUnlocks()
    {
        if (scr_DevManager.Instance.disableAllAchievement)
        {
            return;
        }
        if (unlockable1 != null)
        {
            unlockable1.Process(!processed);
        }
        if (!processed)
        {
            processed = true;
            Save();
        }
    }
}
