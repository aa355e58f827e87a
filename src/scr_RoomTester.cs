/*
 * At Start, sets up the dev manager to test one combat room. It turns on cheats, room id display
 * and most skips, and takes the level, room and config from _RoomID and _RoomConfig. It turns off
 * modifiers and challenges. Configure can set these fields beforehand.
 */
using System.ComponentModel;
using LoF;
using UnityEngine;

public class scr_RoomTester : MonoBehaviour
{
    [Category("Only for Combat room")]
    public string _RoomID;   //(works only with Combat room type)
    public string _RoomConfig;  //(works only with Combat room type)
    public int _Difficulty;     //(works only with Combat room type)
    
    public void Configure(string roomID, string roomConfig, int difficulty)
    {
        _RoomID = roomID;
        _RoomConfig = roomConfig;
        _Difficulty = difficulty;
    }
    
    public void StartGame()
    {
    }
    
    void Awake ()
    {
    }
    
    // Use this for initialization
    void Start ()
    {
        ConfigureDev();
    }
    
    void ConfigureDev ()
    {
        scr_DevManager dev = scr_DevManager.Instance;
        
        dev.cheatMode = true;
        dev.alwaysDisplayRoomId = true;
        dev.skipAll = false;
        dev.skipMost = true;
        
        dev.useSpecificLevel = true;
        // The level is the first character of _RoomID parsed as an integer. An empty id, or a
        // first character that is not a digit, throws.
        dev.levelForTest = int.Parse(_RoomID[0].ToString());
        
        dev.useSpecificRoom = true;
        dev.roomForTest = _RoomID;
        dev.configForRoomForTest = _RoomConfig;
        dev.roomType = roomTypeEnum.Combat;
        
        dev.useModifier = false;
        dev.useChallenge = false;
    }
}
