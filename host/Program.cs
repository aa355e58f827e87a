// The start: plays the engine's part for the boot scenes and runs the stand-in's frame loop until
// the game quits or the frame count given as the first argument is reached.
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
		int run = EngineLoop.Run(frames);
		Debug.Log("[host] stopped after " + run + " frames (" + (EngineLoop.quitRequested ? "quit" : "frame count reached") + "), scene " + SceneManager.GetActiveScene().name);
		return 0;
	}
}
