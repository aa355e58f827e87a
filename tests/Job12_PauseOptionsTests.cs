// Job 12, pause and options: the pause button of the HUD over the Start scene booted to the title,
// the pause, options and video settings panels as their prefabs hold them (in the Resources), and
// the options read back by the next boot.
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static TestScenes;

/// <summary>
/// Each test boots the Start scene to the title with Boot and clicks the pause button it returns;
/// the first test calls NewStart and Boot a second time, so its last assertions read only what the
/// first boot stored.
/// </summary>
public class Job12_PauseOptionsTests : GameTest
{
	[Fact]
	public void PausesSetsTheOptionsAndTheNextBootReadsThemBack()
	{
		GameObject pause = Boot();
		UICamera.Click(pause);
		EngineLoop.Run(2);
		// A time scale of 0 is how the test tells that the click paused the game.
		Assert.Equal(0f, Time.timeScale);
		UICamera.Click(Panel<Transform>("Pause").Find("Options").gameObject);
		EngineLoop.Run(2);
		// Opening the options takes the Pause panel off the manager's list, and the back buttons
		// later bring it back.
		Assert.Null(scr_PanelManager.Instance.GetPanel("Pause"));

		scr_PanelVolumes volumes = Panel<scr_PanelVolumes>("Options");
		// Setting the value fires the slider's onChange, which Slider wired to ProcessMusicVolume,
		// so the music volume reads 0.4 below without a click.
		volumes.musicVolumeSlider.value = 0.4f;
		UICamera.Click(volumes.transform.Find("Video").gameObject);
		EngineLoop.Run(3);
		scr_PanelVideoSettings video = Panel<scr_PanelVideoSettings>("VideoSettings");
		// Before a preset is picked, vSync is on; the Low preset leaves vsync at its default
		// false, so after the pick the count is 0.
		Assert.Equal(1, QualitySettings.vSyncCount);
		// Each popup value fires the handler named after it (SetPresets, SetResolution,
		// SetFrameLimit), as wired by Popup.
		video.presetSettingsDropDown.value = "Low";
		video.resolutionDropDown.value = "1280x720(60)";
		EngineLoop.Run(3);
		video.frameLimiterDropDown.value = "60";
		Assert.Equal(0.4f, LoF_AudioManager.Instance.volumeParameters.GetMusicVolume(), 3);
		// Expected order: width 1280, height 720, quality level 0, vSync count 0 and a frame rate
		// of 60, matching the resolution and frame limit picked and Low's settings.
		Assert.Equal(new[] { 1280, 720, 0, 0, 60 }, new[] { Screen.width, Screen.height, QualitySettings.GetQualityLevel(), QualitySettings.vSyncCount, Application.targetFrameRate });

		// Back from the video page returns to the options, and the options' back button, flagged
		// isBack, returns to the Pause panel.
		UICamera.Click(video.backButton);
		EngineLoop.Run(2);
		UICamera.Click(volumes.backButton);
		EngineLoop.Run(2);
		Assert.NotNull(scr_PanelManager.Instance.GetPanel("Pause"));
		UICamera.Click(pause);
		EngineLoop.Run(2);
		Assert.Equal(1f, Time.timeScale);
		// Once the game resumes, the title screen is the only panel left on the manager's list.
		Assert.Equal(new[] { "Panel_TitleScreen" }, scr_PanelManager.Instance.panels.ConvertAll(p => p.name));

		// NewStart and a second Boot make the checks below show what the first boot stored and the
		// next boot read back.
		NewStart();
		Boot();
		scr_PerformanceManager performance = scr_PerformanceManager.instance;
		Assert.Equal(0.4f, LoF_AudioManager.Instance.volumeParameters.GetMusicVolume(), 3);
		// Post-effect quality 0 is Low's PostEffectsDefault left at its default; High would give
		// 2.
		Assert.Equal(new[] { 1280, 720, 0, 60 }, new[] { Screen.width, Screen.height, performance.GetPostEffectQuality(), performance.GetFrameLimit() });
		Assert.False(performance.GetVSync() || performance.GetShadow());
		Assert.Equal(60, Application.targetFrameRate);
	}

	// Losing focus pauses as the button does; getting it back leaves the game paused until the
	// player resumes.
	[Fact]
	public void FocusLossPausesUntilTheButtonResumes()
	{
		GameObject pause = Boot();
		// Focus is lost and then regained, each followed by two frames, to check that regaining it
		// does not unpause.
		EngineLoop.Broadcast("OnApplicationFocus", false);
		EngineLoop.Run(2);
		EngineLoop.Broadcast("OnApplicationFocus", true);
		EngineLoop.Run(2);
		Assert.Equal(0f, Time.timeScale);
		Assert.NotNull(scr_PanelManager.Instance.GetPanel("Pause"));

		UICamera.Click(pause);
		EngineLoop.Run(2);
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(scr_PanelManager.Instance.GetPanel("Pause"));
	}

	// A saved resolution that this display does not offer: the list shows the window's size
	// instead, and nothing is applied until the player picks one.
	[Fact]
	public void ASavedResolutionTheDisplayLacksShowsTheWindowSize()
	{
		// The preferences are set before Boot so that the boot reads a resolution of 2560x1440.
		PlayerPrefs.SetInt("LastScreenWidth", 2560);
		PlayerPrefs.SetInt("LastScreenHeight", 1440);
		GameObject pause = Boot();
		UICamera.Click(pause);
		EngineLoop.Run(2);
		UICamera.Click(Panel<Transform>("Pause").Find("Options").gameObject);
		EngineLoop.Run(2);
		UICamera.Click(Panel<Transform>("Options").Find("Video").gameObject);
		EngineLoop.Run(3);

		// The list falls back to 1920x1080(60), the window's size in this run.
		Assert.Equal("1920x1080(60)", Panel<scr_PanelVideoSettings>("VideoSettings").resolutionDropDown.value);
		// The stored width stays 2560 while the screen stays 1920 wide, so the saved value was
		// neither applied nor overwritten.
		Assert.Equal(new[] { 2560, 1920 }, new[] { PlayerPrefs.GetInt("LastScreenWidth"), Screen.width });
	}

	// Quitting from the pause asks first: no leaves the game paused, yes quits.
	[Fact]
	public void QuitFromThePauseAsksFirst()
	{
		GameObject pause = Boot();
		UICamera.Click(pause);
		EngineLoop.Run(2);
		GameObject quit = Panel<Transform>("Pause").Find("Quit").gameObject;
		UICamera.Click(quit);
		EngineLoop.Run(2);
		UICamera.Click(Panel<scr_PanelConfirmation>("Confirm").buttonNo.gameObject);
		EngineLoop.Run(2);
		Assert.Null(scr_PanelManager.Instance.GetPanel("Confirm"));
		// Declining keeps the game paused and still lets it pause.
		Assert.True(scr_InGamePauseButton.onPause && scr_InGamePauseButton.canPause);

		UICamera.Click(quit);
		EngineLoop.Run(2);
		UICamera.Click(Panel<scr_PanelConfirmation>("Confirm").buttonYes.gameObject);
		// No frame is run after the click, so the quit request is made within the click itself.
		Assert.True(EngineLoop.quitRequested);
	}

	// The boot from the loader to the title, the panels' prefabs in the Resources and the HUD's
	// pause button. Returns the button.
	static GameObject Boot()
	{
		BootScenes.Register();
		SceneManager.Load(BootScenes.FirstScene, LoadSceneMode.Single);
		// Eight seconds of game time take the loader through to the title before any panel prefab
		// is registered.
		EngineLoop.RunFor(8f);

		// The prefabs are registered after the boot; the panel manager loads them only when a
		// panel is opened later.
		GameObject pause = PanelPrefab("Pause");
		Child<scr_OptionsButton>(pause, "Options");
		Child<scr_ButtonQuit>(pause, "Quit").pause = true;

		scr_PanelConfirmation confirm = PanelPrefab("Confirm").AddComponent<scr_PanelConfirmation>();
		confirm.buttonYes = Child<UIButton>(confirm.gameObject, "Yes");
		confirm.buttonNo = Child<UIButton>(confirm.gameObject, "No");
		confirm.label = Child<UILabel>(confirm.gameObject, "Label");

		GameObject options = PanelPrefab("Options");
		scr_PanelVolumes volumes = options.AddComponent<scr_PanelVolumes>();
		volumes.musicVolumeSlider = Slider(options, volumes, "ProcessMusicVolume");
		volumes.sfxVolumeSlider = Slider(options, volumes, "ProcessSfxVolume");
		volumes.brightnessVolumeSlider = Slider(options, volumes, "ProcessBrightness");
		volumes.musicMuteCross = Child<UISprite>(options, "MusicMute");
		volumes.sfxMuteCross = Child<UISprite>(options, "SfxMute");
		volumes.resumeButton = Child<Transform>(options, "Resume").gameObject;
		volumes.backButton = Child<scr_OptionsButton>(options, "Back").gameObject;
		volumes.backButton.GetComponent<scr_OptionsButton>().isBack = true;
		volumes.quitButton = Child<scr_ButtonQuit>(options, "Quit").gameObject;
		// One object serves both platforms' language fields, as SkipTuto does below.
		volumes.languageSelectionIos = volumes.languageSelectionPc = Child<Transform>(options, "Language").gameObject;
		volumes.iosGroup = Child<Transform>(options, "Ios").gameObject;
		volumes.pcGroup = Child<Transform>(options, "Pc").gameObject;
		volumes.skipTutoIos = volumes.skipTutoPC = Child<Transform>(options, "SkipTuto").gameObject;
		volumes.dualClickButton = Child<UIToggle>(volumes.pcGroup, "DualClick");
		volumes.quickCastToolTip = Child<Transform>(options, "QuickCastToolTip").gameObject;
		Child<UIButton>(options, "Video").onClick.Add(new EventDelegate(volumes, "OpenVideoSettings"));

		GameObject videoPanel = PanelPrefab("VideoSettings");
		scr_PanelVideoSettings video = videoPanel.AddComponent<scr_PanelVideoSettings>();
		// Low sets only its name, so anti-aliasing, fog, shadow and vsync stay false and post
		// effects 0; High turns each of them on.
		video.presetsValues.Add(new scr_PanelVideoSettings.PresetSettings { name = "Low" });
		video.presetsValues.Add(new scr_PanelVideoSettings.PresetSettings { name = "High", antiAliasingDefault = true, PostEffectsDefault = 2, fog = true, shadow = true, vsync = true });
		// Custom is offered in the list but has no preset entry.
		video.presetSettingsDropDown = Popup(videoPanel, video, "SetPresets", "Low", "High", "Custom");
		// The resolution popup starts with no items.
		video.resolutionDropDown = Popup(videoPanel, video, "SetResolution");
		video.postEffectsDropDown = Popup(videoPanel, video, "SetPostFX", "Off", "Low", "High");
		video.frameLimiterDropDown = Popup(videoPanel, video, "SetFrameLimit", "30", "60", "144");
		video.frameLimiterButton = video.frameLimiterDropDown.gameObject.AddComponent<UIButton>();
		video.frameLimiterLabel = Child<UILabel>(video.frameLimiterDropDown.gameObject, "Label");
		video.frameLimiterDropDownArrow = Child<UISprite>(video.frameLimiterDropDown.gameObject, "Arrow");
		video.frameLimiterTooltip = Child<scr_ToolTip_Zone>(videoPanel, "FrameLimiterToolTip").gameObject;
		video.antiAliasingToggle = Toggle(videoPanel, video, "SetAntiAliasing");
		video.fogToggle = Toggle(videoPanel, video, "SetFog");
		video.shadowToggle = Toggle(videoPanel, video, "SetShadows");
		video.vsyncToggle = Toggle(videoPanel, video, "SetVSYNC");
		video.fullscreenToggle = Toggle(videoPanel, video, "SetWindowed");
		video.sideArtThumb = Child<UISprite>(videoPanel, "SideArt");
		video.backButton = Child<UIButton>(videoPanel, "Back").gameObject;
		video.backButton.GetComponent<UIButton>().onClick.Add(new EventDelegate(video, "BackButton"));

		// The button is inactive while the component is added, so Unity holds back the component's
		// Awake until SetActive(true), after the panel prefabs above exist.
		GameObject button = new GameObject("PauseButton");
		button.SetActive(false);
		button.AddComponent<scr_InGamePauseButton>();
		button.SetActive(true);
		return button;
	}

	static T Panel<T>(string name) where T : Component
	{
		return scr_PanelManager.Instance.GetPanel(name).GetComponent<T>();
	}

	static UISlider Slider(GameObject panel, MonoBehaviour handler, string method)
	{
		// The child is named after the handler method, and its onChange calls that method, so
		// changing the value from code runs the handler.
		UISlider slider = Child<UISlider>(panel, method);
		slider.onChange.Add(new EventDelegate(handler, method));
		return slider;
	}

	static UIToggle Toggle(GameObject panel, MonoBehaviour handler, string method)
	{
		UIToggle toggle = Child<UIToggle>(panel, method);
		toggle.onChange.Add(new EventDelegate(handler, method));
		return toggle;
	}

	static UIPopupList Popup(GameObject panel, MonoBehaviour handler, string method, params string[] items)
	{
		UIPopupList popup = Child<UIPopupList>(panel, method);
		// Items are listed in the given order, and the popup's value is one of these strings.
		popup.items.AddRange(items);
		popup.onChange.Add(new EventDelegate(handler, method));
		return popup;
	}
}
