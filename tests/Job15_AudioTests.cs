// Job 15, audio: the audio manager of the Start scene choosing the music and the ambiance as a run
// goes from the title to a tower's rooms; volumes on the VCAs, focus loss, the hurt-sound rate
// limit, the tutorial music and the event components. Events are read on the audio items'
// instances, as FMOD answers for them.
using System;
using System.Reflection;
using FMOD.Studio;
using LoF;
using UnityEngine;
using Xunit;
using static TestScenes;
using Object = UnityEngine.Object;

public class Job15_AudioTests : GameTest
{
	static LoF_AudioManager Audio { get { return LoF_AudioManager.Instance; } }

	[Fact]
	public void MusicAndAmbianceFollowTheRunFromTheTitleToTheRooms()
	{
		Boot();
		StartRun();
		// This seed deals a shop under the first room.
		UnityEngine.Random.InitState(14);
		scr_Level level = EnterTower();
		LoF_AudioList_Musics musics = Audio.musics;
		Assert.Same(musics.menuMusic, musics.currentTrack);
		AssertPlaying(musics.menuMusic, "lobby_status", 1);

		Enter(level, 0);
		Assert.Same(musics.lvl1Music, musics.currentTrack);
		AssertPlaying(musics.lvl1Music, "combat_status", 2);
		Assert.Null(musics.menuMusic.eventInstance);
		// The fight's end, as the boss cinematic resets it, reaches the level music.
		LoF_AudioUtilities.ChangeCombatStatusParametersValue(0);
		AssertPlaying(musics.lvl1Music, "combat_status", 0);

		// Out through the room's exit, back to the table, into the shop.
		level.EndCurrentRoom(true, true);
		EngineLoop.RunFor(3f);
		Enter(level, 2);
		Assert.Equal(roomTypeEnum.Shop, scr_GOList.Instance.GetCurrentRoomScript().myConfig.roomType);
		Assert.Same(musics.shopRoom, musics.currentTrack);
		AssertPlaying(musics.shopRoom);
		Assert.True(Paused(musics.lvl1Music));
		AssertPlaying(Audio.ambiances.windStart);
		AssertPlaying(Audio.ambiances.specialRoom_01_A);
	}

	// A volume reaches the VCA named by its id; a mute sets it to 0 and the unmute gives it back,
	// starting the music of the game state when none plays; music under 0.01 is stopped.
	[Fact]
	public void VolumesAndMutesReachTheVCAs()
	{
		Boot();
		LoF_AudioManager_VolumeParameters volume = Audio.volumeParameters;
		volume.ProcessMusicVolume(0.4f);
		volume.ProcessSfxVolume(0.6f);
		Assert.Equal(new[] { 0.4f, 0.6f }, new[] { Fader(volume.musicIDString), Fader(volume.sfxIDString) });

		volume.MuteMusicVolume(true);
		Assert.Equal(0f, Fader(volume.musicIDString));
		volume.MuteMusicVolume(false);
		Assert.Equal(0.4f, Fader(volume.musicIDString));
		AssertPlaying(Audio.musics.splashMusic);

		volume.ProcessMusicVolume(0.005f);
		Audio.Play_Music();
		Assert.Null(Audio.GetCurrentMusic());
		Assert.Null(Audio.musics.splashMusic.eventInstance);
	}

	// Focus lost: the VCAs muted, the music and the effects paused, the mixer suspended. Focus
	// back: all undone, except a music that was paused before.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void FocusLossPausesEverythingUntilFocusReturns(bool musicPausedBefore)
	{
		Boot();
		// The title's music, and a looping effect as bullet time plays it.
		Audio.Play_Music();
		LoF_AudioItem loop = Audio.uiSFX.bulletTimeGlyphs;
		LoF_AudioUtilities.PlaySFX(loop);
		if (musicPausedBefore)
			Audio.Pause_CurrentMusic();
		LoF_AudioManager_VolumeParameters volume = Audio.volumeParameters;
		float music = volume.GetMusicVolume(), sfx = volume.GetSfxVolume();

		EngineLoop.Broadcast("OnApplicationFocus", false);
		EngineLoop.Run(2);
		Assert.True(Paused(Audio.musics.splashMusic) && Paused(loop) && MixerSuspended());
		Assert.Equal(new[] { 0f, 0f }, new[] { Fader(volume.musicIDString), Fader(volume.sfxIDString) });

		EngineLoop.Broadcast("OnApplicationFocus", true);
		EngineLoop.Run(2);
		Assert.False(Paused(loop) || MixerSuspended());
		Assert.Equal(musicPausedBefore, Paused(Audio.musics.splashMusic));
		Assert.Equal(new[] { music, sfx }, new[] { Fader(volume.musicIDString), Fader(volume.sfxIDString) });
	}

	// After a hurt sound the next waits 1.5 to 2 s; a missing or muted item never plays.
	[Fact]
	public void HurtSoundsAreSpacedByTheirDelay()
	{
		Boot();
		LoF_AudioItem hurt = new LoF_AudioItem();
		Assert.True(Audio.CanPlayHurt(hurt));
		Assert.False(Audio.CanPlayHurt(hurt));
		EngineLoop.RunFor(1.4f);
		Assert.False(Audio.CanPlayHurt(hurt));
		EngineLoop.RunFor(0.7f);
		Assert.True(Audio.CanPlayHurt(hurt));
		EngineLoop.RunFor(2.1f);
		Assert.False(Audio.CanPlayHurt(null));
		Assert.False(Audio.CanPlayHurt(new LoF_AudioItem { dontPlay = true }));
	}

	// The tutorial music takes each phase as its parameter, and resumes when a room paused it.
	[Fact]
	public void TutorialMusicFollowsThePhaseAndResumes()
	{
		Boot();
		Audio.Play_TutorialMusic(0);
		Audio.Pause_CurrentMusic();
		Audio.Play_TutorialMusic(2);
		Assert.Same(Audio.musics.tutorialMusic, Audio.GetCurrentMusic());
		AssertPlaying(Audio.musics.tutorialMusic, "tutorial_progression", 2);
	}

	// A remembered effect that follows the combat status plays with the status as its parameter.
	[Fact]
	public void ACombatAwareEffectPlaysWithTheCombatStatus()
	{
		Boot();
		LoF_AudioUtilities.ChangeCombatStatusParametersValue(2);
		LoF_AudioItem item = new LoF_AudioItem { eventAsset = ScriptableObject.CreateInstance<FMODAsset>(), playWithMemories = true, affectedByCombatStatus = true };
		item.eventAsset.path = "event:/Ambiance/fire";
		LoF_AudioUtilities.PlaySFX(item);
		AssertPlaying(item, "combat_status", 2);
	}

	// An event player set to play on awake plays its event until stopped; an item player plays
	// its item while its object is enabled, and not on a click unless set to.
	[Fact]
	public void EventComponentsPlayAndStop()
	{
		Boot();
		GameObject torch = new GameObject("Torch");
		torch.SetActive(false);
		Fmod_EventPlayer player = torch.AddComponent<Fmod_EventPlayer>();
		player.callBy = CallByEnum.OnAwake;
		player.path = "event:/Ambiance/torch";
		scr_PlayAndKillAudioItem item = torch.AddComponent<scr_PlayAndKillAudioItem>();
		item.playOnEnable = item.stopOnDisable = true;
		item.audioItem = new LoF_AudioItem { eventAsset = ScriptableObject.CreateInstance<FMODAsset>(), playWithMemories = true };
		item.audioItem.eventAsset.path = "event:/Ambiance/fire";
		torch.SetActive(true);
		EngineLoop.Run(3);
		Assert.False(player.HasFinished());
		AssertPlaying(item.audioItem);

		player.StopEvent();
		Assert.True(player.HasFinished());
		torch.SetActive(false);
		Assert.Null(item.audioItem.eventInstance);
		item.playOnEnable = false;
		torch.SetActive(true);
		UICamera.Click(torch);
		Assert.Null(item.audioItem.eventInstance);

		// an event player with no event set only reports it, and can be disabled
		GameObject bare = new GameObject("Bare", typeof(Fmod_EventPlayer));
		EngineLoop.Step();
		bare.SetActive(false);
	}

	static void AssertPlaying(LoF_AudioItem item, string parameter = null, float value = 0f)
	{
		PLAYBACK_STATE state;
		Assert.NotNull(item.eventInstance);
		item.eventInstance.getPlaybackState(out state);
		Assert.NotEqual(PLAYBACK_STATE.STOPPED, state);
		Assert.False(Paused(item));
		if (parameter == null)
			return;
		ParameterInstance p;
		float v;
		item.eventInstance.getParameter(parameter, out p);
		p.getValue(out v);
		Assert.Equal(value, v);
	}

	static bool Paused(LoF_AudioItem item)
	{
		bool paused;
		item.eventInstance.getPaused(out paused);
		return paused;
	}

	static float Fader(string vcaId)
	{
		Guid id;
		VCA vca;
		float level;
		Util.ParseID(vcaId, out id);
		FMODUnity.RuntimeManager.StudioSystem.getVCAByID(id, out vca);
		vca.getFaderLevel(out level);
		return level;
	}

	static bool MixerSuspended()
	{
		return (bool)typeof(FMOD.System).GetProperty("isSuspended", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(FMODUnity.RuntimeManager.LowlevelSystem);
	}

	// The Start scene booted to the title, with the prefabs of the Resources that a run reaches.
	static void Boot()
	{
		BootScenes.BuildStartScene();
		scr_TalentTree tree = Panel("TalentTree", typeof(scr_TalentTree)).GetComponent<scr_TalentTree>();
		tree.passiveTreePrefab = tree.attackTreePrefab = tree.mobilityTreePrefab = Prefab("Tree");
		Panel("Background", typeof(scr_Panel_Background));
		Panel("LoadingScreen", typeof(scr_LoadingScreen));
		HudPanel();
		MissionsPage();
		Panel("Card", typeof(scr_PanelCard));
		Resources.assets["Panels/Tower_3DKit"] = TowerKit();
		EngineLoop.RunFor(1f);
	}

	// Aeon on normal, as the character selection starts a run: the lobby.
	static void StartRun()
	{
		scr_GOList.Instance.SetAvatar(CharacterEnum.Aeon);
		scr_GameManager.Instance.ChangeDifficulty((int)Difficulty.NormalMode, CharacterEnum.Aeon);
		scr_GameManager.Instance.InitializePowerStatus(CharacterEnum.Aeon);
		scr_TitleScreen.GoToLobby();
		EngineLoop.RunFor(2f);
	}

	static void Enter(scr_Level level, int card)
	{
		UICamera.Click(level.cardTable.FindCard(card).gameObject);
		EngineLoop.RunFor(3f);
		Assert.Equal(inGameState.Room, level.currentLevelState);
	}

	// A panel of the Resources folder.
	static GameObject Panel(string name, Type script)
	{
		GameObject panel = Prefab("Panel_" + name);
		panel.AddComponent<UIPanel>();
		Wire(panel, script);
		Resources.assets["Panels/Panel_" + name] = panel;
		return panel;
	}
}
