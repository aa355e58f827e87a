/*
 * Singleton that groups fate assets by character and tracks which of them are unlocked. Init
 * builds one full list and one unlocked list per character, indexed by the character enum's int
 * value, and starts with every fate in fateList unlocked. LockFate removes a fate again and can
 * attach the achievement that unlocks it. GetFateToPlay picks at random among a character's
 * unlocked fates.
 */
using UnityEngine;
using System.Collections.Generic;
using LoF;

public class FateManager : MonoBehaviour
{
	private static FateManager _instance;
	public List<FateData> backgrounds;
	public List<FateData> fateList;
	private string[] _FateNameList;
	private int _QtyCharacters;

	private List<List<FateData>> _UnlockedFates = new List<List<FateData>>();
	private List<List<FateData>> _AllFates = new List<List<FateData>>();
	
	public static FateManager Instance {
		get {
			if (_instance == null)
			{
				_instance = GameObject.FindObjectOfType<FateManager>();
				// Init runs here when Instance is read before this object's Awake. Awake then sees
				// _instance == this and skips a second Init that would append duplicate lists.
				_instance.Init();
			}
			return _instance;
		}
	}
	
	void Awake()
	{
		if (_instance != null && _instance != this)
		{
			Destroy(gameObject);
			return;
		}
		else
		{
			bool alreadyInitialised = _instance == this;
			_instance = this;
			DontDestroyOnLoad(gameObject);
			if (!alreadyInitialised)
			{
				Init();
			}
		}
	}
	
	public void Init()
	{
		_QtyCharacters = scr_CharacterUtils.QtyCharacters();
		
		for (int i = 0;i<_QtyCharacters;i++)
		{
			_UnlockedFates.Add(new List<FateData>());
			_AllFates.Add (new List<FateData>());
		}
		_FateNameList = new string[fateList.Count];

		for (int i = 0; i < fateList.Count;i++)
		{
			// The enum value indexes the per-character lists, so each character value must be
			// below QtyCharacters.
			_AllFates[(int)fateList[i].character].Add(fateList[i]);
			UnlockFate(fateList[i]);
			_FateNameList[i] = fateList[i].uniqueName;
		}
	}

	public void Wipe()
	{
		// After Wipe the per-character lists are gone, so any lock, unlock or lookup indexes out
		// of range until Init runs again.
		_AllFates.Clear ();
		_UnlockedFates.Clear ();
	}
	
	public FateData GetCharacterBackground(CharacterEnum character)
	{
		return backgrounds.Find( (fate) => { return fate.character == character; });
	}

	public void LockFate(string uniqueName, scr_Achievement source = null)
	{
		LockFate(fateList.Find( (data) => { return data.uniqueName == uniqueName; }),source);
	}
	
	public void LockFate(FateData fateData, scr_Achievement source = null)
	{
		if (fateData == null)
		{
			return;
		}
		int characterIndex = (int)fateData.character;
		if (_UnlockedFates[characterIndex].Contains(fateData))
		{
			_UnlockedFates[characterIndex].Remove(fateData);
		}
		if (source != null)
		{
			// The fate records the achievement, its first stat's name and its goal; the fate card
			// reads the unlocker to show progress.
			fateData.unlocker = source;
			fateData.conditionStat = source.stats[0].GetStatName();
			fateData.conditionGoal = source.GetStatGoal();
		}
	}
	
	public string[] GetAllFateNames()
	{
		return _FateNameList;
	}
	
	public void UnlockAllFates()
	{
		foreach(FateData fateData in fateList)
		{
			UnlockFate(fateData);
		}
	}

	public void UnlockFate(string uniqueName)
	{
		UnlockFate(fateList.Find( (data) => { return data.uniqueName == uniqueName; }));
	}

	public void UnlockFate(FateData fateData)
	{
		if (fateData == null)
		{
			return;
		}
		int characterIndex = (int)fateData.character;
		// The Contains check keeps each fate in the list only once, so repeated unlocks don't
		// weight the random pick.
		if (!_UnlockedFates[characterIndex].Contains(fateData))
		{
			_UnlockedFates[characterIndex].Add(fateData);
		}
	}
	
	public bool IsFateUnlocked(FateData fateData)
	{
		return _UnlockedFates[(int)fateData.character].Contains(fateData);
	}
	
	public List<List<FateData>> GetAllFates()
	{
		return _AllFates;
	}
	
	public FateData GetFateToPlay(CharacterEnum character)
	{
		int characterIndex = (int)character;
		int unlockedFateCount = _UnlockedFates[characterIndex].Count;
		if (unlockedFateCount == 0)
		{
			return null;
		}
		// The int overload of Random.Range excludes the maximum: with 3 unlocked fates the index
		// is 0, 1 or 2.
		return _UnlockedFates[characterIndex][Random.Range(0,unlockedFateCount)];
	}
}
