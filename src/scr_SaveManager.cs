/*
 * Persists player progress in two stores and keeps a separate snapshot of a run in progress. Typed
 * getters and setters send each key either to Unity PlayerPrefs or to an in-memory dictionary.
 * That dictionary is binary-serialized to Save.LoF on explicit saves, on pause and on quit. On
 * Awake the surviving instance loads the file, and Init checks its DataVersion to migrate or reset
 * older data. Run snapshots come from scr_SaveState.TakeSnapshot and are written to Save.State on
 * a worker thread after a coroutine step, and _StateCo, _Writer and _StateToWrite let a newer save
 * or delete cancel a pending one.
 */
using System;
using Boomlagoon.JSON;
using LoF;
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using Object = UnityEngine.Object;

public class scr_SaveManager : MonoBehaviour
{
	private const string SALT = "SALT_PLACEHOLDER";

	/// <summary>
	/// Written as DataVersion into fresh, migrated and reset data. Init wipes a stored number above
	/// it and migrates one below it.
	/// </summary>
	public const int SAVED_DATA_VERSION = 9;
	
	/// <summary>
	/// Settings that TransferToFile puts back into PlayerPrefs after wiping them. They end up in
	/// both stores, while every other migrated key lands only in the dictionary.
	/// </summary>
	private static string[] _KeysToTransferInPlayerPref = new[]
	{
		//Videos Settings
		"VideoSettingsPresetSelected",
		"LastScreenWidth",
		"LastScreenHeight",
		"LastScreenRefresh",
		"PostEffectQuality",
		"AntiAliasing",
		"FogActive",
		"VSyncActive",
		"ShadowActive",
		"FrameLimit",
		
		//Audio Setting
		"MusicVolume",
		"SfxVolume",
		
		//Display
		"Brightness",
		
		//Audio
		"MusicMute",
		"SfxMute",

		//Other Save
		"LastCollectionSection",
		
		//Control
		"IngameJoystickMapCount",
		"IngameJoystickMapSaveData0",
		"IngameJoystickMapSaveData1",
		"IngameJoystickMapSaveData2",
		"UserInput",
		
		//Difficulty
		"SideBarsArt",
		
		"LastUsedJoystickName",
		"UpPrim",
		"DownPrim",
		"LeftPrim",
		"RightPrim",
		"BasicAttackPrim",
		"RelicPrim",
		"MobilityPrim",
		"Exit Button LeftPrim",
		"Exit Button RightPrim",
		"CamShakeStrenght"
	};

    /// <summary>
    /// Passed to ResetData when Init resets data older than version 8, so tutorial completion and
    /// the death count survive that wipe.
    /// </summary>
    private static string[] _KeysToKeepOnReset = new[]
	{
		"CardsTutorialCompleted",
		"ControlsTutorialCompleted",
		"PlayerDieCount",
	};
    
    /// <summary>
    /// Backing store for every getter and setter called with playerPref false. It reaches disk only
    /// through SaveFile, and LoadFile, TransferToFile and ResetData replace it wholesale.
    /// </summary>
    private Dictionary<string, object> _Data = new Dictionary<string, object>();

	public static scr_SaveManager instance;


    /// <summary>
    /// Raised by ResetData when the cards tutorial was already completed, and consumed once by
    /// MustPopContentPopup.
    /// </summary>
    private bool _MustPopContentPopup;
    
    /// <summary>
    /// Snapshot read back by TryLoadState. While it is non-null, SaveCurrentState does nothing, and
    /// it stays set until DeleteSaveState or a failed load clears it.
    /// </summary>
    private scr_SaveState _Save;

    public scr_SaveState saveStateLoading
    {
        get => _Save;
        set => _Save = value;
    }

    /// <summary>
    /// Set in Awake. The static state-file helpers read it, so they depend on an instance having
    /// woken first.
    /// </summary>
    private static string _statePath;

    private void Awake()
    {
	    // A second manager destroys itself, but only after the surviving instance has been moved
	    // under the newcomer's parent.
	    if (instance)
	    {
		    instance.transform.parent = transform.parent;
		    Destroy(gameObject);
		    return;
	    }

	    instance = this;
	    // Must come before Init, because a reset during Init reaches DeleteSaveState, which builds
	    // on _statePath.
	    SaveSaveStateFilePath();
	    DontDestroyOnLoad(gameObject);
	    Init();
    }

    /// <summary>
    /// Returns true at most once per raised flag, because reading the flag clears it.
    /// </summary>
    public bool MustPopContentPopup()
    {
	    if (_MustPopContentPopup)
	    {
		    _MustPopContentPopup = false;
		    return true;
	    }

	    return false;
    }
    

    /// <summary>
    /// Writes only when the app enters pause, not when it resumes.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause) SaveFile();
    }

    private void OnApplicationQuit()
    {
        SaveFile();
    }

    /// <summary>
    /// The file is loaded first, so an int DataVersion stored there wins. PlayerPrefs is consulted
    /// only when the file has none.
    /// </summary>
    private void Init()
    {
        LoadFile();

        //Get version
        int version = GetInt("DataVersion", 0, false);
        if (version == 0)
        {
            version = PlayerPrefs.GetInt("DataVersion"); //try to get the data version in player pref
        }

        // Zero from both sources means no prior data. The dictionary starts empty, gets the
        // current version and gets a language, which GetLanguage now takes from the system
        // setting, and nothing reaches disk until the next SaveFile.
        if (version == 0) //First Time Playing
        {
	        _Data = new Dictionary<string, object>();
	        
	        SetInt("DataVersion", SAVED_DATA_VERSION, false);
	        SetString("Language", GetLanguage(), false);
        }
        else if (version > SAVED_DATA_VERSION) //Old Game Version on New Data
        {
            Debug.LogError("ERROR 25 : Saved data for a more recent version of the game");
            ResetData();
            Debug.LogError("All Saved progress deleted, have fun with your old version");
        }
        else if (version < SAVED_DATA_VERSION) //Data need possible updated
        {
            // With SAVED_DATA_VERSION at 9, every older version migrates. Version 7 is moved from
            // PlayerPrefs into the dictionary and stamped 9, and then ShouldResetData(7) wipes all
            // but _KeysToKeepOnReset. Version 8 is migrated and kept.
            if (version < 9)
            {
	            TransferToFile();
            }
            
            if (ShouldResetData(version))
            {
	            ResetData(new List<string>(_KeysToKeepOnReset));
            }
        }
    }

    
    /// <summary>
    /// A language already stored in the dictionary wins. Otherwise the system language maps to one
    /// of nine names, and anything else becomes English.
    /// </summary>
    private string GetLanguage()
    {
	    string lng = GetString("Language", false);

	    if (!String.IsNullOrEmpty(lng))
	    {
		    return lng;
	    }

	    switch (Application.systemLanguage)
	    {
		    case SystemLanguage.English: return "English";
		    case SystemLanguage.French: return "French";
		    case SystemLanguage.Portuguese: return "Portuguese";
		    case SystemLanguage.Spanish: return "Spanish";
		    case SystemLanguage.German: return "German";
		    case SystemLanguage.Italian: return "Italian";
		    case SystemLanguage.Russian: return "Russian";
		    case SystemLanguage.Hungarian: return "Hungarian";
		    case SystemLanguage.Turkish: return "Turkish";
		    default : return "English";
	    }
    }

    /// <summary>
    /// Data from version 8 or later survives an upgrade. For example, 7 returns true and 8 returns
    /// false.
    /// </summary>
    private bool ShouldResetData(int oldVersion)
    {
	    if (oldVersion >= 8)
	    {
		    return false;
	    }

	    return true;
    }

    /// <summary>
    /// Rebuilds _Data from PlayerPrefs. The key list is a JSON string under PlayerPrefKeys holding
    /// Count and Key0 to Key(Count-1), and keys with no readable value are skipped.
    /// </summary>
    private void TransferToFile()
    {
	    _Data = new Dictionary<string, object>();
	    Dictionary<string, object> toSetInPlayerPref = new Dictionary<string, object>();

	    List<string> keys = new List<string>(_KeysToTransferInPlayerPref);
	    List<string> playerPrefKeys = new List<string>();
	    
	    string jsonKeys = PlayerPrefs.GetString("PlayerPrefKeys");
	    if (!string.IsNullOrEmpty(jsonKeys))
	    {
		    JSONObject readJson = JSONObject.Parse(jsonKeys);
		    if (readJson != null)
		    {
			    double count = readJson.GetNumber("Count");

			    // Count is a double, so a fractional count rounds up in effect: a count of 2.5
			    // reads Key0, Key1 and Key2.
			    for (int i = 0; i < count; ++i)
			    {
				    playerPrefKeys.Add(readJson.GetString("Key" + i));
			    }
		    }
	    }

	    foreach (string key in playerPrefKeys)
	    {
		    object getValue = TransferGet(key);
		    if (getValue == null)
		    {
			    continue;
		    }

		    // Settings keys are queued for PlayerPrefs as well, while every transferred key also
		    // goes into _Data.
		    if (keys.Contains(key))
		    {
			    keys.Remove(key);
			    toSetInPlayerPref.Add(key, getValue);
		    }
		    
		    _Data.Add(key, getValue);
	    }
	    
	    // Every value was already read into memory above, so wiping PlayerPrefs loses nothing. The
	    // loop below restores only the queued settings.
	    PlayerPrefs.DeleteAll();

	    foreach (KeyValuePair<string, object> entry in toSetInPlayerPref)
	    {
		    // TransferGet returns only int, float or string. Bools were stored as ints and come
		    // back as ints.
		    if (entry.Value is int)
		    {
			    int value = (int) entry.Value;
			    PlayerPrefs.SetInt(entry.Key, value);
			    continue;
		    }
		    if (entry.Value is float)
		    {
			    float value = (float) entry.Value;
			    PlayerPrefs.SetFloat(entry.Key, value);
			    continue;
		    }
		    if (entry.Value is string)
		    {
			    string value = (string) entry.Value;
			    PlayerPrefs.SetString(entry.Key, value);
			    continue;
		    }
	    }
	    
	    // Stamps the current version and writes Save.LoF at once, so the next launch reads version
	    // 9 from the file.
	    SetInt("DataVersion", SAVED_DATA_VERSION, false);
	    SaveFile();
    }

    /// <summary>
    /// Detects a key's type by probing with the sentinel -1111, which PlayerPrefs returns when
    /// nothing of that type is stored. The first probe that returns something else decides the
    /// type. An int stored as exactly -1111, a float within 0.01 of it, or an empty string yields
    /// null, and the key is dropped.
    /// </summary>
    private object TransferGet(string key)
    {
	    int getInt = PlayerPrefs.GetInt(key, -1111);
	    if (getInt != -1111)
	    {
		    return getInt;
	    }
	    
	    float getFloat = PlayerPrefs.GetFloat(key, -1111);
	    if (Math.Abs(getFloat + 1111) > 0.01f)
	    {
		    return getFloat;
	    }
	    
	    string getString = PlayerPrefs.GetString(key, null);
	    if (!string.IsNullOrEmpty(getString))
	    {
		    return getString;
	    }

	    return null;
    }
    
    
    /// <summary>
    /// Flushes PlayerPrefs and writes the dictionary file. The run snapshot is handled separately
    /// by SaveCurrentState.
    /// </summary>
    public void Save()
    {
	    PlayerPrefs.Save();
	    SaveFile();
    }

    private static void SaveSaveStateFilePath()
    {
	    _statePath = Application.persistentDataPath + "/Save.State";
    }
    
    private static string GetSaveStateFile()
    {
	    return _statePath;
    }

    /// <summary>
    /// Returns false while a save or delete coroutine is pending, when no file exists, or when
    /// reading fails, in which case the file is deleted. True means saveStateLoading was assigned,
    /// though it is null if the file held another type.
    /// </summary>
    public bool TryLoadState()
    {
	    if (_StateCo != null)
	    {
		    return false;
	    }
	    
	    if (!File.Exists(GetSaveStateFile()))
	    {
		    return false;
	    }
	    BinaryFormatter bf = new BinaryFormatter();
	    FileStream file = null;
	    try
	    {
		    file = File.Open(GetSaveStateFile(), FileMode.Open);
		    saveStateLoading = bf.Deserialize(file) as scr_SaveState;
		    file.Close();
		    return true;
	    } catch (Exception e)
	    {
		    Debug.LogError("Error Reading Save State File: " + e.StackTrace);
		    saveStateLoading = null;
		    if (file != null)
		    {
			    file.Close();
		    }
		    DeleteSaveState();
		    return false;
	    }
    }

    /// <summary>
    /// Waits frameDelay frames before snapshotting. With 0 the loop yields nothing, and the
    /// snapshot is taken within this call.
    /// </summary>
    public void SaveCurrentState(int frameDelay)
    {
	    StartCoroutine(SaveCurrentStateIn(frameDelay));
    }

    private IEnumerator SaveCurrentStateIn(int frameDelay)
    {
	    for (int i = 0; i < frameDelay; i++)
	    {
		    yield return null;
	    }
	    SaveCurrentState();
    }

    private Coroutine _StateCo;
    private Thread _Writer;
    private scr_SaveState _StateToWrite;
    
    /// <summary>
    /// Skipped while a loaded snapshot is held, so the file behind it is not replaced until
    /// DeleteSaveState clears it.
    /// </summary>
    public void SaveCurrentState()
    {
	    if (saveStateLoading)
	    {
		    return;
	    }

	    // Clean stops any pending coroutine or writer thread. If it stopped something, the new
	    // coroutine first waits 0.25 s of unscaled time.
	    bool wait = Clean();

	    _StateCo = StartCoroutine(SaveCurrentStateCo(wait));
    }

    /// <summary>
    /// Returns true when it had something to stop, and callers turn that into a delay before
    /// touching the file again.
    /// </summary>
    private bool Clean()
    {
	    bool wait = false;

	    if (_StateCo != null)
	    {
		    StopCoroutine(_StateCo);
		    wait = true;
	    }

	    if (_Writer != null)
	    {
		    _Writer.Abort();
		    wait = true;
	    }
	    
	    return wait;
    }

    private IEnumerator SaveCurrentStateCo(bool wait)
    {
	    // Taken before the first yield, so it captures the game as it is when SaveCurrentState is
	    // called. It is null when CanSave refuses.
	    _StateToWrite = scr_SaveState.TakeSnapshot();
	    if (wait)
	    {
		    yield return LoF.Utils.WaitForSecondsUnscaled(0.25f);
	    }
	    yield return null;
	    
	    // A null snapshot, meaning saving is not allowed right now, removes any old state file
	    // instead of writing one.
	    if (_StateToWrite)
	    {
		    _Writer = new Thread(WriteStateThread);
		    _Writer.Start();
	    }
	    else
	    {
		    _Writer = new Thread(DeleteStateThread);
		    _Writer.Start();
	    }
	    
	    // Cleared once the thread starts, which lets TryLoadState proceed. The thread itself stays
	    // in _Writer so that Clean can abort it.
	    _StateCo = null;
    }
    
    /// <summary>
    /// Runs on the worker thread. FileMode.Create truncates any existing Save.State before
    /// serializing, and an abort closes the file.
    /// </summary>
    private void WriteStateThread()
    {
	    BinaryFormatter bf = new BinaryFormatter();
	    FileStream file = File.Open(GetSaveStateFile(), FileMode.Create);
	    try{
		    bf.Serialize(file, _StateToWrite);
		    file.Close();
	    } catch (ThreadAbortException)
	    {
		    file.Close();
	    }
	    
	    _StateToWrite = null;
    }

    /// <summary>
    /// Clears the held snapshot even when no file exists. The deletion then goes through the same
    /// cancel, delay and thread path as a save.
    /// </summary>
    public void DeleteSaveState()
    {
	    saveStateLoading = null;
	    
	    if (!File.Exists(GetSaveStateFile()))
	    {
		    return;
	    }

	    bool wait = Clean();
	    
	    _StateCo = StartCoroutine(DeleteSaveCo(wait));
    }

    private IEnumerator DeleteSaveCo(bool wait)
    {
	    if (wait)
	    {
		    yield return LoF.Utils.WaitForSecondsUnscaled(0.25f);
	    }

	    yield return null;
	    
	    _Writer = new Thread(DeleteStateThread);
	    _Writer.Start();
	    
	    _StateCo = null;
    }
    
    /// <summary>
    /// Rechecks that the file exists when the thread runs, and logs failures instead of throwing.
    /// </summary>
    private void DeleteStateThread()
    {
	    if (!File.Exists(GetSaveStateFile()))
	    {
		    return;
	    }
	    
	    try
	    {
		    File.Delete(GetSaveStateFile());
		    Debug.Log("State Deleted");
	    }
	    catch (IOException e)
	    {
		    Debug.LogError("Save.State could not be deleted...\n" + e.Message);
	    } catch (ThreadAbortException)
	    {
		    Debug.LogError("File deletion cancelled");
	    }
    }
    
    /// <summary>
    /// Deletes on the calling thread without an instance and does not cancel coroutines or threads
    /// in flight.
    /// </summary>
    public static void StaticDeleteSaveState()
    {
	    Debug.Log("Deleting State");
	    if (!File.Exists(GetSaveStateFile()))
	    {
		    return;
	    }
	    
	    try
	    {
		    File.Delete(GetSaveStateFile());
	    }
	    catch (IOException e)
	    {
		    Debug.LogError("Save.State could not be deleted...\n" + e.Message);
	    }
    }
    
    
    public void SaveFile()
    {
        SaveDataTofile(_Data);
    }

    private void LoadFile()
    {
        _Data = GetDataFromFile();
    }

    /// <summary>
    /// Replaces Save.LoF with the whole dictionary. The public setters store only ints, floats and
    /// strings, all of which BinaryFormatter can serialize.
    /// </summary>
    private static void SaveDataTofile(Dictionary<string, object> data)
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Open(Application.persistentDataPath + "/Save.LoF", FileMode.Create);
        bf.Serialize(file, data);
        file.Close();
    }
    
    /// <summary>
    /// Never returns null. A missing or unreadable file yields an empty dictionary, which Init
    /// reads as DataVersion 0.
    /// </summary>
    private static Dictionary<string, object> GetDataFromFile()
    {
        BinaryFormatter bf = new BinaryFormatter();
        Dictionary<string, object> data = null;
        if (File.Exists(Application.persistentDataPath + "/Save.LoF"))
	    {
		    FileStream file = File.Open(Application.persistentDataPath + "/Save.LoF", FileMode.Open);
		    try
		    {
			    data = bf.Deserialize(file) as Dictionary<string, object>;
		    }
		    catch (Exception e)
		    {
			    Debug.LogError("Error Reading Save File: " + e.StackTrace);
			    data = null;
		    }
		    file.Close();
	    }

        return data ?? new Dictionary<string, object>();
    }

    /// <summary>
    /// Any failure to delete is ignored.
    /// </summary>
    private static void DeleteFile()
    {
	    try
	    {
		    File.Delete(Application.persistentDataPath + "/Save.LoF");
	    }
	    catch
	    {
		    // ignored
	    }
    }
    
    /// <summary>
    /// Static reset that removes the state file and writes a file holding only DataVersion. It
    /// changes only files on disk, not a running instance's _Data.
    /// </summary>
    public static void ResetDatas()
    {
	    StaticDeleteSaveState();
	    Dictionary<string, object> cleanData = new Dictionary<string,object>();
	    cleanData.Add("DataVersion", scr_SaveManager.SAVED_DATA_VERSION);
	    SaveDataTofile(cleanData);
    }

    /// <summary>
    /// Keeps the listed keys that exist, adds DataVersion and Language, and writes the file.
    /// GetLanguage runs while the old dictionary is still in place, so the stored language carries
    /// over.
    /// </summary>
    public void ResetData(List<string> extraKeysToKeep = null)
    {
	    DeleteSaveState();
	    
	    if (extraKeysToKeep == null)
	    {
		    extraKeysToKeep = new List<string>();
	    }
	    
	    //Reset the _Data but keep some Values
	    Dictionary<string, object> cleanData = new Dictionary<string, object>();
	    foreach (string key in extraKeysToKeep)
	    {
		    if (_Data.ContainsKey(key))
		    {
			    cleanData.Add(key, _Data[key]);
		    }
	    }
	    
	    cleanData.Add("DataVersion", scr_SaveManager.SAVED_DATA_VERSION);
	    cleanData.Add("Language", GetLanguage()); //Keep the language
	    
	    _Data = cleanData;

	    // True only when CardsTutorialCompleted was kept and set. In that case character 0 starts
	    // at level and mission 1 and the others at 0. scr_Player's missionCount[0..3] are then
	    // written as MissionCompleted for characters 0 to 3, and the popup is flagged.
	    if (GetBool("CardsTutorialCompleted", false, false))
	    {
		    JSONObject missionSave = new JSONObject();
		    missionSave.Add("PlayerLevelChar0", 1);
		    missionSave.Add("PlayerMissionsChar0", 1);
		    missionSave.Add("PlayerLevelChar1", 0);
		    missionSave.Add("PlayerMissionsChar1", 0);
		    missionSave.Add("PlayerLevelChar2", 0);
		    missionSave.Add("PlayerMissionsChar2", 0);
		    missionSave.Add("PlayerLevelChar3", 0);
		    missionSave.Add("PlayerMissionsChar3", 0);
		    SetJson("PlayerMissions", missionSave);
		    
		    for( int i = 0; i < 4; i++ )
		    {
			    int toSet = scr_Player.Instance.missionCount[i];
			    
			    scr_StatsManager.Instance.SetStat(
				    "MissionCompleted",
				    toSet,
				    (CharacterEnum)i,
				    StatOverride.KeepNew
			    );
		    }

		    _MustPopContentPopup = true;
	    }
	    
	    SaveFile();
    }

    /// <summary>
    /// Wipes all PlayerPrefs and the dictionary file, but neither Save.State nor a running
    /// instance's _Data.
    /// </summary>
    public static void ResetAllDatas()
    {
        PlayerPrefs.DeleteAll();
        DeleteFile();
    }

    /// <summary>
    /// JSON is stored as its string form, so it is saved like any other string key.
    /// </summary>
    public void SetJson(string key, JSONObject jsonObject)
    {
	    Set(key, jsonObject.ToString());
    }
    
    /// <summary>
    /// Returns null for a missing or empty value. Unparseable text resets the data, requests quit
    /// and also returns null.
    /// </summary>
    public JSONObject GetJson(string key)
    {
	    string jsonStr = Get(key) as string;
	    if (string.IsNullOrEmpty(jsonStr))
	    {
		    return null;
	    }

	    JSONObject json = null;
	    try
	    {
		    json = JSONObject.Parse(jsonStr);
	    }
	    catch (Exception)
	    {
		    Debug.LogError(string.Format("Data unreadable : {0}, player pref reseting...", key));
		    ResetData();
		    Debug.LogError("Player pref now cleared, please restart your game, sorry for the inconvenience");
		    Application.Quit();
	    }
	    return json;
    }

    #region Setter / Getter

    /// <summary>
    /// The playerPref flag picks the store for each call. A key written to one store is not visible
    /// from the other, so reads must pass the same flag.
    /// </summary>
    public void SetString(string key, string data, bool playerPref)
    {
        Test(key, playerPref);
        if (playerPref)
        {
            PlayerPrefs.SetString(key, data);
            return;
        }
        Set(key, data);
    }
    
    public string GetString(string key, string defaultValue, bool playerPref)
    {
        string get = GetString(key, playerPref);
        return string.IsNullOrEmpty(get) ? defaultValue : get;
    }

    /// <summary>
    /// From the dictionary, a missing key gives the empty string, and a non-string value gives
    /// null.
    /// </summary>
    public string GetString(string key, bool playerPref)
    {
        Test(key, playerPref);
        if (playerPref)
        {
            return PlayerPrefs.GetString(key);
        }

        object data = Get(key) ?? string.Empty;
        return data as string;
    }

    public void SetInt(string key, int data, bool playerPref)
    {
        Test(key, playerPref);
        if (playerPref)
        {
            PlayerPrefs.SetInt(key, data);
            return;
        }
        Set(key, data);
    }
    
    /// <summary>
    /// A dictionary value is returned only when it is a boxed int. A float under the same key falls
    /// back to defaultValue.
    /// </summary>
    public int GetInt(string key, int defaultValue, bool playerPref)
    {
        Test(key, playerPref);
        if (playerPref)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }
        object get = Get(key);
        return get is int ? (int)get : defaultValue;
    }

    /// <summary>
    /// Bools are stored as 1 or 0 in both stores, and GetBool treats only 1 as true.
    /// </summary>
    public void SetBool(string key, bool data, bool playerPref)
    {
        Test(key, playerPref);
        if (playerPref)
        {
            PlayerPrefs.SetInt(key, data ? 1 : 0);
            return;
        }
        Set(key, data ? 1 : 0);
    }
    
    public bool GetBool(string key, bool defaultValue, bool playerPref)
    {
        Test(key, playerPref);
        if (playerPref)
        {
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
        }
        object get = Get(key);
        return get is int ? (int)get == 1 : defaultValue;
    }

    public void SetFloat(string key, float value, bool playerPref)
    {
        Test(key, playerPref);
        if (playerPref)
        {
            PlayerPrefs.SetFloat(key, value);
            return;
        }
        Set(key, value);
    }
    
    /// <summary>
    /// Only a boxed float matches, so an int stored under the key returns defaultValue.
    /// </summary>
    public float GetFloat(string key, float defaultValue, bool playerPref)
    {
        Test(key, playerPref);
        if (playerPref)
        {
            return PlayerPrefs.GetFloat(key, defaultValue);
        }
        object get = Get(key);
        return get is float ? (float)get : defaultValue;

    }

    /// <summary>
    /// Adds or overwrites. The change stays in memory until SaveFile runs.
    /// </summary>
    private void Set(string key, object value)
    {
	    if (_Data.ContainsKey(key))
	    {
		    _Data[key] = value;
		    return;
	    }
	    
	    _Data.Add(key, value);
    }

    /// <summary>
    /// A missing key gives null, which the typed getters turn into their defaults.
    /// </summary>
    private object Get(string key)
    {
	    return _Data.ContainsKey(key) ? _Data[key] : null;
    }

    private void Test(string key, bool playerPref)
    {

    }
    

    #endregion
}

/// <summary>
/// Snapshot of a run in progress, serialized whole by BinaryFormatter to Save.State, private fields
/// included. Changing its fields can make existing files fail to load, and TryLoadState answers
/// such a failure by deleting the file.
/// </summary>
[Serializable]
public class scr_SaveState
{
    private int _StateVersion = 0;
    
    public Difficulty difficulty;
    public int currentLevel;
    public int bossRuneFound;
    public bool continueUsed;
    public bool inLobby;
    public float playthroughTimer;
    public CharacterEnum currentCharacter;
    public int extraShadowWalkCharge;
    public int extraGlyphCharge;
    public int extraMaxHealth;
    
    public int rasimovCurrentSouls;
    public int rasimovCurrentLevel;
    public bool rasimovBloodyKarmaActive;
    public bool rasimovHardToKillUsed;
    public bool rasimovInLevelUpState;
    public int rasimovLevelUpLevelIndex;

    public int health;
    public int key;
    public int power;
    public int mana;

    public int glyphKey;
    
    /// <summary>
    /// Base64 text of a BinaryFormatter-serialized SavedCards, written by SaveRoomConfigs and read
    /// by GetRoomConfigs.
    /// </summary>
    public string roomConfigList;
    
    public int bypassRoomCharge;
    public int runeRevealerCharge;
    public int changeCardCharge;
    public int specialCardCharge;
    public int compassCardCharge;
    
    public SavedMissionState mission1State;
    public SavedMissionState mission2State;
    public Dictionary<int, bool> missionUsedLastTime;
    public List<int> recentlyCompletedMissionsID;

    public int shownMission;
    public int shownLevel;
    
    public List<int> missionCount;

    public int missionSwapRandomSeed;
    
    public List<SavedStat> stats;
    
    public List<int> glyphList;
    public List<string> upgradedRelics;
    public int currentGlyph;

    public Dictionary<string, SavedPower> mobilities;
    public Dictionary<string, SavedPower> passives;
    public Dictionary<string, SavedPower> attackPowers;

    public bool hasBoughtMobilitySkill;
    public bool hasBoughtPassiveSkill;
    public bool hasBoughtAttackSkill;

    public float score;

    public bool hitInLevel;


    [Serializable]
    public struct SavedStat
    {
        public achievementPeriod period;
        public string name;
        public int value;
    }
    
    [Serializable]
    public struct SavedMissionState
    {
        public int missionID;
        
        public double progress;
        public bool completed;
        public bool failed;
        
        public int numberOfSuccess;
        public int numberOfSelected;
    }

    [Serializable]
    public struct SavedPower
    {
        public int randomID;
        public aptitudeStateEnum currentState;
        public int price;
        public int nonDiscountedPrice;
        public int tier;
    }

    /// <summary>
    /// Wrapper that lets the room config list be serialized as a single object.
    /// </summary>
    [Serializable]
    public class SavedCards
    {
        public List<scr_RoomConfig> roomConfigs;
    }

    /// <summary>
    /// Any failure yields an empty list instead of an exception. This covers a null or non-Base64
    /// string and a payload that is not SavedCards.
    /// </summary>
    public List<scr_RoomConfig> GetRoomConfigs()
    {
        try
        {
	        BinaryFormatter bf = new BinaryFormatter();
	        SavedCards savedCards;

	        using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(roomConfigList)))
	        {
		        savedCards = bf.Deserialize(ms) as SavedCards;
	        }

	        return savedCards.roomConfigs;
        }
        catch
        {
	        return new List<scr_RoomConfig>();
        }
    }

    public void SaveRoomConfigs(List<scr_RoomConfig> cards)
    {
        SavedCards savedCards = new SavedCards();
        savedCards.roomConfigs = cards;
        
        BinaryFormatter bf = new BinaryFormatter();
        
        using (MemoryStream tempstream = new MemoryStream()) {
	        bf.Serialize(tempstream, savedCards);
	        tempstream.Position = 0;
	        roomConfigList = System.Convert.ToBase64String(tempstream.ToArray());
        }
        
    }



    /// <summary>
    /// Returns the stored dictionary for the three listed categories, which stays null until a
    /// manager fills it. Other categories get a new empty dictionary that is not kept.
    /// </summary>
    public Dictionary<string, SavedPower> GetPower(aptitudeCategoryEnum cat)
    {
        switch (cat)
        {
	        case aptitudeCategoryEnum.Passive:
		        return passives;
	        case aptitudeCategoryEnum.BasicAttack:
		        return attackPowers;
	        case aptitudeCategoryEnum.Mobility:
		        return mobilities;
        }

        return new Dictionary<string, SavedPower>();
    }

    /// <summary>
    /// Refuses outside a real level: at level index 0, in any tutorial, on the victory screen, or
    /// with no level state.
    /// </summary>
    private static bool CanSave()
    {
        if (scr_GameManager.levelIndex == 0)
        {
	        return false;
        }

        if (scr_GameManager.Instance.inTutorial != InTutorialEnum.NotInTutorial)
        {
	        return false;
        }

        if (scr_GameManager.Instance.currentGameState.currentLevelState == inGameState.VictoryScreen ||
            scr_GameManager.Instance.currentGameState.currentLevelState == inGameState.NotInLevel)
        {
	        return false;
        }

        return true;
    }

    /// <summary>
    /// Every manager writes its part into the same new object. The mission panel and the card table
    /// contribute only when present, and karma.Save runs after the fields are filled.
    /// </summary>
    public static scr_SaveState TakeSnapshot()
    {
        if (!CanSave())
        {
	        return null;
        }

        scr_SaveState state = new scr_SaveState();
        
        scr_GameManager.Instance.SaveState(state);
        scr_GOList.Instance.GetCurrentAvatarScript().SaveState(state);
        scr_CardPowerManager.instance.SaveState(state);
        scr_ScoreManager.instance.SaveState(state);
        scr_PowerInfoManager.instance.SaveState(state);
        scr_StatsManager.Instance.SaveState(state);
        scr_Player.Instance.SaveState(state);
        
        UIPanel missionPanel = scr_PanelManager.Instance.GetPanel("NextMissions");
        if (missionPanel)
        {
	        missionPanel.GetComponent<scr_Panel_NextMissions>().SaveState(state);
        }

        if (scr_GameManager.Instance.currentGameState is scr_Level)
        {
	        ((scr_Level)scr_GameManager.Instance.currentGameState).cardTable.SaveState(state);
        }

        scr_Player.Instance.karma.Save();
        
        return state;
    }

    /// <summary>
    /// Lets callers test a snapshot with if (state), where null gives false. The == inside compares
    /// references.
    /// </summary>
    public static implicit operator bool(scr_SaveState x)
    {
        return !(x == null);
    }
}
