/*
 * Game state for character selection that reports the splash-screen global state and no level; its
 * Start override is empty, so no panel is opened.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Hellmade.Sound;
using UnityEngine.Networking;

public class scr_CharacterSelection : scr_GameState
{
    public scr_CharacterSelection()
    {
        name = "CharacterSelection";

        currentGlobalState = LoF.globalState.SplashScreen;
        currentLevelState = LoF.inGameState.NotInLevel;
    }

    public override void Start()
    {
    }

    /// <summary>
    /// Static and empty, so calling it has no effect.
    /// </summary>
    public static void GoToCreateRoom()
    {
    }
}
