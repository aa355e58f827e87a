/*
 * Runs the options panel: music and effects volume, brightness, mute crosses, platform groups, the
 * quick cast toggle and buttons that open the sub panels. OnEnable calls Init, which picks the iOS
 * or PC group, shows tutorial and language buttons according to the game state, then starts Load
 * to restore saved slider values. _IsLoading keeps the Process and Set methods from saving while
 * loaded values are applied. Volume changes go to the audio manager's volume parameters,
 * brightness goes to scr_RenderSettings, and the mute state follows both the mute buttons and a
 * slider reaching zero.
 */
using System.Collections;
using LoF;
using UnityEngine;

public class scr_PanelVolumes : MonoBehaviour
{
    public UISlider musicVolumeSlider;
    public UISlider sfxVolumeSlider;
    public UISlider brightnessVolumeSlider;
    public UISprite musicMuteCross;
    public UISprite sfxMuteCross;
    public GameObject resumeButton;
    public GameObject backButton;
    public GameObject quitButton;
    public GameObject languageSelectionIos;
    public GameObject languageSelectionPc;
    public GameObject iosGroup;
    public GameObject pcGroup;
    public GameObject skipTutoIos;
    public GameObject skipTutoPC;
    public UIToggle dualClickButton;
    public GameObject quickCastToolTip;

    /// <summary>
    /// Seconds of unscaled time the pointer must stay before the quick cast tooltip appears;
    /// _TimerToTooltip counts up toward it.
    /// </summary>
    public float tooltipDelay = 4f;
    private float _TimerToTooltip;
    /// <summary>
    /// Arrow step in percent of the 0 to 1 slider: 10 moves the slider by 0.1 per press.
    /// </summary>
    public int volumeArrowRatio = 10;
    /// <summary>
    /// Same percent step for brightness; with no initializer it is 0, so the arrows do nothing
    /// unless it is set in the inspector.
    /// </summary>
    public int brightnessArrowRatio;

    /// <summary>
    /// Captured in Init and used by every volume and mute method afterwards.
    /// </summary>
    private LoF_AudioManager_VolumeParameters _VolumeParams;
    /// <summary>
    /// Set only by SetPanelFromSplash and read only through IsPanelFromSplash.
    /// </summary>
    private bool _IsFromSplash;
    /// <summary>
    /// True from the start of Load until the saved mute flags are restored, and while true nothing
    /// is written back to the save.
    /// </summary>
    private bool _IsLoading;
    /// <summary>
    /// Kept so a new hover or a close can stop the pending tooltip delay.
    /// </summary>
    private Coroutine _CurrDelayTooltipCo;

    void OnEnable()
    {
        Init();
    }

    /// <summary>
    /// The resume button is hidden before SetForTuto runs, so it appears only in the tutorial case.
    /// </summary>
    void Init()
    {
        _VolumeParams = LoF_AudioManager.Instance.volumeParameters;

        if(scr_PerformanceManager.instance.BehaveLikeIOS)
        {
            pcGroup.SetActive(false);
            iosGroup.SetActive(true);
        }
        else
        {
            pcGroup.SetActive(true);
            iosGroup.SetActive(false);

            InitDualClickButton();
        }

        // Skip tutorial is offered while a tutorial is running or when one can still start.
        skipTutoIos.SetActive(scr_GameManager.Instance.inTutorial != LoF.InTutorialEnum.NotInTutorial || scr_GameManager.Instance.CanStartTutorial());
        skipTutoPC.SetActive(scr_GameManager.Instance.inTutorial != LoF.InTutorialEnum.NotInTutorial || scr_GameManager.Instance.CanStartTutorial());
        // Language selection appears only on the splash screen or during a tutorial.
        languageSelectionIos.SetActive(scr_GameManager.Instance.currentGameState.currentGlobalState == globalState.SplashScreen || scr_GameManager.Instance.inTutorial != LoF.InTutorialEnum.NotInTutorial);
        languageSelectionPc.SetActive(scr_GameManager.Instance.currentGameState.currentGlobalState == globalState.SplashScreen || scr_GameManager.Instance.inTutorial != LoF.InTutorialEnum.NotInTutorial);

        resumeButton.SetActive(false);

        if (scr_GameManager.Instance.inTutorial != LoF.InTutorialEnum.NotInTutorial&& scr_GameManager.Instance.currentGameState.currentGlobalState != globalState.SplashScreen)
        {
            SetForTuto();
        }

        StartCoroutine(Load());
    }

    /// <summary>
    /// The toggle is checked when needClickOnPC is false.
    /// </summary>
    public void InitDualClickButton()
    {
        bool _temp = scr_GOList.Instance.GetCurrentAvatarScript().mobility.needClickOnPC;

        dualClickButton.Set(!_temp);
    }

    /// <summary>
    /// Flips the click requirement, using mobility's value as the source for both mobility and
    /// relics, saves it only when the dev manager allows loading and saving, then syncs the toggle.
    /// </summary>
    public void ChangePowerBehaviour()
    {
        bool _temp = scr_GOList.Instance.GetCurrentAvatarScript().mobility.needClickOnPC;
        _temp = !_temp;

        scr_GOList.Instance.GetCurrentAvatarScript().mobility.needClickOnPC = _temp;
        scr_GOList.Instance.GetCurrentAvatarScript().relics.needClickOnPC = _temp;

        if(scr_DevManager.Instance.enableLoadAndSave)
        {
            scr_SaveManager.instance.SetBool("DualClickControls", _temp, false);
        }

        InitDualClickButton();
    }

    /// <summary>
    /// Writes one setting by key; mute flags are saved as 1 or 0 from the audio parameters' actual
    /// state, and unknown keys are ignored. Nothing is saved outside play mode.
    /// </summary>
    void Save(string statToSave)
    {
        if (!Application.isPlaying)
            return;

        switch (statToSave)
        {
            case "MusicVolume":
                scr_SaveManager.instance.SetFloat("MusicVolume", musicVolumeSlider.value, true);
                break;
            case "SfxVolume":
                scr_SaveManager.instance.SetFloat("SfxVolume", sfxVolumeSlider.value, true);
                break;
            case "MusicMute":
                scr_SaveManager.instance.SetInt("MusicMute", _VolumeParams.CheckIfMusicIsMuted() ? 1 : 0, true);
                break;
            case "SfxMute":
                scr_SaveManager.instance.SetInt("SfxMute", _VolumeParams.CheckIfSfxIsMuted() ? 1 : 0, true);
                break;
            case "Brightness":
                scr_SaveManager.instance.SetFloat("Brightness", brightnessVolumeSlider.value, true);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Slider values are set first, with defaults when nothing is saved, and applied one frame
    /// later. Mute flags are restored last, so the saved mute state wins over the zero check in the
    /// volume methods; a missing flag reads as 0, meaning unmuted.
    /// </summary>
    IEnumerator Load()
    {
        if (!Application.isPlaying)
            yield break;

        _IsLoading = true;

        musicVolumeSlider.value = scr_SaveManager.instance.GetFloat("MusicVolume", _VolumeParams.defaultMusicVolume, true);
        sfxVolumeSlider.value = scr_SaveManager.instance.GetFloat("SfxVolume", _VolumeParams.defaultSFXVolume, true);

        brightnessVolumeSlider.value = scr_SaveManager.instance.GetFloat("Brightness", scr_GameManager.Instance.defaultBrightness, true);

        yield return null;

        ProcessLoadedMusicVolume();
        ProcessLoadedSfxVolume();
        ProcessBrightness();

        SetMusicMute(scr_SaveManager.instance.GetInt("MusicMute", 0, true) == 1);
        SetSfxMute(scr_SaveManager.instance.GetInt("SfxMute", 0, true) == 1);

        _IsLoading = false;
    }

    /// <summary>
    /// Reaching zero mutes music and any other value unmutes it; the volume is saved and applied
    /// only when not loading.
    /// </summary>
    public void ProcessMusicVolume()
    {
        if (!_IsLoading)
        {
            SetMusicMute(musicVolumeSlider.value == 0);
            Save("MusicVolume");
            _VolumeParams.ProcessMusicVolume(musicVolumeSlider.value);
        }
    }

    public void ProcessSfxVolume()
    {
        if (!_IsLoading)
        {
            _VolumeParams.ProcessSfxVolume(sfxVolumeSlider.value);
            SetSfxMute(sfxVolumeSlider.value == 0);
            Save("SfxVolume");
        }
    }

    /// <summary>
    /// Unlike ProcessMusicVolume, the volume is applied even while loading, and only the mute check
    /// and save are skipped.
    /// </summary>
    public void ProcessLoadedMusicVolume()
    {
        _VolumeParams.ProcessMusicVolume(musicVolumeSlider.value);

        if (!_IsLoading)
        {
            SetMusicMute(musicVolumeSlider.value == 0);
            Save("MusicVolume");
        }
    }

    public void ProcessLoadedSfxVolume()
    {
        _VolumeParams.ProcessSfxVolume(sfxVolumeSlider.value);

        if (!_IsLoading)
        {
            SetSfxMute(sfxVolumeSlider.value == 0);
            Save("SfxVolume");
        }
    }

    /// <summary>
    /// Brightness is always applied, and saved only when not loading.
    /// </summary>
    public void ProcessBrightness()
    {
        scr_RenderSettings.Instance.ProcessBrightness(brightnessVolumeSlider.value);

        if (!_IsLoading)
            Save("Brightness");
    }

    /// <summary>
    /// Keeps the cross icon in step with the audio parameters' mute state.
    /// </summary>
    public void SetMusicMute(bool toMute)
    {
        _VolumeParams.MuteMusicVolume(toMute);
        musicMuteCross.gameObject.SetActive(toMute);

        if (!_IsLoading)
            Save("MusicMute");
    }

    public void SetSfxMute(bool toMute)
    {
        _VolumeParams.MuteSfxVolume(toMute);
        sfxMuteCross.gameObject.SetActive(toMute);

        if (!_IsLoading)
            Save("SfxMute");
    }

    /// <summary>
    /// Toggles music mute, but a slider at zero forces it muted: muted at 0.5 gives unmuted, while
    /// at 0 it stays muted.
    /// </summary>
    public void MakeMusicMute()
    {
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false);

        bool muted = !_VolumeParams.CheckIfMusicIsMuted() || musicVolumeSlider.value == 0;

        _VolumeParams.MuteMusicVolume(muted);

        musicMuteCross.gameObject.SetActive(muted);

        if (!_IsLoading)
            Save("MusicMute");
    }

    public void MakeSfxMute()
    {
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false);

        bool muted = !_VolumeParams.CheckIfSfxIsMuted() || sfxVolumeSlider.value == 0;

        _VolumeParams.MuteSfxVolume(muted);

        sfxMuteCross.gameObject.SetActive(muted);

        if (!_IsLoading)
            Save("SfxMute");
    }

    // volume arrows
    public void IncreaseMusicVolume()
    {
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false);

        // Clamped to the slider range: 0.95 plus a step of 0.1 gives 1.0, not 1.05.
        musicVolumeSlider.value = Mathf.Clamp01(musicVolumeSlider.value + (volumeArrowRatio * 0.01f));

        ProcessMusicVolume();
    }

    public void DecreaseMusicVolume()
    {
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false);

        musicVolumeSlider.value = Mathf.Clamp01(musicVolumeSlider.value - (volumeArrowRatio * 0.01f));

        ProcessMusicVolume();
    }

    public void IncreaseSfxVolume()
    {
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false);

        sfxVolumeSlider.value = Mathf.Clamp01(sfxVolumeSlider.value + (volumeArrowRatio * 0.01f));

        ProcessSfxVolume();
    }

    public void DecreaseSfxVolume()
    {
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false);

        sfxVolumeSlider.value = Mathf.Clamp01(sfxVolumeSlider.value - (volumeArrowRatio * 0.01f));

        ProcessSfxVolume();
    }

    public void IncreaseBrightness()
    {
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false);

        brightnessVolumeSlider.value = Mathf.Clamp01(brightnessVolumeSlider.value + (brightnessArrowRatio * 0.01f));

        ProcessBrightness();
    }

    public void DecreaseBrightness()
    {
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false);

        brightnessVolumeSlider.value = Mathf.Clamp01(brightnessVolumeSlider.value - (brightnessArrowRatio * 0.01f));

        ProcessBrightness();
    }

    /// <summary>
    /// The null checks allow a panel without these buttons.
    /// </summary>
    public void SetPanelFromSplash()
    {
        _IsFromSplash = true;

        if (backButton)
            backButton.SetActive(true);

        if (resumeButton)
            resumeButton.SetActive(false);
    }

    public bool IsPanelFromSplash()
    {
        return _IsFromSplash;
    }

    /// <summary>
    /// Opening fails quietly if the panel manager does not grant the button lock.
    /// </summary>
    public void OpenPlayerID()
    {
        if (!scr_PanelManager.Instance.LockButtons())
            return;

        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false);

        scr_PanelManager.Instance.GetOrAddPanel("PlayerIDs");
        scr_PanelManager.Instance.HideThisPanel("Options");
    }

    public void OpenVideoSettings()
    {
        if (!scr_PanelManager.Instance.LockButtons())
            return;

        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false);

        scr_PanelManager.Instance.HideThisPanel("Options");
        scr_PanelManager.Instance.GetOrAddPanel("VideoSettings");
    }

    /// <summary>
    /// The controller variant is chosen from the input state at click time.
    /// </summary>
    public void OpenControlsSettings()
    {
        if (!scr_PanelManager.Instance.LockButtons())
            return;

        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false);

        scr_PanelManager.Instance.HideThisPanel("Options");

        if (scr_UserInput.Instance.usingController)
        {
            scr_PanelManager.Instance.GetOrAddPanel("ControlsSettingsForController");
        }
        else
        { 
            scr_PanelManager.Instance.GetOrAddPanel("ControlsSettings"); 
        }
    }

    /// <summary>
    /// Restarts the delay without resetting the timer, so time already counted carries over until
    /// CloseQuickCastTooltip resets it; with a delay of 4 and 3 seconds already counted, the
    /// tooltip appears after about 1 more second.
    /// </summary>
    public void OpenQuickCastTooltip()
    {
        if(_CurrDelayTooltipCo!=null)
        {
            StopCoroutine(_CurrDelayTooltipCo);
        }
        _CurrDelayTooltipCo = StartCoroutine(DelayTooltip(quickCastToolTip, tooltipDelay));
    }

    public void CloseQuickCastTooltip()
    {
        if(_CurrDelayTooltipCo != null)
        {
            StopCoroutine(_CurrDelayTooltipCo);
        }
        _TimerToTooltip = 0;
        quickCastToolTip.SetActive(false);
    }

    /// <summary>
    /// Counts unscaled time, so the tooltip still appears when the game's time scale is zero.
    /// </summary>
    IEnumerator DelayTooltip(GameObject tooltip, float delay)
    {
        while (_TimerToTooltip <= delay)
        {
            _TimerToTooltip += Time.unscaledDeltaTime;
            yield return null;
        }

        if (!tooltip.activeInHierarchy)
            tooltip.SetActive(true);
    }

    /// <summary>
    /// Tutorial layout: back hidden, resume and quit shown.
    /// </summary>
    public void SetForTuto()
    {
        if (backButton)
            backButton.SetActive(false);

        if (resumeButton)
            resumeButton.SetActive(true);

        if(quitButton)
            quitButton.SetActive(true);
    }

    public void PlayButtonSound()
    {
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false);
    }
}
