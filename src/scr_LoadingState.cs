using UnityEngine;

/// <summary>
/// The state while the game data is being loaded at boot: the loading panel is shown until the
/// next state takes over.
/// </summary>
public class scr_LoadingState : scr_GameState
{
	public scr_LoadingState()
	{
		name = "Loading";
		UIname = "Loading";

		currentGlobalState = LoF.globalState.SplashScreen;
		currentLevelState = LoF.inGameState.NotInLevel;
	}

	public override void End()
	{
		scr_PanelManager.Instance.DeletePanel(UIname, true);
		base.End();
	}
}
