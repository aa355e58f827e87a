/*
 * Carries the inspector debug switches that the audio playback code reads, such as the trace flags
 * checked after each PlaySFX. It also samples FMOD Studio buffer and CPU usage into read-only
 * properties. Process initializes itself on its first call and then queries the Studio system each
 * time it runs, so the stats are only as fresh as its last call. ClearDebugOptions switches off
 * the stats, key and trace options and drops the preview and trace items.
 */
using UnityEngine;

[System.Serializable]
public class LoF_AudioManager_DebugParameters
{
    #region Debug InspectorParameters
    public bool enableDebugStats;

    public bool enableDebugOnFocus;

    [Space(15)]
    public bool enableDebugKey = false;

    public LoF_AudioItem itemToPreview;

    [Space(15)]
    public bool playWithParamLevel = false;

    public int paramLevel;

    public bool playWithLobbyStatus = false;

    public int lobbyStatus;

    public bool playWithCombatStatus = false;

    public int combatStatus;

    [Space(15)]
    public bool enableTraceItem = false;

    public LoF_AudioItem itemToTrace;

    [Space(15)]
    public bool enableTraceOnHold = false;

    [Space(15)]
    public bool showCurrentSoundsList;
    #endregion

    public int bufferCurrentUsage { get; private set; }
    public int bufferCapacity { get; private set; }
    public int bufferPeakUsage { get; private set; }
    public int bufferStallCount { get; private set; }
    public float bufferStallTime { get; private set; }

    public float cpuDspUsage { get; private set; }
    public float cpuGeometryUsage { get; private set; }
    public float cpuStreamUsage { get; private set; }
    public float cpuStudioUsage { get; private set; }
    public float cpuUpdateUsage { get; private set; }

    FMOD.Studio.BUFFER_USAGE buffUsage;
    FMOD.Studio.CPU_USAGE cpuUsage;

    public FMOD.Studio.System syst { get; private set; }

    public bool _Init { get; private set; }

    public void Init()
    {
        syst = FMODUnity.RuntimeManager.StudioSystem;

        LoF_AudioUtilities.ERRCHECK(syst.getBufferUsage(out buffUsage));
        LoF_AudioUtilities.ERRCHECK(syst.getCPUUsage(out cpuUsage));

        _Init = true;
    }

    public void Process()
    {
        // Init already reads both usage structs, so on the first call they are read twice.
        if(_Init == false)
            Init();

        LoF_AudioUtilities.ERRCHECK(syst.getBufferUsage(out buffUsage));
        LoF_AudioUtilities.ERRCHECK(syst.getCPUUsage(out cpuUsage));

        if (_Init)
        {
            bufferCurrentUsage = buffUsage.studioHandle.currentUsage;
            bufferCapacity = buffUsage.studioHandle.capacity;
            bufferPeakUsage = buffUsage.studioHandle.peakUsage;
            bufferStallCount = buffUsage.studioHandle.stallCount;
            bufferStallTime = buffUsage.studioHandle.stallTime;

            // DSP usage is smoothed as a running average that weights the old value three to one:
            // from 20 with a new reading of 40 it becomes (60 + 40) / 4 = 25. The other values are
            // copied raw.
            cpuDspUsage = (cpuDspUsage * 3f + cpuUsage.dspUsage) / 4f;
            cpuGeometryUsage = cpuUsage.geometryUsage;
            cpuStreamUsage = cpuUsage.streamUsage;
            cpuStudioUsage = cpuUsage.studioUsage;
            cpuUpdateUsage = cpuUsage.updateUsage;
        }
    }

    public void ClearDebugOptions()
    {
        // The focus, parameter, lobby, combat and sound-list toggles are left unchanged.
        enableDebugStats = false;
        enableDebugKey = false;

        enableTraceItem = false;
        enableTraceOnHold = false;

        itemToPreview = null;
        itemToTrace = null;
    }
}
