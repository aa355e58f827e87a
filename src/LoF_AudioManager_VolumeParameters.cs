/*
 * Binds the music and SFX volume controls to two FMOD VCAs and keeps their fader levels in step
 * with requested volumes. Init looks each VCA up by its GUID string, falls back to the fixed paths
 * vca:/music and vca:/sfx, and applies the current volume to whichever it finds. Init counts as
 * done only when both VCAs are found; until then the setters and mute calls return early and the
 * getters report 0. Muting saves the fader level and sets it to zero, and unmuting writes the
 * saved level back.
 */
using UnityEngine;

[System.Serializable]
public class LoF_AudioManager_VolumeParameters
{
    #region Volume InspectorParameters
    public bool enableVolumeInspector;

    public string musicIDString;

    public string sfxIDString;
    #endregion

    #region VolumeEffects
    public float currentMusicVolume = 1f;

    public float currentSFXVolume = 1f;

    [Range(0, 1)]
    public float defaultMusicVolume = 1f;

    [Range(0, 1)]
    public float defaultSFXVolume= 0.75f;

    private System.Guid _musicId;
    private System.Guid _sfxId;

    private FMOD.Studio.VCA _MusicVCA;
    private FMOD.Studio.VCA _SFXVCA;

    /// <summary>
    /// Fader levels saved on mute and written back on unmute; until a mute stores one, music holds
    /// 1 and SFX holds 0.
    /// </summary>
    private float _LastMusicVolumeKnown = 1;
    private float _LastSfxVolumeKnown;
    #endregion

    private bool _Initialised = false;

    public void Init()
    {
        // A failed Init can be retried, because the flag is set only when both VCAs are found.
        if (_Initialised)
            return;

        if (LoF_AudioUtilities.ERRCHECK(FMOD.Studio.Util.ParseID(musicIDString, out _musicId)) == FMOD.RESULT.OK)
        {
            if (LoF_AudioUtilities.ERRCHECK(FMODUnity.RuntimeManager.StudioSystem.getVCAByID(_musicId, out _MusicVCA)) == FMOD.RESULT.OK)
            {
                _MusicVCA.setFaderLevel(currentMusicVolume);
            }
        }

        if (_MusicVCA == null)
        {
            if (LoF_AudioUtilities.ERRCHECK(FMODUnity.RuntimeManager.StudioSystem.getVCA("vca:/music", out _MusicVCA)) == FMOD.RESULT.OK)
            {
                _MusicVCA.setFaderLevel(currentMusicVolume);
            }
        }

        if (LoF_AudioUtilities.ERRCHECK(FMOD.Studio.Util.ParseID(sfxIDString, out _sfxId)) == FMOD.RESULT.OK)
        {
            if (LoF_AudioUtilities.ERRCHECK(FMODUnity.RuntimeManager.StudioSystem.getVCAByID(_sfxId, out _SFXVCA)) == FMOD.RESULT.OK)
            {
                _SFXVCA.setFaderLevel(currentSFXVolume);
            }
        }

        if (_SFXVCA == null && LoF_AudioUtilities.ERRCHECK(FMODUnity.RuntimeManager.StudioSystem.getVCA("vca:/sfx", out _SFXVCA)) == FMOD.RESULT.OK)
        {
            _SFXVCA.setFaderLevel(currentSFXVolume);
        }

        _Initialised = _MusicVCA != null && _SFXVCA != null;
    }

    public void ProcessMusicVolume(float newVolume)
    {
        if (!_Initialised)
            return;

        currentMusicVolume = Mathf.Clamp01(newVolume);

        // The fader is written only when it differs from the clamped target by more than 0.01. A
        // request of 1.3 clamps to 1, and a fader already at 0.995 is left alone.
        if (Mathf.Abs(GetMusicVolume() - currentMusicVolume) > 0.01f)
        {
            if (LoF_AudioUtilities.ERRCHECK(_MusicVCA.setFaderLevel(currentMusicVolume)) != FMOD.RESULT.OK)
                Debug.LogError("Cant Adjust Music Volume");
        }
    }

    public void ProcessSfxVolume(float newVolume)
    {
        if (!_Initialised)
            return;

        currentSFXVolume = Mathf.Clamp01(newVolume);

        if (Mathf.Abs(GetSfxVolume() - currentSFXVolume) > 0.01f)
        {
            if (LoF_AudioUtilities.ERRCHECK(_SFXVCA.setFaderLevel(currentSFXVolume)) != FMOD.RESULT.OK)
                Debug.LogError("Cant Adjust SFX Volume");
        }
    }

    public void MuteMusicVolume(bool mute)
    {
        if (!_Initialised)
            return;

        // Asking for the state the fader already shows does nothing, so a second mute does not
        // overwrite the saved level with 0.
        if (mute == CheckIfMusicIsMuted())
            return;

        // Unmuting restores the saved level. Muting first reads the current level into the saved
        // field, and the next step zeroes the fader.
        LoF_AudioUtilities.ERRCHECK(!mute ? _MusicVCA.setFaderLevel(_LastMusicVolumeKnown) : _MusicVCA.getFaderLevel(out _LastMusicVolumeKnown));

        if (mute)
            _MusicVCA.setFaderLevel(0);

        else if (LoF_AudioManager.Instance.GetCurrentMusic() == null)
            LoF_AudioManager.Instance.Play_Music();
    }

    public void MuteSfxVolume(bool mute)
    {
        if (!_Initialised)
            return;

        if (mute == CheckIfSfxIsMuted())
            return;

        LoF_AudioUtilities.ERRCHECK(!mute ? _SFXVCA.setFaderLevel(_LastSfxVolumeKnown) : _SFXVCA.getFaderLevel(out _LastSfxVolumeKnown));

        if (mute)
            _SFXVCA.setFaderLevel(0);

    }

    /// <summary>
    /// A volume of exactly zero counts as muted. Before Init both volumes read 0, so both report
    /// muted.
    /// </summary>
    public bool CheckIfMusicIsMuted()
    {
        return GetMusicVolume() == 0f;
    }

    public bool CheckIfSfxIsMuted()
    {
        return GetSfxVolume() == 0f;
    }

    public float GetMusicVolume()
    {
        if (!_Initialised)
            return 0;

        float output;

        _MusicVCA.getFaderLevel(out output);

        return output;
    }

    public float GetSfxVolume()
    {
        if (!_Initialised)
            return 0;

        float output;

        _SFXVCA.getFaderLevel(out output);

        return output;
    }
}
