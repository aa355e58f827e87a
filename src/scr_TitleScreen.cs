using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The title screen state: its panel, from which a run, the tutorial or the lobby is started.
/// </summary>
public class scr_TitleScreen : scr_GameState
{
	/// <summary>
	/// reloadScene brings the title scene back, as when coming back from a run.
	/// </summary>
	public scr_TitleScreen(bool reloadScene)
	{
		name = "TitleScreen";
		UIname = "TitleScreen";

		currentGlobalState = LoF.globalState.SplashScreen;
		currentLevelState = LoF.inGameState.NotInLevel;

		if (reloadScene)
			SceneManager.LoadScene("Start", LoadSceneMode.Single);
	}

	/// <summary>
	/// Starts the tutorial from the beginning, as a new run.
	/// </summary>
	public static void GotoTutorial()
	{
		scr_SaveManager.instance.DeleteSaveState();
		scr_GameManager.Instance.PrepareNewGame();
		DrawRunCards();
		// No character selection comes before the tutorial: the hero's powers are set up here.
		scr_GameManager.Instance.InitializePowerStatus(scr_GOList.Instance.currentCharacter);
		scr_GOList.Instance.GetCurrentAvatarScript().StartGame();
		scr_GameManager.Instance.currentGameState = new scr_TutorialState();
	}

	/// <summary>
	/// Starts a run in the lobby: a new one, or the saved one when loadingSave is set. The avatar
	/// takes its starting resources and powers, or those of the save being loaded.
	/// </summary>
	public static void GoToLobby(bool loadingSave = false)
	{
		if (!loadingSave)
			scr_SaveManager.instance.DeleteSaveState();

		scr_GameManager.Instance.PrepareNewGame();
		DrawRunCards();
		scr_GOList.Instance.GetCurrentAvatarScript().StartGame();
		scr_GameManager.Instance.StartTimer();
		scr_GameManager.GoToLobby();
	}

	/// <summary>
	/// The towers of the run that hold a gold card, a trap card, a skip or a sacrificial card are
	/// drawn as the run starts (a continued run draws them again, the save keeping only its tower).
	/// </summary>
	static void DrawRunCards()
	{
		scr_GoldCardManager.Instance.DistributeGoldCards();
		scr_TrapCardManager.Instance.DistributeTrapCards();
		scr_OtherCardManager.Instance.DistributeSpecialCards();
	}
}
