/*
 * Lazily created singleton, not a component, that plays a fate video. The caller runs PlayFate as
 * a coroutine, which stops music, fades to black, waits, hides character selection and starts the
 * video with FateFinished hooked to its end. FateFinished runs the ending on the game manager,
 * because this class cannot start coroutines itself, then calls the stored callback and resumes
 * audio.
 */
using System;
using System.Collections;
using UnityEngine;

public class scr_FateVideoManager {
    static scr_FateVideoManager instance;
    public static scr_FateVideoManager Instance {
        get {
            if (instance == null) {
                instance = new scr_FateVideoManager();
            }
            return instance;
        }
    }

    private Action _EndvideoCallback;

    public IEnumerator PlayFate(int videoIndex, float delayBeforePlay, Action endVideoCallback) {
        LoF_AudioManager.Instance.StopAllMusic();

        if (!scr_PerformanceManager.instance.BehaveLikeIOS) {
            yield return scr_PanelManager.Instance.blackSlider.ShowAndWait();
        }
        scr_VideoManager.Instance.EnableBlackScreen(true);

        // Counts unscaled time, so the delay elapses even when the time scale is zero.
        for (float timer = 0; timer < delayBeforePlay; timer += Time.unscaledDeltaTime) {
            yield return null;
        }

        if (!scr_PerformanceManager.instance.BehaveLikeIOS) {
            scr_PanelManager.Instance.blackSlider.HideSlider(true);
        }
        scr_PanelManager.Instance.HideThisPanel("CharacterSelection");
        _EndvideoCallback += endVideoCallback;
        scr_VideoManager.Instance.Add_EndVideo_DelegateAction(FateFinished);
        scr_VideoManager.Instance.PlayVideoByindex(true, videoIndex);
    }

    void FateFinished() {
        scr_GameManager.Instance.StartCoroutine(FateFinishedCo());
    }

    IEnumerator FateFinishedCo() {
        // Unhooking first keeps this handler from firing when later videos end.
        scr_VideoManager.Instance.Remove_EndVideo_DelegateAction(FateFinished);
        scr_PanelManager.Instance.blackSlider.ShowSlider(true);
        yield return LoF.Utils.WaitForSecondsUnscaled(1f);
        _EndvideoCallback();
        _EndvideoCallback = null;
        LoF_AudioUtilities.PauseAllCurrentSounds(false);
        LoF_AudioManager.Instance.Resume_CurrentMusic();
    }
}
