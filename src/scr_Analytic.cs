/*
 * Turns game events into log lines through Send, which adds markers for a cheated session and a
 * repeated tutorial to every line. One instance lives across scene loads: Awake destroys any later
 * copy, and callers reach the first one through Instance. BeginLevel and StartRoom store unscaled
 * start times and count rooms. EndLevel and EndRoom turn those into a room count and elapsed
 * times.
 */
using UnityEngine;
using LoF;

/// <summary>
/// Game analytics. No analytics service is here: each event is kept in the run's state and
/// written to the log.
/// </summary>
public class scr_Analytic : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake; stays null until one instance has woken.
	/// </summary>
	private static scr_Analytic _instance;
	public static scr_Analytic Instance { get { return _instance; } }

	/// <summary>
	/// Read only by WonPlaythrough.
	/// </summary>
	public bool controllerUsedThisPlaythrough { get; set; }

	/// <summary>
	/// Once SetIsCheating sets this, it stays true for the object's lifetime, since nothing here
	/// clears it.
	/// </summary>
	bool _IsCheating;
	bool _IsRedoingTuto;
	/// <summary>
	/// Unscaled times, so paused or slowed play still counts toward the logged durations.
	/// </summary>
	float _LevelStartTime;
	float _RoomStartTime;
	/// <summary>
	/// Reset by BeginLevel, raised by each StartRoom and read by EndLevel.
	/// </summary>
	int _RoomsThisLevel;

	void Awake()
	{
		// A second copy removes itself, so Instance and the counters stay on the first one.
		if (_instance != null)
		{
			Destroy(gameObject);
			return;
		}
		_instance = this;
		// Keeps the counters and flags across scene loads.
		DontDestroyOnLoad(gameObject);
	}

	void Send(string eventName, string data)
	{
		// For example, Send("StartRoom", "level=2") in a cheated session logs "Analytic: StartRoom
		// level=2 (cheating)".
		Debug.Log("Analytic: " + eventName + " " + data + (_IsCheating ? " (cheating)" : "") + (_IsRedoingTuto ? " (tutorial again)" : ""));
	}

	/// <summary>
	/// Marks every later event of the session as coming from a cheated game.
	/// </summary>
	public void SetIsCheating()
	{
		// The Cheating event is logged only on the first call; later calls change nothing.
		if (!_IsCheating)
			Send("Cheating", "");
		_IsCheating = true;
	}

	public void SetIsRedoingTuto(bool redoing)
	{
		_IsRedoingTuto = redoing;
	}

	public void BeginLevel()
	{
		_LevelStartTime = Time.unscaledTime;
		_RoomsThisLevel = 0;
		Send("BeginLevel", "level=" + scr_GameManager.levelIndex + " character=" + scr_GOList.Instance.currentCharacter);
	}

	public void EndLevel(int levelIndex, bool hasGlyphKey, bool usedGlyphKey)
	{
		// The level index comes from the caller; rooms and time come from the last BeginLevel. For
		// example, a level begun at 100 s and ended at 460 s after 5 StartRoom calls logs rooms=5
		// time=360.
		Send("EndLevel", "level=" + levelIndex + " rooms=" + _RoomsThisLevel + " time=" + (Time.unscaledTime - _LevelStartTime) + " glyphKey=" + hasGlyphKey + " glyphKeyUsed=" + usedGlyphKey);
	}

	public void StartRoom()
	{
		_RoomStartTime = Time.unscaledTime;
		_RoomsThisLevel++;
		Send("StartRoom", "level=" + scr_GameManager.levelIndex);
	}

	public void EndRoom()
	{
		// Without an earlier StartRoom, the start time is 0, so the time counts from the start of
		// the game clock.
		Send("EndRoom", "level=" + scr_GameManager.levelIndex + " time=" + (Time.unscaledTime - _RoomStartTime));
	}

	public void SendTimePlayed(int hours)
	{
		Send("TimePlayed", "hours=" + hours);
	}

	public void WonPlaythrough()
	{
		Send("WonPlaythrough", "character=" + scr_GOList.Instance.currentCharacter + " difficulty=" + scr_GameManager.Instance.currentDifficulty + " controller=" + controllerUsedThisPlaythrough);
	}

	public void UseGlyphCard(GlyphCardUsed used)
	{
		Send("UseGlyphCard", used.ToString());
	}

	public void BuyPower(string powerName)
	{
		Send("BuyPower", powerName);
	}

	public void UsedHardToKill(bool survived)
	{
		Send("UsedHardToKill", "survived=" + survived);
	}

	public void OfferedKarmaItem()
	{
		Send("OfferedKarmaItem", "level=" + scr_GameManager.levelIndex);
	}

	public void CompleteAchievement(string achievementName, AchievementType type)
	{
		Send("CompleteAchievement", achievementName + " " + type);
	}

	public void ProposeMission(CharacterEnum character, int missionID, int rank, bool hard)
	{
		Send("ProposeMission", character + " mission=" + missionID + " rank=" + rank + " hard=" + hard);
	}

	public void CompleteMission(CharacterEnum character, int missionID, int rank, bool hard)
	{
		Send("CompleteMission", character + " mission=" + missionID + " rank=" + rank + " hard=" + hard);
	}

	public void MissionStateAtEnd(CharacterEnum character, int missionID, int rank, bool hard, bool completed)
	{
		Send("MissionStateAtEnd", character + " mission=" + missionID + " rank=" + rank + " hard=" + hard + " completed=" + completed);
	}

	public void UnlockCharacter(CharacterEnum character)
	{
		Send("UnlockCharacter", character.ToString());
	}

	public void UnlockDifficulty(int difficulty)
	{
		// The int is cast to Difficulty, so a value with no named member logs as its number.
		Send("UnlockDifficulty", ((Difficulty)difficulty).ToString());
	}

	public void UnlockMissionReward(CharacterEnum character, int level, scr_Unlock reward, bool hard)
	{
		Send("UnlockMissionReward", character + " level=" + level + " reward=" + reward + " hard=" + hard);
	}

	public void UnlockPermanentBuff(int count, scr_PermanentBuff buff, CharacterEnum character)
	{
		// buff is read for its type, so it must not be null.
		Send("UnlockPermanentBuff", character + " count=" + count + " buff=" + buff.type);
	}

	public void TutorialLastStep(int phase)
	{
		Send("TutorialLastStep", "phase=" + phase);
	}

	public void TutorialDeath(int phase)
	{
		Send("TutorialDeath", "phase=" + phase);
	}

	public void TutorialFailsafeTrigger(string failsafe)
	{
		Send("TutorialFailsafeTrigger", failsafe);
	}
}
