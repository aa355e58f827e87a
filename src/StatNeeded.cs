#region

using LoF;

#endregion

[System.Serializable]
public class StatNeeded
{
    public string statName;
    public string subStatName;
    public CharacterEnum character;
    public achievementCondition condition;
    public int goal;

    public StatNeeded()
    {
        statName = null;
        subStatName = null;
        character = CharacterEnum.All;
        condition = achievementCondition.HigherEqual;
        goal = 0;
    }

    /// <summary>
    /// Only the character is copied; the stat names, condition and goal start blank.
    /// </summary>
    public StatNeeded(StatNeeded toCopy)
    {
        statName = null;
        subStatName = null;
        character = toCopy.character;
        condition = achievementCondition.HigherEqual;
        goal = 0;
    }

    /// <summary>
    /// With a sub-stat the key is joined by an underscore, e.g. "Kills" and "Boss" give
    /// "Kills_Boss".
    /// </summary>
    public string GetStatName()
    {
        if (string.IsNullOrEmpty(subStatName))
        {
            return statName;
        }
        return statName + "_" + subStatName;
    }

    /// <summary>
    /// Verify if goal is met. Is recommended if you don't reutilize the progression parameter
    /// </summary>
    public bool Evaluate(achievementPeriod period)
    {
        double progression = 0;
        return Evaluate(period, ref progression);
    }

    /// <summary>
    /// Verify if goal is met
    /// </summary>
    public bool Evaluate(achievementPeriod period, ref double progression)
    {
        var value = GetStatValue(period);
        return condition.Evaluate(value, goal, ref progression);
    }

    public int GetStatValue(achievementPeriod period)
    {
        return scr_StatsManager.Instance.GetStat(GetStatName(), period, character);
    }
}
