/*
 * Keeps the running score of a game: points for kills, combat rooms, glyph cards and finished
 * levels, mostly scaled by a per-level multiplier. It also tracks the stored high score and a
 * local score table. Callers report play as it happens through GameStart, LevelStart/LevelEnd,
 * RoomStart/RoomEnd, PlayerHit, EnemyDead and PlayerDead, and a hit cancels the no-damage bonuses
 * for the current room and level. The high score goes through scr_SaveManager, while entered
 * scores are sorted, sent to the network leaderboard and written to PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LoF;

/// <summary>
/// The constructor floors the points. CompareTo compares the other score to this one, so List.Sort
/// puts the highest score first.
/// </summary>
public struct Score : IComparable<Score>
{
    public string player;
    public int score;

    public Score(string email, float currentPoint)
    {
        player = email;
        score = Mathf.FloorToInt(currentPoint);
    }

    public int CompareTo(Score other)
    {
        return other.score.CompareTo(score);
    }
}

public class scr_ScoreManager : MonoBehaviour 
{
    public static scr_ScoreManager instance;

    float _CurrentPoint;
    /// <summary>
    /// The getter rounds, so each addition starts from a rounded total. Example: 10 plus 2.4 stores
    /// 12.4, which reads back as 12, and adding 2.4 again stores 14.4.
    /// </summary>
    public float CurrentPoint
    {
        get { return Mathf.RoundToInt(_CurrentPoint); }
        set { _CurrentPoint = value; }
    }
    
    float _HighPoint;
    public float HighPoint
    {
        get { return Mathf.RoundToInt(_HighPoint);}
        set { _HighPoint = value; }
    }
    float _HighPointHard;
    public float HighPointHard
    {
        get { return Mathf.RoundToInt(_HighPointHard); }
        set { _HighPointHard = value; }
    }

    public bool isNewHighScore;

    public int pointPerGrunt;
    public int pointPerSolider;
    public int pointPerSergeant;
    public int pointPerMiniboss;
    public float lastHitMultiplicator;
    public int pointForEasyCombat;
    public int pointForMediumCombat;
    public int pointForHardCombat;
    public int pointForGlyphCard;
    public int bonusNoHealthLossInRoom;
    public int bonusNoHealthLossInLevel;
    public int defaultHighScore;

    bool _InRoom;
    bool _LostHealthRoom;
    bool _LostHealthLevel;

    public List<float> globalMultiplicatorPerLevel = new List<float>(6);

    [Header("Multiplicator independant")]
    public List<int> pointPerLevelCompletion = new List<int>(5);

    /// <summary>
    /// scoreList is kept sorted highest first. players and scores are parallel lists in entry
    /// order, and they are what gets saved.
    /// </summary>
    public List<Score> scoreList = new List<Score>();
    public List<string> players;
    public List<int> scores;

    /// <summary>
    /// Load runs at Awake, so scr_SaveManager.instance must already exist by then.
    /// </summary>
    void Awake()
    {
        instance = this;
        Load();
    }

    public void GameStart()
    {
        _LostHealthLevel = false;
        _LostHealthRoom = false;

        CurrentPoint = 0.0f;
        isNewHighScore = false;

        LoadState(scr_SaveManager.instance.saveStateLoading);
    }

    public void SaveState(scr_SaveState save)
    {
        save.score = CurrentPoint;
        save.hitInLevel = _LostHealthLevel;
    }

    void LoadState(scr_SaveState load)
    {
        if (!load)
        {
            return;
        }

        CurrentPoint = load.score;
        _LostHealthLevel = load.hitInLevel;
    }

    public void LevelStart()
    {
        _LostHealthLevel = false;
    }

    /// <summary>
    /// id is one-based, so level 1 reads pointPerLevelCompletion[0]. Completion points skip the
    /// multiplier, while the no-hit bonus is multiplied.
    /// </summary>
    public void LevelEnd(int id)
    {
        AddPoints(pointPerLevelCompletion[id - 1],false);

        if (!_LostHealthLevel)
        {
            AddPoints(bonusNoHealthLossInLevel);
        }

        CheckForNewHighScore();
    }

    public void ActEnd(int id)
    {

    }

    /// <summary>
    /// Glyph rooms pay out on entry. Combat rooms start tracking hits for the bonus paid in
    /// RoomEnd.
    /// </summary>
    public void RoomStart(scr_RoomConfig config)
    {
        switch (config.roomType)
        {
            case roomTypeEnum.Glyph:
                AddPoints(pointForGlyphCard);
                break;
            case roomTypeEnum.Combat:
                _LostHealthRoom = false;
                _InRoom = true;
                break;
        }
    }

    public void RoomEnd(scr_RoomConfig config)
    {
        // Pays only for a combat room opened by RoomStart and not cut short by PlayerDead, and
        // only once.
        if(!_InRoom)
        {
            return;
        }
        _InRoom = false;

        switch (config.roomType)
        {
            case roomTypeEnum.Combat:
                if (!_LostHealthRoom)
                { 
                    AddPoints(bonusNoHealthLossInRoom);
                }

                switch (config.combat)
                {
                    case combatType.Easy:
                        AddPoints(pointForEasyCombat);
                        break;
                    case combatType.Medium:
                        AddPoints(pointForMediumCombat);
                        break;
                    case combatType.Hard:
                        AddPoints(pointForHardCombat);
                        break;
                }

                CheckForNewHighScore();

                break;

            default:
                break;
        }
    }

    public void PlayerHit()
    {
        _LostHealthRoom = true;
        _LostHealthLevel = true;
    }

    /// <summary>
    /// Example: levelIndex 0 gives 1, and levelIndex 2 gives globalMultiplicatorPerLevel[1].
    /// </summary>
    float GetMultiplier()
    {
        if(scr_GameManager.levelIndex == 0)
        {
            return 1f;
        }
        return globalMultiplicatorPerLevel[scr_GameManager.levelIndex - 1];
    }

    public void GainResource(resourceType type, int qty)
    {
    }

    void AddPoints(float points, bool multiplicated = true)
    { 
        if (multiplicated)
        {
            points *= GetMultiplier();
        }

        CurrentPoint += points;
    }

    public void PlayerDead()
    {
        _InRoom = false;
        CheckForNewHighScore();
    }

    /// <summary>
    /// Example: a soldier worth 100, killed by the last hit with lastHitMultiplicator 1.5 at a
    /// level multiplier of 2, adds 300. Other creature types score nothing.
    /// </summary>
    public void EnemyDead(scr_NmeMain nme, bool lastHit)
    {
		float mult = lastHit? lastHitMultiplicator : 1f;
        switch(nme.generalParameters.creatureType)
        {
            case creatureTypeEnum.grunt:
                AddPoints(pointPerGrunt * mult);
                break;
            case creatureTypeEnum.soldier:
                AddPoints(pointPerSolider * mult);
                break;
            case creatureTypeEnum.sergeant:
                AddPoints(pointPerSergeant * mult);
                break;
            case creatureTypeEnum.miniboss:
                AddPoints(pointPerMiniboss * mult);
                break;

        }
    }

    public void AddScore(string email)
    {
        Score newScore = new Score(email, CurrentPoint);
        scoreList.Add(newScore);
        scoreList.Sort();
        NetworkLeaderboardManager.Instance.SendScore(email, (int)CurrentPoint);
        players.Add(email);

        scores.Add(Mathf.FloorToInt(CurrentPoint));
        Save();
    }

    /// <summary>
    /// Compares rounded totals. isNewHighScore stays true until the next GameStart.
    /// </summary>
    public void CheckForNewHighScore()
    {
        if (CurrentPoint > HighPoint)
        {
            isNewHighScore = true;
            HighPoint = CurrentPoint;
            SaveHighScore();
        }
    }

    public void SaveHighScore()
    {
        scr_SaveManager.instance.SetFloat("HighScore", HighPoint, false);
    }

    public void Save()
    {
        for(int i = 0; i < players.Count; i++)
        {
            PlayerPrefs.SetString("email" + i, players[i]);
            PlayerPrefs.SetInt("score" + i, scores[i]);
        }
    }

    public void Load()
    {
        players = new List<string>();
        scores = new List<int>();
        scoreList.Clear();

        HighPoint = scr_SaveManager.instance.GetFloat("HighScore", defaultHighScore, false); 

        int i = 0;
        // Reads entries numbered from 0 upward and stops at the first missing number, matching
        // what Save writes.
        while (PlayerPrefs.HasKey("email" + i))
        {
            players.Add(PlayerPrefs.GetString("email" + i));
            scores.Add(PlayerPrefs.GetInt("score" + i));
            scoreList.Add(new Score(players[players.Count - 1], scores[scores.Count - 1]));
            i++;
        }
        scoreList.Sort();
    }
}
