using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The lobby between towers: its scene is loaded, the lobby intro plays on the first visit, then
/// the avatar is placed and can walk to the table that leads to the next tower.
/// </summary>
public class scr_Lobby : scr_GameState
{
	public scr_Lobby() : this(false)
	{
	}

	/// <summary>
	/// fromTutorial: the lobby after the controls tutorial; the cards tutorial that follows keeps its flag.
	/// </summary>
	public scr_Lobby(bool fromTutorial)
	{
		name = "Lobby";
		UIname = "Level";

		currentGlobalState = LoF.globalState.inGame;
		currentLevelState = LoF.inGameState.Lobby;
	}

	/// <summary>
	/// Back from the tutorial's tower once its last room is done, the tutorial is over: the game
	/// goes on out of it, without the tutorial manager.
	/// </summary>
	public override void Start()
	{
		base.Start();
		scr_TutorialManager tutorial = scr_TutorialManager.Instance;
		if (tutorial != null && tutorial.lastRoomTutoAlreadyCompleted)
		{
			scr_GameManager.Instance.inTutorial = LoF.InTutorialEnum.NotInTutorial;
			Object.Destroy(tutorial.gameObject);
		}
		// The run's missions page, kept when the last lobby left it open; it closes itself where
		// missions don't apply.
		scr_PanelManager.Instance.GetOrAddPanel("NextMissions");
		scr_GameManager.Instance.StartCoroutine(LoadLobby());
	}

	IEnumerator LoadLobby()
	{
		// Asked before the scene's intro starts, since starting marks it as played.
		bool introWillPlay = scr_Intro.WillPlay();
		yield return SceneManager.LoadSceneAsync("Lobby");

		// The intro calls LoadLobbyStep2 itself when it ends.
		if (!introWillPlay || Object.FindObjectOfType<scr_Intro>() == null)
			LoadLobbyStep2();
	}

	/// <summary>
	/// The lobby is ready: the avatar is put at the lobby's spawn point, the run is saved and the
	/// loading screen can go.
	/// </summary>
	public void LoadLobbyStep2()
	{
		wrp_SpawnPoint spawn = Object.FindObjectOfType<wrp_SpawnPoint>();
		if (spawn != null)
			scr_GOList.Instance.GetCurrentAvatarScript().tr.position = spawn.transform.position;

		scr_GOList.Instance.GetPlayerScript().EnableChar(true);
		scr_GOList.Instance.GetCameraScript().SetForLobby();
		// What covered the screen on the way here (a resumed run covers it with the super black
		// screen and the slider) is lifted. The super black screen is faded only then: a fade of a
		// hidden one would end at once and leave its coroutine set, which locks the buttons.
		scr_PanelManager.Instance.EnableBlackScreen(false);
		if (scr_SaveManager.instance.saveStateLoading)
			scr_PanelManager.Instance.EnableSuperBlackScreen(false);
		scr_PanelManager.Instance.blackSlider.HideSlider();

		scr_SaveManager.instance.SaveCurrentState();
		scr_GameManager.Instance.m_LobbyLoaded = true;

		// Back from the last tower of act 1: the avatar teleports out and the act ends. The end of
		// act 2 is the lobby's ending scene (scr_Ending) on floor 6.
		if (scr_GameManager.levelIndex == 3 && scr_GameManager.actIndex == 1)
			scr_GOList.Instance.GetCurrentAvatarScript().StartEndLobbyTeleport();
	}

	public static void GoToNextTower()
	{
		scr_GameManager.Instance.currentGameState = new scr_Level((LoF.levelsTypeEnum)(scr_GameManager.levelIndex + 1));
	}

	public override bool UseControl()
	{
		return true;
	}
}
