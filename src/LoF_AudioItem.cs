/*
 * Holds the serialized settings for one FMOD event and the runtime handles used to play it. An
 * item with playWithMemories keeps one EventInstance, which Load fills through
 * LoF_AudioUtilities.LoadSFX; other items get a fresh instance on each play. LoF_TimePlayedMemory
 * records when an item last played, for the per-event throttle. LoF_AudioParameter owns its own
 * instance and a cached parameter handle, and InitParams must create them before GetParameterValue
 * or SetParameter do anything.
 */
using UnityEngine;

[System.Serializable]
public class LoF_AudioItem
{
    public FMODAsset eventAsset;

    private FMOD.Studio.EventInstance _EventInstance;

    public FMOD.Studio.EventInstance eventInstance
    {
        get
        {
            return _EventInstance;
        }
        set
        {
            _EventInstance = value;
        }
    }

    public float LastFiredTime { get; set; }

    public bool playWithMemories;
    public bool dontPlay;

    public bool affectedByCombatStatus;

    /// <summary>
    /// Seconds a play is refused after the last one. With applyMinTimeAcrossInstances the check is
    /// shared by every item that uses the same event id.
    /// </summary>
    public float minimumTimeBetweenSounds;

    public bool applyMinTimeAcrossInstances;

    public bool showInCustomEditor { get; set; }

    public void Load()
    {
        this.eventInstance = LoF_AudioUtilities.LoadSFX(this);
    }
}

[System.Serializable]
public class LoF_TimePlayedMemory
{
    public LoF_AudioItem sound;
    public float timePlayed;

    public LoF_TimePlayedMemory(LoF_AudioItem audioItem, float time)
    {
        sound = audioItem;
        timePlayed = time;
    }
}

[System.Serializable]
public class LoF_AudioParameter
{
    public string parametersName;

    public FMODAsset eventAsset;

    public FMOD.Studio.EventInstance eventParameters;

    private FMOD.Studio.ParameterInstance _Parameters;

    public float startingValue;

    public float GetParameterValue()
    {
        if(_Parameters == null) return 0f;

        float output;

        LoF_AudioUtilities.ERRCHECK(_Parameters.getValue(out output));

        return output;
    }

    public void SetParameter(float newValue)
    {
        if (eventParameters == null) return;

        LoF_AudioUtilities.ERRCHECK(eventParameters.setParameterValue(parametersName, newValue));
    }

    public void InitParams()
    {
        eventParameters = FMODUnity.RuntimeManager.CreateInstance(eventAsset.path);

        if (eventParameters != null)
        {
            LoF_AudioUtilities.ERRCHECK(eventParameters.getParameter(parametersName, out _Parameters));

            SetParameter(startingValue);
        }
    }
}
