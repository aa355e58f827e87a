// Job 1, boot to the title: the loader, the loading scene and the Start scene as the start program
// builds them, then the game manager's first game preparation and the state it ends in.
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using LoF;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class Job1_BootTests : GameTest
{
	// The start program run for 600 frames, which quits the game at their end: its data is saved.
	[Fact]
	public void BootsFromTheLoaderToTheTitle()
	{
		typeof(BootScenes).Assembly.GetType("Program").GetMethod("Main", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, new object[] { new[] { "600" } });

		Assert.True(File.Exists(Path.Combine(dataPath, "Save.LoF")));
		Assert.Equal("Start", SceneManager.GetActiveScene().name);
		Assert.IsType<scr_TitleScreen>(scr_GameManager.Instance.currentGameState);
		Assert.Equal(new[] { "Panel_TitleScreen" }, scr_PanelManager.Instance.panels.ConvertAll(panel => panel.name));
	}

	// A run saved in Save.State: a live one is offered to continue (a tester build goes to its own
	// screen instead), a dead one is deleted and the title shown.
	[Theory]
	[InlineData(3, buildTypeEnum.Release, typeof(scr_LoadingState), "Panel_Continue", true)]
	[InlineData(0, buildTypeEnum.Release, typeof(scr_TitleScreen), "Panel_TitleScreen", false)]
	[InlineData(3, buildTypeEnum.Tester, typeof(scr_TesterState), "Panel_TesterTitleScreen", true)]
	public void SavedRunAtBoot(int health, buildTypeEnum build, System.Type state, string panel, bool kept)
	{
		string stateFile = Path.Combine(dataPath, "Save.State");
		using (FileStream file = File.Create(stateFile))
			new BinaryFormatter().Serialize(file, new scr_SaveState { health = health, currentLevel = 2 });

		BootScenes.BuildStartScene(build);
		EngineLoop.RunFor(1f);

		Assert.IsType(state, scr_GameManager.Instance.currentGameState);
		Assert.Contains(panel, scr_PanelManager.Instance.panels.ConvertAll(p => p.name));
		// The game deletes the file on a thread of its own.
		Assert.Equal(kept, !System.Threading.SpinWait.SpinUntil(() => !File.Exists(stateFile), 1000));
		Assert.Equal(kept, scr_SaveManager.instance.saveStateLoading != null);
	}

	// The sound options saved by an earlier session are applied at boot; losing focus at the title
	// mutes everything until focus comes back, which restores them as they were.
	[Fact]
	public void SoundOptionsLoadedAndKeptThroughFocusLoss()
	{
		PlayerPrefs.SetFloat("MusicVolume", 0.3f);
		PlayerPrefs.SetInt("SfxMute", 1);
		BootScenes.BuildStartScene();
		EngineLoop.RunFor(1f);
		LoF_AudioManager_VolumeParameters volume = LoF_AudioManager.Instance.volumeParameters;
		Assert.Equal(0.3f, volume.GetMusicVolume(), 3);
		Assert.True(volume.CheckIfSfxIsMuted());

		EngineLoop.Broadcast("OnApplicationFocus", false);
		EngineLoop.Run(5);
		Assert.True(volume.CheckIfMusicIsMuted());

		EngineLoop.Broadcast("OnApplicationFocus", true);
		EngineLoop.Run(5);
		Assert.Equal(0.3f, volume.GetMusicVolume(), 3);
		Assert.True(volume.CheckIfSfxIsMuted());
	}
}
