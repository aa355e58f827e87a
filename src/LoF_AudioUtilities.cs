/*
 * Plays, stops, pauses and resumes LoF_AudioItem events through FMOD Studio. Items kept in memory
 * reuse one EventInstance and, unless played as music, are tracked in playingSoundsList so they
 * can be paused, stopped or pruned together. Other items create a one-shot instance that is
 * started and released on each play. Two throttles can refuse a play: a shared record per event id
 * in timeRestrainedSoundsList, and a per-item LastFiredTime. Combat-affected items go through the
 * parameter path, which sets combat_status from combatParam and then calls back into PlaySFX.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LoF_AudioUtilities
{
    #region Playing Sounds List
    /// <summary>
    /// Holds memory items started through PlaySFX as non-music. Entries leave only when
    /// StopAllCurrentSounds or CleanList runs.
    /// </summary>
    static List<LoF_AudioItem> playingSoundsList = new List<LoF_AudioItem>();
    public static bool allSoundsPaused = false;
    #endregion

    #region Time Restrain System
    /// <summary>
    /// Last play time per event id, so the throttle is shared by every item that uses the same
    /// event.
    /// </summary>
    static Dictionary<string, LoF_TimePlayedMemory> timeRestrainedSoundsList = new Dictionary<string, LoF_TimePlayedMemory>();

    void Update()
    {
        if (Time.frameCount % 300 != 0)
            return;

        CleanTimeRestriction();
    }

    /// <summary>
    /// Drops records whose throttle window has passed. Ids are collected first because a Dictionary
    /// cannot be changed while its values are enumerated.
    /// </summary>
    void CleanTimeRestriction()
    {
        List<string> idToRemove = new List<string>();

        foreach (LoF_TimePlayedMemory sound in timeRestrainedSoundsList.Values)
        {
            if (sound.timePlayed + sound.sound.minimumTimeBetweenSounds < Time.unscaledTime)
                idToRemove.Add(sound.sound.eventAsset.id);
        }

        for (int r = 0; r < idToRemove.Count; r++)
        {
            timeRestrainedSoundsList.Remove(idToRemove[r]);
        }
    }
    #endregion

    public static int combatParam = 0;

    /// <summary>
    /// Set while PlaySFX_withParam calls back into PlaySFX, so the combat-status branch there is
    /// skipped and the call does not loop back into the parameter path.
    /// </summary>
    static bool playingWithParam = false;

    public static void StopAllCurrentSounds()
    {
        int listSize = playingSoundsList.Count;

        for (int i = 0; i < listSize; i++)
        {
            StopSFX(playingSoundsList[i], false);
        }

        playingSoundsList.Clear();
    }

    public static void PauseAllCurrentSounds(bool pause)
    {
        // Pausing first prunes finished or instance-less items, so only live sounds are paused.
        // Resuming walks the list as it stands.
        if (pause)
            CleanList();

        int listSize = playingSoundsList.Count;

        for (int i = 0; i < listSize; i++)
        {
            PauseSFX(playingSoundsList[i], pause);
        }

        allSoundsPaused = pause;
    }

    public static void CleanList()
    {
        // Removals are gathered first and applied after the scan, because removing inside the loop
        // would shift indices.
        List<LoF_AudioItem> playingSoundsToRemove = new List<LoF_AudioItem>();

        FMOD.Studio.PLAYBACK_STATE pbState = 0;
        int listSize = playingSoundsList.Count;

        for (int i = 0; i < listSize; i++)
        {
            if(playingSoundsList[i].eventInstance == null)
            {
                playingSoundsToRemove.Add(playingSoundsList[i]);
                continue;
            }

            pbState = 0;

            playingSoundsList[i].eventInstance.getPlaybackState(out pbState);

            if (pbState == FMOD.Studio.PLAYBACK_STATE.STOPPED)
                playingSoundsToRemove.Add(playingSoundsList[i]);
        }

        listSize = playingSoundsToRemove.Count;

        for (int r = 0; r < listSize; r++)
        {
            // For stopped items, StopSFX releases the instance and nulls the reference, so a later
            // play loads a fresh one.
            StopSFX(playingSoundsToRemove[r]);
            playingSoundsList.Remove(playingSoundsToRemove[r]);
        }
    }

    public static void DebugListContent()
    {
        int listSize = playingSoundsList.Count;

        for (int i = 0; i < listSize; i++)
        {
            Debug.Log(playingSoundsList[i].eventAsset.name);
        }
    }

    public static FMOD.Studio.EventInstance LoadSFX(LoF_AudioItem audioItem)
    {
        // Only items with an event asset and playWithMemories get a preloaded instance; every
        // other case returns null.
        if (audioItem.eventAsset && audioItem.playWithMemories)
        {
            FMOD.Studio.EventInstance eventInstance = FMODUnity.RuntimeManager.CreateInstance(audioItem.eventAsset.path);

            return eventInstance;
        }
        
        return null;
    }

    #region PlaySFX_Methods
    public static void PlaySFX(LoF_AudioItem audioItem, bool isMusic = false)
	{
		// The guards run in order. A near-silent SFX fader (below 0.01) drops every non-music play
		// before the item is even checked.
		if (LoF_AudioManager.Instance.volumeParameters.GetSfxVolume() < 0.01f && !isMusic) return;

        if (audioItem == null) return;

        if (!audioItem.eventAsset) return;

        if (audioItem.dontPlay) return;

        // Combat-affected SFX take the parameter path, which re-enters here with playingWithParam
        // set.
        if (audioItem.affectedByCombatStatus && !isMusic && !playingWithParam)
        {
            PlaySFX_withCombatParam(audioItem);

            return ;
        }

        #region Time Restriction
        if (audioItem.applyMinTimeAcrossInstances)
        {
            // Example: with minimumTimeBetweenSounds 0.5 and a record at 10.0, a call at 10.3
            // returns because 10.5 > 10.3, while a call at 10.6 replaces the record with 10.6.
            // Unscaled time keeps this check independent of the time scale.
            if (timeRestrainedSoundsList.ContainsKey(audioItem.eventAsset.id) &&
                timeRestrainedSoundsList[audioItem.eventAsset.id].timePlayed + audioItem.minimumTimeBetweenSounds > Time.unscaledTime)
                return;

            if (timeRestrainedSoundsList.ContainsKey(audioItem.eventAsset.id))
            {
                timeRestrainedSoundsList.Remove(audioItem.eventAsset.id);
            }

            timeRestrainedSoundsList.Add(audioItem.eventAsset.id, new LoF_TimePlayedMemory(audioItem, Time.unscaledTime));
        }
        #endregion

        if (audioItem.playWithMemories)
		{
            // An instance that StopSFX released, or that has become invalid, is reloaded before
            // use.
            if (audioItem.eventInstance == null || audioItem.eventInstance.Equals(null) || !audioItem.eventInstance.isValid())
				audioItem.Load();

            if (audioItem.eventInstance == null) return;

            if (!isMusic)
				playingSoundsList.Add(audioItem);

            bool pause;
            audioItem.eventInstance.getPaused(out pause);
            // A paused instance resumes from where it was. One already playing is left running
            // rather than restarted, and anything else is started from the beginning.
            if (pause)
            {
                if (LoF_AudioUtilities.ERRCHECK(audioItem.eventInstance.setPaused(false)) != FMOD.RESULT.OK)
                    Debug.Log("Cant Unpause Event : " + audioItem.eventAsset.name);
            }
            else if (GetPlaybackSFX(audioItem) != FMOD.Studio.PLAYBACK_STATE.PLAYING)
            {
                if (LoF_AudioUtilities.ERRCHECK(audioItem.eventInstance.start()) != FMOD.RESULT.OK)
                    Debug.Log("Cant Play Event : " + audioItem.eventAsset.name);
            }
		}
		else
		{
			// One-shot path: a new instance is made on each call and released right after start,
			// so FMOD frees it once it finishes.
			FMOD.Studio.EventInstance eventV = FMODUnity.RuntimeManager.CreateInstance(audioItem.eventAsset.path);

			if (eventV == null || eventV.Equals(null) || !eventV.isValid())
				return;

			// The instance is created before this check, so a rejected play releases it.
			if (audioItem.minimumTimeBetweenSounds > (Time.time - audioItem.LastFiredTime))
			{
				eventV.release();
				return;
			}

			// This throttle uses scaled Time.time and the item's own LastFiredTime, so it follows
			// the time scale. With a 0.2 minimum and a last play at 5.0, a call at 5.1 is refused.
			audioItem.LastFiredTime = Time.time;

			LoF_AudioUtilities.ERRCHECK(eventV.start());
			LoF_AudioUtilities.ERRCHECK(eventV.release());
		}

        #region Test / Debug
        LoF_AudioManager_DebugParameters debugParameters = LoF_AudioManager.Instance.debugParameters;

        // Trace logging fires when the played event's name matches itemToTrace, or while Slash is
        // held with enableTraceOnHold on.
        if ((debugParameters.enableTraceItem && debugParameters.itemToTrace.eventAsset != null &&
             audioItem.eventAsset.name == debugParameters.itemToTrace.eventAsset.name)||
            (debugParameters.enableTraceOnHold && Input.GetKey(KeyCode.Slash)))
        {
            Debug.Log("The AudioItem " + audioItem.eventAsset.name + " was just Played without any problems");
        }
        #endregion
    }

    public static void PlaySFX_withLevelParam(LoF_AudioItem audioItem)
	{
        PlaySFX_withParam(audioItem, "level", scr_GameManager.levelIndex);
	}

    public static void PlaySFX_withImpactParam(LoF_AudioItem audioItem, float category)
	{
        PlaySFX_withParam(audioItem, "impact_category", category);
	}

    public static void PlaySFX_withCombatParam(LoF_AudioItem audioItem, int param = -1)
    {
        // -1 means use the last value stored by ChangeCombatStatusParametersValue.
        if(param == -1)
            PlaySFX_withParam(audioItem, "combat_status", combatParam);
        else
            PlaySFX_withParam(audioItem, "combat_status", param);
    }

    static void PlaySFX_withParam(LoF_AudioItem audioItem, string paramName, float parameter)
	{
		if (LoF_AudioManager.Instance.volumeParameters.GetSfxVolume() < 0.01f) return;

		if (audioItem == null) return;

        if (audioItem.dontPlay) return;

        if (audioItem.playWithMemories)
		{
			if (audioItem.eventInstance == null || audioItem.eventInstance.Equals(null) || !audioItem.eventInstance.isValid())
				audioItem.Load();

            // The parameter is set on the kept instance before PlaySFX runs, so the value is in
            // place when the instance starts or resumes. PlaySFX then applies its own volume,
            // throttle and pause checks.
            LoF_AudioUtilities.ERRCHECK(audioItem.eventInstance.setParameterValue(paramName, parameter));

            playingWithParam = true;
            try
            {
                PlaySFX(audioItem);
            }
            finally
            {
                playingWithParam = false;
            }
		}
		else
		{
			FMOD.Studio.EventInstance eventV = FMODUnity.RuntimeManager.CreateInstance(audioItem.eventAsset.path);

            if (eventV == null || eventV.Equals(null) || !eventV.isValid())
                return;

            // Same scaled-time, per-item throttle as the one-shot path in PlaySFX.
            if (audioItem.minimumTimeBetweenSounds > (Time.time - audioItem.LastFiredTime))
            {
                eventV.release();
                return;
            }

            audioItem.LastFiredTime = Time.time;

            FMOD.Studio.ParameterInstance paramInstance;

            eventV.getParameter(paramName, out paramInstance);

            // Events without the named parameter are refused with a log rather than played with a
            // default value.
            if (paramInstance == null)
            {
                Debug.Log("The Audio Item " + audioItem.eventAsset.name + " cannot Play by PlaySFX_withParam, because this event don't have a '" + paramName + "' parameter");

                return;
            }

            float currentValue;

            paramInstance.getValue(out currentValue);

            // The value is written only if it differs from the event's current value by more than
            // 0.01.
            if (Mathf.Abs(currentValue - parameter) > 0.01f)
            {
                LoF_AudioUtilities.ERRCHECK(eventV.setParameterValue(paramName, parameter));
            }

			LoF_AudioUtilities.ERRCHECK(eventV.start());
			LoF_AudioUtilities.ERRCHECK(eventV.release());
		}

        #region Test / Debug
        LoF_AudioManager_DebugParameters debugParameters = LoF_AudioManager.Instance.debugParameters;

        if ((debugParameters.enableTraceItem && debugParameters.itemToTrace.eventAsset != null && audioItem.eventAsset.name == debugParameters.itemToTrace.eventAsset.name) ||
            (debugParameters.enableTraceOnHold && Input.GetKey(KeyCode.Slash)))
        {
            Debug.Log("The AudioItem " + audioItem.eventAsset.name + " was just Played without any problems with the parameter " + paramName + " at " + parameter);
        }
        #endregion
    }

    public static void StopSFX(LoF_AudioItem audioItem, bool isMusic = false)
    {
        if (audioItem == null) return;

        if (audioItem.dontPlay) return;

        // Only memory items own an instance here; one-shot instances were already released when
        // they started.
        if (!audioItem.playWithMemories) return;

        if (audioItem.eventInstance == null || audioItem.eventInstance.Equals(null) || !audioItem.eventInstance.isValid())
            return;

        bool pause;

        audioItem.eventInstance.getPaused(out pause);

        if (pause)
            audioItem.eventInstance.setPaused(false);

        // If stopping fails, the instance and its reference are kept. Otherwise the instance is
        // released and the reference nulled, which makes the next PlaySFX reload it.
        if (LoF_AudioUtilities.ERRCHECK(audioItem.eventInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT)) != FMOD.RESULT.OK)
        {
            Debug.LogError("Cant Stop Sound Event : " + audioItem.eventAsset);
            return;
        }

        audioItem.eventInstance.release();

        audioItem.eventInstance = null;
    }

    public static void PauseSFX(LoF_AudioItem audioItem, bool pause)
    {
        if (pause)
            PauseSFX(audioItem);
        else
            ResumeSFX(audioItem);
    }

    public static void PauseSFX(LoF_AudioItem audioItem)
    {
        if (audioItem == null) return;

        if (audioItem.dontPlay) return;

        if (!audioItem.playWithMemories) return;

        if (audioItem.eventInstance == null || audioItem.eventInstance.Equals(null) || !audioItem.eventInstance.isValid())
            return;

        audioItem.eventInstance.setPaused(true);
    }

    public static void ResumeSFX(LoF_AudioItem audioItem)
    {
        if (audioItem.dontPlay) return;

        if (!audioItem.playWithMemories) return;

        if (audioItem.eventInstance == null || audioItem.eventInstance.Equals(null) || !audioItem.eventInstance.isValid())
            return;

        audioItem.eventInstance.setPaused(false);
    }

    public static FMOD.Studio.PLAYBACK_STATE GetPlaybackSFX(LoF_AudioItem audioItem)
    {
        FMOD.Studio.PLAYBACK_STATE state = new FMOD.Studio.PLAYBACK_STATE();

        FMOD.Studio.EventInstance eventIns = audioItem.eventInstance;

        // A missing or invalid instance reads as STOPPED, which PlaySFX treats as ready to start.
        if (eventIns == null || eventIns.Equals(null) || !eventIns.isValid())
        {
            state = FMOD.Studio.PLAYBACK_STATE.STOPPED;
        }

        else
            LoF_AudioUtilities.ERRCHECK(audioItem.eventInstance.getPlaybackState(out state));

        return state;
    }
    #endregion

    /// <summary>
    /// Stores the new combat value for future plays. It then pushes the value into each playing
    /// instance in the manager's eventList whose item is combat-affected and whose event has a
    /// combat_status parameter, and finally into the current music.
    /// </summary>
    public static void ChangeCombatStatusParametersValue(int value)
    {
        List<LoF_AudioItem> list = LoF_AudioManager.Instance.eventList;
        int soundsTouched = 0;

        combatParam = value;

        FMOD.Studio.EventInstance eventIns;
        FMOD.Studio.PLAYBACK_STATE state = new FMOD.Studio.PLAYBACK_STATE();

        for (int i = 0; i < list.Count; i++)
        {
            eventIns = list[i].eventInstance;

            if (eventIns == null || eventIns.Equals(null) || !eventIns.isValid())
            {
                continue;
            }

            eventIns.getPlaybackState(out state);

            FMOD.Studio.ParameterInstance paramInstance;

            if (state == FMOD.Studio.PLAYBACK_STATE.PLAYING && list[i].affectedByCombatStatus && LoF_AudioUtilities.ERRCHECK(list[i].eventInstance.getParameter("combat_status", out paramInstance)) == FMOD.RESULT.OK)
            {
                list[i].eventInstance.setParameterValue("combat_status", value);

                soundsTouched++;
            }
        }

        // Change MusicCurrent

        LoF_AudioItem musicAudioItem = LoF_AudioManager.Instance.GetCurrentMusic();

        if (musicAudioItem != null)
        {
            eventIns = musicAudioItem.eventInstance;

            if (eventIns == null || eventIns.Equals(null) || !eventIns.isValid())
            {
                // An invalid music instance ends the method here, after the event list has already
                // been updated.
                return;
            }

            eventIns.getPlaybackState(out state);

            if (state == FMOD.Studio.PLAYBACK_STATE.PLAYING)
            {
                FMOD.Studio.ParameterInstance paramInstance = null;
                LoF_AudioUtilities.ERRCHECK(eventIns.getParameter("combat_status", out paramInstance));

                if (musicAudioItem.affectedByCombatStatus && paramInstance != null && paramInstance.isValid())
                {
                    paramInstance.setValue(value);
                    soundsTouched++;
                }
            }
        }
    }

    /// <summary>
    /// Logs any non-OK result and returns it unchanged, so callers can wrap an FMOD call and still
    /// compare the result against RESULT.OK.
    /// </summary>
    public static FMOD.RESULT ERRCHECK(FMOD.RESULT result)
	{
		if (result != FMOD.RESULT.OK)
		{
			Debug.LogError("FMOD Error (" + result.ToString() + "): " + FMOD.Error.String(result));
		}

		return result;
	}
}
