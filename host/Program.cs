// The start: plays the engine's part for the boot scenes and runs the stand-in's frame loop until
// the game quits or the frame count given as the first argument is reached, when it quits the
// game. Each change of the game state or of the panels shown is logged.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
	static int Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : 600;
		BootScenes.Register();
		SceneManager.Load(BootScenes.FirstScene, LoadSceneMode.Single);
		int run = 0;
		string shown = State();
		while (!EngineLoop.quitRequested && run < frames)
		{
			EngineLoop.Step();
			run++;
			if (State() != shown)
				Debug.Log("[host] frame " + run + ": " + (shown = State()));
		}
		bool quit = EngineLoop.quitRequested;
		// At the frame count, the window is closed: the game quits as the engine makes it.
		Application.Quit();
		Debug.Log("[host] stopped after " + run + " frames (" + (quit ? "quit" : "frame count reached") + "), scene " + SceneManager.GetActiveScene().name);
		return 0;
	}

	static string State()
	{
		scr_GameManager game = scr_GameManager.Instance;
		if (game == null || game.currentGameState == null)
			return "no game state";
		return "game state " + game.currentGameState.GetType().Name + ", panels " + string.Join(" ", scr_PanelManager.Instance.panels.ConvertAll(panel => panel.name));
	}
}
