/*
 * Shows the video options: it loads the saved and current graphics state into the dropdowns and
 * toggles, then sends each later change to scr_PerformanceManager, Screen and scr_SaveManager.
 * OnEnable starts Init as a coroutine with _DuringInit raised, so the change callbacks fired while
 * the widgets are filled do nothing; the flag drops after the next frame's end. Choosing a preset
 * writes its values into the widgets with _SettingPresets raised, so their callbacks apply the
 * settings silently. A manual change made outside a preset moves the preset dropdown to its custom
 * entry. The panel also opens side art selection and reacts through a callback.
 */
using System.Collections;
using System.Collections.Generic;
using LoF;
using UnityEngine;

public class scr_PanelVideoSettings : MonoBehaviour
{
	/// <summary>
	/// One preset's values; its index in presetsValues matches its item index in
	/// presetSettingsDropDown, and PostEffectsDefault is an index into postEffectsDropDown.items.
	/// </summary>
	[System.Serializable]
	public class PresetSettings
	{
		public string name;
		public bool antiAliasingDefault;
		public int PostEffectsDefault;
		public bool fog;
		public bool shadow;
		public bool vsync;
	}
	
	/// <summary>
	/// Preset dropdown items at an index equal to or past this list's count are treated as custom,
	/// and selecting them applies nothing.
	/// </summary>
	public List<PresetSettings> presetsValues = new List<PresetSettings>();
	public UIPopupList presetSettingsDropDown;
	public UIPopupList resolutionDropDown;
	public UIPopupList postEffectsDropDown;
	public UIPopupList frameLimiterDropDown;
	public UIButton frameLimiterButton;
	public UILabel frameLimiterLabel;
	public UISprite frameLimiterDropDownArrow;
	public GameObject frameLimiterTooltip;
	public UIToggle antiAliasingToggle;
	public UIToggle fogToggle;
	public UIToggle shadowToggle;
	public UIToggle vsyncToggle;
	public UIToggle fullscreenToggle;
	public UISprite sideArtThumb;
	public GameObject backButton;
	
	/// <summary>
	/// SetPresets returns early while the preset dropdown data equals this value, so it starts at 0
	/// and selecting index 0 before any other preset has no effect.
	/// </summary>
	private int _LastVisualQuality = 0;
	/// <summary>
	/// While true, every Set method except SetPresets returns at once, so values pushed into
	/// widgets by code are not applied or saved again.
	/// </summary>
	private bool _DuringInit;
	private Resolution _CurrentResolution;
	/// <summary>
	/// Raised only between applying a preset and the end of the following frame, so the resulting
	/// widget callbacks skip the sound and the switch to custom.
	/// </summary>
	private bool _SettingPresets = false;

	private void OnEnable()
	{
		StartCoroutine(Init());
	}

	/// <summary>
	/// Presets are filled last, so the widgets they overwrite already hold their saved values. The
	/// two yields let this frame's change notifications arrive while _DuringInit is still true.
	/// </summary>
	private IEnumerator Init()
	{
		_DuringInit = true;
		_CurrentResolution = Screen.currentResolution;
		
		InitResolutions();
		InitWindowed();
		InitPostFX();
		InitAntiAlias();
		InitShadows();
		InitFog();
		InitVSYNC();
		InitPresets();
		
		UpdateSideArtThumb(scr_SaveManager.instance.GetString("SideBarsArt", "none", true));
		
		yield return null;
		yield return new WaitForEndOfFrame();
		_DuringInit = false;
	}
	
	/// <summary>
	/// Each item's data is its own index, so SetPresets can cast data to int; with no saved choice
	/// the last item is selected.
	/// </summary>
	private void InitPresets()
	{
		for(int i = 0; i < presetSettingsDropDown.items.Count; i++)
		{
			presetSettingsDropDown.itemData.Add(i);
		}

		int _values = scr_SaveManager.instance.GetInt("VideoSettingsPresetSelected", presetSettingsDropDown.itemData.Count - 1, true);
		
		presetSettingsDropDown.value = presetSettingsDropDown.items[_values];
	}

	/// <summary>
	/// Adds one item per Screen.resolutions entry, labelled like "1920x1080(60)" and carrying the
	/// Resolution as data, and selects the entry matching the saved width, height and refresh rate.
	/// If none matches, it searches again using the actual window size and current refresh rate; if
	/// that also fails, no item is selected.
	/// </summary>
	private void InitResolutions()
	{
		// LAST USED RESOLUTION
		_CurrentResolution.width = scr_SaveManager.instance.GetInt("LastScreenWidth", Screen.currentResolution.width, true);
		_CurrentResolution.height = scr_SaveManager.instance.GetInt("LastScreenHeight", Screen.currentResolution.height, true);
		_CurrentResolution.refreshRate = scr_SaveManager.instance.GetInt("LastScreenRefresh", Screen.currentResolution.refreshRate, true);
		
		bool match = false;
		
		for(int i = 0; i < Screen.resolutions.Length; i++)
		{
			resolutionDropDown.AddItem(Screen.resolutions[i].width + "x" + Screen.resolutions[i].height + "(" + Screen.resolutions[i].refreshRate + ")", Screen.resolutions[i]);

			if(_CurrentResolution.height == Screen.resolutions[i].height && _CurrentResolution.width == Screen.resolutions[i].width && _CurrentResolution.refreshRate == Screen.resolutions[i].refreshRate)
			{
				resolutionDropDown.value = resolutionDropDown.items[i];
				match = true;
			}
		}

		if(!match)
		{
			_CurrentResolution = new Resolution();
			_CurrentResolution.height = Screen.height;
			_CurrentResolution.width = Screen.width;
			_CurrentResolution.refreshRate = Screen.currentResolution.refreshRate;

			for(int i = 0; i < resolutionDropDown.itemData.Count; i++)
			{
				if(_CurrentResolution.height == ((Resolution)resolutionDropDown.itemData[i]).height)
				{
					if(_CurrentResolution.width == ((Resolution)resolutionDropDown.itemData[i]).width)
					{
						if(_CurrentResolution.refreshRate == ((Resolution)resolutionDropDown.itemData[i]).refreshRate)
						{
							resolutionDropDown.value = resolutionDropDown.items[i];
							match = true;
						}
					}
				}
			}
		}
	}

	private void InitWindowed()
	{
		fullscreenToggle.value = Screen.fullScreen;
	}

	/// <summary>
	/// The frame limiter is usable only while vsync is off. The limit is found by comparing item
	/// text with the number's string, so a limit of 60 selects item "60"; Find returns null when
	/// nothing matches, and the last item is then used.
	/// </summary>
	private void InitVSYNC()
	{
		// LAST USED FRAMELIMIT

		bool _limiter = scr_PerformanceManager.instance.GetVSync();
		
		vsyncToggle.value = _limiter;
		
		ActivateFrameLimiter(!vsyncToggle.value);

		frameLimiterDropDown.value = frameLimiterDropDown.items.Find(str => str == scr_PerformanceManager.instance.GetFrameLimit().ToString());
		if(string.IsNullOrEmpty(frameLimiterDropDown.value))
		{
			frameLimiterDropDown.value = frameLimiterDropDown.items[frameLimiterDropDown.items.Count - 1];
		}
	}
	
	private void InitAntiAlias()
	{
		// LAST USED ANTIALIAS

		antiAliasingToggle.value = scr_PerformanceManager.instance.GetAntiAliasing();
	}

	/// <summary>
	/// The saved quality is used directly as an item index, and each item's data is set to its
	/// index so SetPostFX can cast it back to int.
	/// </summary>
	private void InitPostFX()
	{
		// LAST USED POSTFX

		postEffectsDropDown.value = postEffectsDropDown.items[scr_PerformanceManager.instance.GetPostEffectQuality()];

		for(int i = 0; i < postEffectsDropDown.items.Count; i++)
		{
			postEffectsDropDown.itemData.Add(i);
		}
	}

	private void InitFog()
	{
		// LAST USED FOG

		fogToggle.value = scr_PerformanceManager.instance.GetFog();
	}

	private void InitShadows()
	{
		// LAST USED SHADOWS

		shadowToggle.value = scr_PerformanceManager.instance.GetShadow();
	}

	/// <summary>
	/// Called when the preset dropdown changes. The index is saved before the custom check, so a
	/// custom choice is remembered too.
	/// </summary>
	public void SetPresets()
	{
		if(_LastVisualQuality == (int)presetSettingsDropDown.data)
		{
			return;
		}

		PlayButtonSound();
		
		scr_SaveManager.instance.SetInt("VideoSettingsPresetSelected", (int)presetSettingsDropDown.data, true);
		
		_LastVisualQuality = (int)presetSettingsDropDown.data;
		
		if((int)presetSettingsDropDown.data >= presetsValues.Count)
		{
			// "Custom" is selected, nothing to do here

			return;
		}

		PresetSettings _SelectedPreset = presetsValues[(int)presetSettingsDropDown.data];

		// Must be raised before the widgets change so each setter callback applies its value
		// without a sound and without switching back to custom.
		_SettingPresets = true;
		
		antiAliasingToggle.value = _SelectedPreset.antiAliasingDefault;
		postEffectsDropDown.value = postEffectsDropDown.items[_SelectedPreset.PostEffectsDefault];
		fogToggle.value = _SelectedPreset.fog;
		shadowToggle.value = _SelectedPreset.shadow;
		vsyncToggle.value = _SelectedPreset.vsync;

		StartCoroutine(WaitSettingPresets());
	}

	private IEnumerator WaitSettingPresets()
	{
		yield return null;
		yield return new WaitForEndOfFrame();
		_SettingPresets = false;
	}

	/// <summary>
	/// Moves the preset dropdown to the custom entry just past the presets and saves that index.
	/// _DuringInit blocks the other setters until the end of the next frame.
	/// </summary>
	public IEnumerator SetCustomPreset()
	{
		_DuringInit = true;

		presetSettingsDropDown.value = presetSettingsDropDown.items[presetsValues.Count];
		scr_SaveManager.instance.SetInt("VideoSettingsPresetSelected", presetsValues.Count, true);
		
		// SetPresets ignores a later callback whose dropdown data equals this value.
		_LastVisualQuality = 3;
		
		yield return null;
		yield return new WaitForEndOfFrame();

		_DuringInit = false;
	}

	/// <summary>
	/// Applies the selected resolution with the fullscreen toggle's state, stores width, height and
	/// refresh rate for the next InitResolutions, then has the panel manager refresh its screen
	/// size.
	/// </summary>
	public void SetResolution()
	{
		if(_DuringInit)
		{
			return;
		}

		PlayButtonSound();
		
		Resolution _resolution = (Resolution)resolutionDropDown.data;
		
		Screen.SetResolution(_resolution.width, _resolution.height, fullscreenToggle.value, _resolution.refreshRate);
		
		scr_SaveManager.instance.SetInt("LastScreenWidth", _resolution.width, true);
		scr_SaveManager.instance.SetInt("LastScreenHeight", _resolution.height, true);
		scr_SaveManager.instance.SetInt("LastScreenRefresh", _resolution.refreshRate, true);
		
		_CurrentResolution = _resolution;

		scr_PanelManager.Instance.RefreshScreenSize();
	}

	/// <summary>
	/// Same pattern as the other setters: ignore during init, apply the toggle to the performance
	/// manager, then, unless a preset is being applied, play a sound and switch the preset dropdown
	/// to custom.
	/// </summary>
	public void SetAntiAliasing()
	{
		if(_DuringInit)
		{
			return;
		}

		scr_PerformanceManager.instance.SetAntiAliasing(antiAliasingToggle.value);

		if(_SettingPresets)
		{
			// Do not play sound nor set custom preset
			return;
		}

		PlayButtonSound();

		StartCoroutine(SetCustomPreset());
	}

	/// <summary>
	/// Dropdown data is the item index set in InitPostFX.
	/// </summary>
	public void SetPostFX()
	{
		if(_DuringInit)
		{
			return;
		}

		scr_PerformanceManager.instance.SetPostEffectQuality((int)postEffectsDropDown.data);

		if(_SettingPresets)
		{
			// Do not play sound nor set custom preset
			return;
		}

		PlayButtonSound();

		StartCoroutine(SetCustomPreset());
	}

	public void SetFog()
	{
		if(_DuringInit)
		{
			return;
		}

		scr_PerformanceManager.instance.SetFog(fogToggle.value);

		if(_SettingPresets)
		{
			// Do not play sound nor set custom preset
			return;
		}

		PlayButtonSound();

		StartCoroutine(SetCustomPreset());
	}

	public void SetShadows()
	{
		if(_DuringInit)
		{
			return;
		}

		scr_PerformanceManager.instance.SetShadow(shadowToggle.value);

		if(_SettingPresets)
		{
			// Do not play sound nor set custom preset
			return;
		}

		PlayButtonSound();

		StartCoroutine(SetCustomPreset());
	}

	/// <summary>
	/// Turning vsync on greys out the frame limiter; turning it off makes it usable again.
	/// </summary>
	public void SetVSYNC()
	{
		if(_DuringInit)
		{
			return;
		}

		scr_PerformanceManager.instance.SetVSync(vsyncToggle.value);
		ActivateFrameLimiter(!vsyncToggle.value);

		if(_SettingPresets)
		{
			// Do not play sound nor set custom preset
			return;
		}

		PlayButtonSound();

		StartCoroutine(SetCustomPreset());
	}
	
	/// <summary>
	/// When inactive, the dropdown and button are disabled, the arrow and label turn gray, and the
	/// tooltip is shown instead.
	/// </summary>
	private void ActivateFrameLimiter(bool activate)
	{
		frameLimiterDropDown.enabled = activate;
		frameLimiterButton.isEnabled = activate;
		frameLimiterDropDownArrow.color = activate ? Color.white : Color.gray;
		frameLimiterLabel.color = activate ? Color.white : Color.gray;
		frameLimiterTooltip.SetActive(!activate);
	}

	/// <summary>
	/// Ignored while vsync is on. The item text is passed as is, and unlike the other settings this
	/// never switches to the custom preset.
	/// </summary>
	public void SetFrameLimit()
	{
		if(_DuringInit)
		{
			return;
		}
		
		if(vsyncToggle.value)
		{
			return;
		}

		scr_PerformanceManager.instance.SetFrameLimit(frameLimiterDropDown.value);
		
		if(_SettingPresets)
		{
			// Do not play sound
			return;
		}

		PlayButtonSound();
	}

	/// <summary>
	/// Re-applies the current resolution so the new fullscreen state takes effect through
	/// Screen.SetResolution; SetResolution plays its own sound as well.
	/// </summary>
	public void SetWindowed()
	{
		if(_DuringInit)
		{
			return;
		}

		PlayButtonSound();
		
		SetResolution();
	}

	/// <summary>
	/// Does nothing while popup navigation is blocked or the panel manager refuses the lock;
	/// otherwise it shows Options again and removes this panel.
	/// </summary>
	public void BackButton()
	{
		if(UIPopupList.s_blockPanelNavigation)
		{
			return;
		}
		
		if(!scr_PanelManager.Instance.LockButtons())
		{
			return;
		}

		LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false);
		
		scr_PanelManager.Instance.UnhidePanel("Options");
		scr_PanelManager.Instance.DeletePanel("VideoSettings", true);
	}
	
	public void PlayButtonSound()
	{
		LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false);
	}

	public void OnSideArtButtonClicked()
	{
		// Show panel
		
		UIPanel panel = scr_PanelManager.Instance.AddPanel("SideArtSelection", true);
		// The selection panel reports back through SideArtSelectionCallback, and the back button
		// stays hidden until it does.
		panel.GetComponent<scr_PanelSideArtSelection>().SetCallback(SideArtSelectionCallback);
		
		// Hide back button
		
		backButton.SetActive(false);
	}
	
	/// <summary>
	/// A null or empty name means nothing was picked, so the thumb and the saved art stay
	/// unchanged, but the back button is still restored.
	/// </summary>
	private void SideArtSelectionCallback(string artName)
	{
		if(!string.IsNullOrEmpty(artName))
		{
			// Update thumb
		
			UpdateSideArtThumb(artName);
			
			// Save & update
			
			scr_PanelManager.Instance.sidebars.GetComponent<scr_PanelSideBars>().ChangeArt(artName);
			// Saved under the same key that Init reads with the default "none".
			scr_SaveManager.instance.SetString("SideBarsArt", artName, true);
		}
		
		// Show back button
		
		backButton.SetActive(true);
		
		// Controller - reselect
		
		if(scr_UserInput.Instance.usingController)
		{
			// With a controller, hover is cleared on the old selection and on the thumb, then
			// selection moves to the thumb and it is hovered again, so focus lands back on the
			// button that opened the selection.
			UICamera.Notify(UICamera.selectedObject, "OnHover", false);
			UICamera.Notify(sideArtThumb.gameObject, "OnHover", false);
			
			UICamera.selectedObject = sideArtThumb.gameObject;
			
			UICamera.Notify(sideArtThumb.gameObject, "OnHover", true);
		}
	}
	
	private void UpdateSideArtThumb(string artName)
	{
		// Sprite names are the art name with a "thumb_" prefix; the default "none" gives
		// "thumb_none".
		sideArtThumb.spriteName = "thumb_" + artName;
	}
}
