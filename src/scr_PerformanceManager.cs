/*
 * Loads saved graphics preferences from scr_SaveManager when the component wakes and pushes them
 * into Unity's QualitySettings and Application.targetFrameRate. Each setter stores its field, then
 * either reapplies through SetQualitySetting or asks the camera script to ResetSettings, and
 * writes the value back to the save store. Awake also hooks Unity's log callback to fill the info
 * and error lists, fixes the physics step and sizes the on-screen debug layout. Start then reads
 * SystemInfo to set the low-performance, retina, low-memory and small-display flags. Awake reads
 * scr_SaveManager.instance and scr_GameManager.levelIndex, so both must be usable before this
 * component wakes.
 */
using UnityEngine;
using System.Collections.Generic;

using LoF;

public class scr_PerformanceManager : MonoBehaviour
{
    private bool _AntiAliasing;
    private int _FrameLimit;
    /// <summary>
    /// Kept in the range 0 to 2: both LoadConfig and SetPostEffectQuality clamp to it, so a saved 5
    /// is read back as 2.
    /// </summary>
    private int _PostEffectQuality = 2;
    private bool _FogActive = true;
    private bool _VSyncActive = true;
    /// <summary>
    /// Chooses quality level 1 when true and 0 when false in both SetForLevel and
    /// SetQualitySetting, except that level index 6 gives 0 either way.
    /// </summary>
    private bool _ShadowActive = true;

    public static scr_PerformanceManager instance;

    public bool noFX = false;
    /// <summary>
    /// Loaded from the save store in LoadConfig and may be forced to true in CollectInitialData;
    /// that second change is held in memory but not written back, unlike SetLowPerf.
    /// </summary>
    public bool isLowPerformance;
    public bool isLowMemory = false;
    /// <summary>
    /// These override flags are read once, in CollectInitialData at Start, so changing them later
    /// has no effect on the derived flags.
    /// </summary>
    public bool forceLowPerf = false;
    public bool forceLowMemory = false;
    public bool isRetinaDisplay = false;
    public bool isSmallDisplay = false;
    public bool isIOS = false;

    // *** DEBUG ***
    public bool canDebug = false;
    // DISPLAY
    public enum debugTypeEnum
    {
        None, Console,
        OnScreen
    }
    public debugTypeEnum debugType = debugTypeEnum.None;

    // MEMORY
    public enum checkMemoryByEnum
    {
        byMemoryFree,
        byFPS
    }
    public checkMemoryByEnum checkMemoryBy = checkMemoryByEnum.byMemoryFree;
    /// <summary>
    /// Lower FPS bounds for the byFPS branch of CheckMemoryPerformance.
    /// </summary>
    public FPSRange fpsRange;

    // LAYOUT
    public bool showBackground;
    public bool showPerformanceLevel;
    public bool showFPS;
    public bool showDeviceType;
    public bool showDeviceModel;
    public bool showDeviceName;
    public bool showCPUType;
    public bool showShaderLevel;
    public bool showMono;
    public bool showHeapSize;
    public bool showMemoryFree;
    public bool showMemoryTotal;
    public bool showMemoryReserved;
    public bool showMemoryAllocated;
    public bool showMemoryUnused;
    public bool showGraphicMemoryTotal;

    public int fontSize;
    public Color fontColor;
    public Color backGroundColor;
    public float ySpacingBetweenLine;
    /// <summary>
    /// Y position of the first debug line, worked out in Awake and used as the base offset by
    /// GetRect.
    /// </summary>
    private float _StartingYPos;

    private DeviceType _DeviceType;
    private string _DeviceModel;
    private string _DeviceName;
    private string _CpuType;
    private int _ShaderLevel;
    private int _MemoryTotal;
    private int _GraphicMemoryTotal;

    /// <summary>
    /// With the default FPSRange, the starting 30 is at least midFps (29) but below midHighFps
    /// (44), so it ranks as Mid.
    /// </summary>
    private float _Fps = 30;

    private performanceMarkerEnum _PerformanceLevel;

    // All Info/Error logs
    public List<ConsoleLine> infoLists = new List<ConsoleLine>();
    /// <summary>
    /// HandleLog appends to these lists on each matching message; they grow until ClearConsole
    /// empties them.
    /// </summary>
    public List<ConsoleLine> errorLists = new List<ConsoleLine>();
    
    /// <summary>
    /// header stores the log message text and callback stores its stack trace.
    /// </summary>
    public class ConsoleLine
    {
        public string header;
        public string callback;
    }

    private float _MemoryHeapSize;
    private float _GraphicMemoryUsed;
    private float _GraphicMemoryFree;

    private float _CpuUsedPercentage;

    // Texture2D for background
    private int _DebugLineAmount;
    private Texture2D _BackgroundTexture;
    public int androidApiVersion = 0;

    /// <summary>
    /// Copy of Time.fixedDeltaTime, refreshed each time Awake or SetForLevel changes the physics
    /// step.
    /// </summary>
    public float fixedDeltaTime;

    /// <summary>
    /// Reads android.os.Build.VERSION.SDK_INT through JNI by looking up the class, then the static
    /// field, then its int value. The catch rethrows, so a failed lookup reaches the caller (Awake)
    /// instead of returning 0.
    /// </summary>
    public int GetSDKLevel()
    {
        int apiLevel = 0;


        try
        {
            System.IntPtr clsVersion = UnityEngine.AndroidJNI.FindClass("android.os.Build$VERSION");
            // "I" is the JNI type signature for an int field.
            System.IntPtr fldSdkInt = UnityEngine.AndroidJNI.GetStaticFieldID(clsVersion, "SDK_INT", "I");
            apiLevel = UnityEngine.AndroidJNI.GetStaticIntField(clsVersion, fldSdkInt);
        }
        catch (System.Exception)
        {
            throw;
        }

        return apiLevel;
    }

    /// <summary>
    /// True for iOS unless the dev manager forces the PC interface, and true whenever it forces the
    /// iPad interface. Example: isIOS true, forcePcInterface true, forceIpadInterface false gives
    /// false; setting forceIpadInterface makes it true.
    /// </summary>
    public bool BehaveLikeIOS
    {
        get
        {
            return ((!scr_DevManager.Instance.forcePcInterface && isIOS) || scr_DevManager.Instance.forceIpadInterface);
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(this);
        instance = this;
        // LoadConfig ends with SetQualitySetting, so the saved quality, vsync and frame limit take
        // effect while the object wakes.
        LoadConfig();
        // From here on, messages that Unity logs pass through HandleLog.
        Application.logMessageReceived += HandleLog;

        androidApiVersion = GetSDKLevel();
        androidApiVersion = GetSDKLevel();
        isIOS = true;

        // 0.03333 s is about 30 physics steps per second; SetForLevel later picks this or 0.01666
        // s (about 60).
        Time.fixedDeltaTime = 0.03333f;
        fixedDeltaTime = Time.fixedDeltaTime;

        // Init Debug
        _DebugLineAmount = CalculateLineAmount();

        // Example: height 768 gives 384; with 10 lines at spacing 50 the block needs 500, so the
        // start moves down to 500.
        _StartingYPos = Screen.height / 2f;

        if (_StartingYPos < ySpacingBetweenLine * _DebugLineAmount)
            _StartingYPos = ySpacingBetweenLine * _DebugLineAmount;

        CreateBackgroundTexture();
    }

    /// <summary>
    /// Only LogType.Log and LogType.Error are kept; warnings, asserts and exceptions are dropped.
    /// </summary>
    private void HandleLog(string logString, string stackTrace, LogType type)
    {
        ConsoleLine line = new ConsoleLine();
        line.callback = stackTrace;
        line.header = logString;

        if (type == LogType.Log)
        {
            infoLists.Add(line);
        }
        else if (type == LogType.Error)
        {
            errorLists.Add(line);
        }
    }

    public void ClearConsole()
    {
        infoLists.Clear();
        errorLists.Clear();
    }
    
    void Start()
    {
        CollectInitialData();
    }

    private void Update()
    {
    }

    /// <summary>
    /// Takes the level index as an argument instead of reading scr_GameManager.levelIndex. It
    /// changes the physics step and quality level only, leaving vsync and the frame limit as they
    /// were.
    /// </summary>
    public void SetForLevel(int levelIndex)
    {
        if (BehaveLikeIOS)
            Time.fixedDeltaTime = 0.03333f;
        else
            Time.fixedDeltaTime = 0.01666f;
        fixedDeltaTime = Time.fixedDeltaTime;
        int qualitySetting;
        if (_ShadowActive && levelIndex != 6)
        {
            qualitySetting = 1;
        } else
        {
            qualitySetting = 0;
        }
        QualitySettings.SetQualityLevel(qualitySetting);
    }
    /// <summary>
    /// Applies the stored VSync flag and frame limit.
    /// </summary>
    private void SetQualitySetting()
    {

        // Uses the same shadow and level-6 rule as SetForLevel, but reads the current level from
        // scr_GameManager.
        int qualitySetting;
        if (_ShadowActive && scr_GameManager.levelIndex != 6)
        {
            qualitySetting = 1;
        }
        else
        {
            qualitySetting = 0;
        }
        QualitySettings.SetQualityLevel(qualitySetting);
        QualitySettings.vSyncCount = _VSyncActive ? 1 : 0;
        // A limit of 0 from a failed parse in SetFrameLimit(string) is passed through here as is.
        Application.targetFrameRate = _FrameLimit;
    }

    private void LoadConfig() {
        // The default 2 is used when nothing is saved, and the clamp limits any saved value to 0
        // to 2.
        _PostEffectQuality = Mathf.Clamp(scr_SaveManager.instance.GetInt("PostEffectQuality", 2, true), 0, 2);
        _AntiAliasing = scr_SaveManager.instance.GetBool("AntiAliasing", true, true);
        _FogActive = scr_SaveManager.instance.GetBool("FogActive", true, true);
        _VSyncActive = scr_SaveManager.instance.GetBool("VSyncActive", true, true);
        isLowPerformance = scr_SaveManager.instance.GetBool("IsLowPerf", false, true);
        // Without a saved shadow flag, shadows follow the low-performance flag.
        _ShadowActive = scr_SaveManager.instance.GetBool("ShadowActive", !isLowPerformance, true);
        // With no saved value the frame limit is 30.
        _FrameLimit = scr_SaveManager.instance.GetInt("FrameLimit", 30, true);
        SetQualitySetting();
    }

    /// <summary>
    /// Changes no stored value; it only reapplies the current settings to QualitySettings and the
    /// frame rate.
    /// </summary>
    public void ResetLowPerf() {
        SetQualitySetting();
    }

    /// <summary>
    /// Shadows are set to the inverse of the flag, but only IsLowPerf is saved here. On the next
    /// LoadConfig, a saved ShadowActive value still wins over that inverse.
    /// </summary>
    public void SetLowPerf(bool lowPerf) {
        scr_SaveManager.instance.SetBool("IsLowPerf", lowPerf, true);
        this.isLowPerformance = lowPerf;
        _ShadowActive = !isLowPerformance;
        SetQualitySetting();
        // if the performance changed, the max ragdoll is updated.
        scr_MiscellaneousManager.Instance.UpdateMaxRagdoll();
    }

    /// <summary>
    /// The value is clamped before it is stored, the camera is reset, and the clamped value is
    /// saved.
    /// </summary>
    public void SetPostEffectQuality(int quality)
    {
        quality = Mathf.Clamp(quality, 0, 2);
        _PostEffectQuality = quality;
        scr_GOList.Instance.GetCameraScript().ResetSettings();
        scr_SaveManager.instance.SetInt("PostEffectQuality", quality, true);
    }

    public int GetPostEffectQuality() {
        return _PostEffectQuality;
    }

    public void SetVSync(bool active)
    {
        _VSyncActive = active;
        SetQualitySetting();
        scr_SaveManager.instance.SetBool("VSyncActive", active, true);
    }

    public bool GetVSync() {
        return _VSyncActive;
    }

    public void SetFrameLimit(string limit) {
        int newLimit;
        // On failure TryParse leaves 0, so an input like "abc" sets and saves a frame limit of 0.
        int.TryParse(limit, out newLimit);
        this.SetFrameLimit(newLimit);
    }

    public void SetFrameLimit(int limit) {
        this._FrameLimit = limit;
        SetQualitySetting();
        scr_SaveManager.instance.SetInt("FrameLimit", limit, true);
    }

    public int GetFrameLimit() {
        return this._FrameLimit;
    }

    /// <summary>
    /// Fog, like anti-aliasing and post-effect quality, is applied through the camera script
    /// instead of QualitySettings.
    /// </summary>
    public void SetFog(bool active)
    {
        _FogActive = active;
        scr_GOList.Instance.GetCameraScript().ResetSettings();
        scr_SaveManager.instance.SetBool("FogActive", active, true);
    }

    public bool GetFog() {
        return _FogActive;
    }

    /// <summary>
    /// Overrides the shadow value that SetLowPerf derived, and saves it, so this choice is the one
    /// LoadConfig restores.
    /// </summary>
    public void SetShadow(bool active)
    {
        _ShadowActive = active;
        SetQualitySetting();
        scr_SaveManager.instance.SetBool("ShadowActive", active, true);
    }

    public bool GetShadow() {
        return _ShadowActive;
    }

    public void SetAntiAliasing(bool antiAliasing)
    {
        _AntiAliasing = antiAliasing;
        scr_GOList.Instance.GetCameraScript().ResetSettings();
        scr_SaveManager.instance.SetBool("AntiAliasing", antiAliasing, true);
    }

    public bool GetAntiAliasing() {
        return _AntiAliasing;
    }

    /// <summary>
    /// Runs in Start, after LoadConfig, so a device match here can raise isLowPerformance above the
    /// saved value.
    /// </summary>
    private void CollectInitialData()
    {
        _DeviceType = SystemInfo.deviceType;
        _DeviceModel = SystemInfo.deviceModel;
        _DeviceName = SystemInfo.deviceName;
        _CpuType = SystemInfo.processorType;
        _ShaderLevel = SystemInfo.graphicsShaderLevel;
        _MemoryTotal = SystemInfo.systemMemorySize;
        _GraphicMemoryTotal = SystemInfo.graphicsMemorySize;

        Debug.Log("Device Model : " + _DeviceModel);

        // Specific device
        if (forceLowPerf || _DeviceModel == "iPad2,1" || _DeviceModel == "iPad2,2" || _DeviceModel == "iPad2,3" || _DeviceModel == "iPad2,4" || _DeviceModel == "iPad2,5" || _DeviceModel == "iPad2,6" || _DeviceModel == "iPad2,7" || _DeviceModel == "iPad3,1" || _DeviceModel == "iPad3,2" || _DeviceModel == "iPad3,3" || _DeviceModel == "iPad3,4" || _DeviceModel == "iPad3,5" || _DeviceModel == "iPad3,6")
        {
            // Any listed iPad2,x or iPad3,x model identifier, or forceLowPerf, sets the flag;
            // nothing here sets it back to false.
            isLowPerformance = true;
        }

        // Specific device
        if (forceLowPerf || _DeviceModel == "iPad2,1" || _DeviceModel == "iPad2,2" || _DeviceModel == "iPad2,3" || _DeviceModel == "iPad2,4" || _DeviceModel == "iPad2,5" || _DeviceModel == "iPad2,6" || _DeviceModel == "iPad2,7")
        {
            // Only forceLowPerf or the iPad2,x identifiers clear the retina flag; every other
            // model, iPad3,x included, counts as retina.
            isRetinaDisplay = false;
        }
        else
        {
            isRetinaDisplay = true;
        }

        // Low memory
        if (forceLowMemory || _MemoryTotal < 700)
        {
            // SystemInfo.systemMemorySize is in megabytes, so below 700 MB or a forced flag marks
            // the device low-memory.
            isLowMemory = true;
        }

        // Despite the names these are inches. Example: 2048x1536 at 264 dpi gives 7.76 by 5.82, a
        // diagonal of about 9.7, so it is not small.
        float dpi_x = Screen.width / Screen.dpi;
        float dpi_y = Screen.height / Screen.dpi;

        float screenSize = Mathf.Sqrt(dpi_y * dpi_y + dpi_x * dpi_x);

        isSmallDisplay = screenSize < 6.5f;
    }

    private float oToMo(uint octet)
    {
        // Divides twice by 1024 and rounds to one decimal; 1,572,864 becomes 1.5.
        float mo = ((float) octet / 1024f) / 1024f;

        return Round(mo);
    }

    private float Round(float nb)
    {
        // Rounds to one decimal: 3.14159 becomes 31.4159, then 31, then 3.1.
        return Mathf.Round(nb * 10f) / 10f;
    }

    private void CheckMemoryPerformance()
    {
        // Each branch checks its bounds from highest to lowest, so the first bound met sets the
        // level.
        switch (checkMemoryBy)
        {
            case checkMemoryByEnum.byFPS:

                // With the defaults, 60 FPS fails 120 but meets 59, giving High.
                if (_Fps >= fpsRange.ultarFps)
                {
                    _PerformanceLevel = performanceMarkerEnum.Ultra;
                }
                else if (_Fps >= fpsRange.hightFps)
                {
                    _PerformanceLevel = performanceMarkerEnum.High;
                }
                else if (_Fps >= fpsRange.midHighFps)
                {
                    _PerformanceLevel = performanceMarkerEnum.MidHigh;
                }
                else if (_Fps >= fpsRange.midFps)
                {
                    _PerformanceLevel = performanceMarkerEnum.Mid;
                }
                else if (_Fps >= fpsRange.midLowFps)
                {
                    _PerformanceLevel = performanceMarkerEnum.MidLow;
                }
                else
                {
                    _PerformanceLevel = performanceMarkerEnum.Low;
                }

                break;
            case checkMemoryByEnum.byMemoryFree:
                // Example: with _MemoryTotal 2048 the bounds are 1024, 819.2, 716.8, 614.4 and
                // 512, so a heap size of 700 ranks as Mid.
                if (_MemoryHeapSize >= _MemoryTotal * .5f)
                {
                    _PerformanceLevel = performanceMarkerEnum.Ultra;
                }
                else if (_MemoryHeapSize >= _MemoryTotal * .4f)
                {
                    _PerformanceLevel = performanceMarkerEnum.High;
                }
                else if (_MemoryHeapSize >= _MemoryTotal * .35f)
                {
                    _PerformanceLevel = performanceMarkerEnum.MidHigh;
                }
                else if (_MemoryHeapSize >= _MemoryTotal * .3f)
                {
                    _PerformanceLevel = performanceMarkerEnum.Mid;
                }
                else if (_MemoryHeapSize >= _MemoryTotal * .25f)
                {
                    _PerformanceLevel = performanceMarkerEnum.MidLow;
                }
                else
                {
                    _PerformanceLevel = performanceMarkerEnum.Low;
                }
                break;
        }
    }

    private void SetupGUI()
    {
        // Only the OnScreen debug type changes the GUI skin.
        if (debugType != debugTypeEnum.OnScreen)
            return;

#pragma warning disable    CS0618
        GUI.skin.label.fontSize = fontSize;

        GUI.skin.label.normal.textColor = fontColor;
        GUI.skin.box.normal.textColor = backGroundColor;
#pragma warning restore    CS0618
    }

    private Rect GetRect(int i)
    {
        // Row i sits at x 20 with a width of 350 and a height of fontSize + 7. Example: fontSize
        // 14, spacing 6, start 384, i 2 gives y 424 and height 21.
        return new Rect(20, _StartingYPos + i * (fontSize + ySpacingBetweenLine), 350, fontSize + 7);
    }

    /// <summary>
    /// Adds one per enabled flag, two for heap size and three for mono; showBackground adds
    /// nothing.
    /// </summary>
    private int CalculateLineAmount()
    {
        int lineIndex = 0;

        if (showFPS) lineIndex++;
        if (showPerformanceLevel) lineIndex++;

        // DeviceInfo
        if (showDeviceType) lineIndex++;
        if (showDeviceModel) lineIndex++;
        if (showDeviceName) lineIndex++;
        if (showCPUType) lineIndex++;
        if (showShaderLevel) lineIndex++;

        // Memory
        if (showMemoryTotal) lineIndex++;
        if (showGraphicMemoryTotal) lineIndex++;

        if (showHeapSize)
        {
            lineIndex++;
            lineIndex++;
        }
        if (showMemoryFree) lineIndex++;
        if (showMemoryReserved) lineIndex++;
        if (showMemoryAllocated) lineIndex++;
        if (showMemoryUnused) lineIndex++;

        if (showMono) lineIndex+=3;

        return lineIndex;
    }

    private void CreateBackgroundTexture()
    {
        // Creates a 1x1 texture; SetPixel writes backGroundColor and Apply uploads the change.
        _BackgroundTexture = new Texture2D(1, 1);
        _BackgroundTexture.SetPixel(1, 1, backGroundColor);
        _BackgroundTexture.Apply();
    }
}

/// <summary>
/// The bounds are compared from ultarFps downward, so they need to stay in descending order to give
/// distinct bands.
/// </summary>
[System.Serializable]
public class FPSRange
{
    public int lowFps = 0;
    public int ultarFps = 120;
    public int hightFps = 59;
    public int midHighFps = 44;
    public int midFps = 29;
    public int midLowFps = 14;
}
