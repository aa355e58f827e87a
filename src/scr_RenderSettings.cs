/*
 * Sets the scene's ambient light to a gray level built from a per-level brightness table, a
 * platform modifier and a user brightness value. One instance lives on across scene loads. It
 * reapplies the light after each scene load except indices 0 and 1, whenever ProcessBrightness or
 * SetBrightnessForLevel is called, and every frame in edit mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[ExecuteInEditMode]
public class scr_RenderSettings : MonoBehaviour {

    public List<float> brightnessPerLevel = new List<float>();

    [Range(-0.4f, 0.4f)]
    public float modifierRetina = -0.1f;
    [Range(-0.4f, 0.4f)]
    public float modifierNonRetina = 0.1f;
    [Range(-0.4f, 0.4f)]
    public float modifierPC;
    [Range(0f, 1f)]
    public float lightRatioPC = 0.8f;

    private float _CurrentModifier;
    private float _CurrentBrightnessValue;

    private static scr_RenderSettings _instance;
    public static scr_RenderSettings Instance
    {
        get
        {
            return _instance;
        }
    }

    void Awake()
    {
        //МОЖЕТ БЫТЬ НЕ УДАЛЯЙ НАХУЙ ЭТО!!!!
        if (_instance != null)
        {
            Object.Destroy(gameObject);
            return;
        }

        _instance = this;
        if (Application.isPlaying)
        {
            Object.DontDestroyOnLoad(gameObject);
        }

        // 0.5 is the neutral user value: GiveMeBrightness subtracts 0.5, so at this value it adds
        // nothing.
        _CurrentBrightnessValue = 0.5f;

        // The editor always uses the PC modifier; builds choose the retina, non-retina or PC
        // modifier from the performance manager.
        if (Application.isEditor)
            _CurrentModifier = modifierPC;
        else
        {
            if (scr_PerformanceManager.instance.isIOS)
            {
                if (scr_PerformanceManager.instance.isRetinaDisplay)
                {
                    _CurrentModifier = modifierRetina;
                }
                else
                {
                    _CurrentModifier = modifierNonRetina;
                }
            }
            else
            {
                _CurrentModifier = modifierPC;
            }
        }
    }

    void OnLevelWasLoaded(int index)
    {
        // Scene indices 0 and 1 keep whatever ambient light they already have.
        if (index == 0 || index == 1)
            return;

        ApplyBrightness();
    }

    void Update()
    {
        if(!Application.isPlaying)
            ApplyBrightness();
    }

    public float GetBrightnessValue()
    {
        // Reads the value from the shared instance, which may not be this object.
        return _instance._CurrentBrightnessValue;
    }

    public void SetBrightnessForLevel()
    {
        ApplyBrightness();
    }

    public void ProcessBrightness(float newValue)
    {
        _CurrentBrightnessValue = newValue;
        ApplyBrightness();
    }

    float GetBrightnessForLevel()
    {
        if (!Application.isPlaying)
        {
            if (brightnessPerLevel != null && brightnessPerLevel.Count > 0)
            {
                return brightnessPerLevel[ 0 ];
            }
            else
            {
                Debug.LogError("Error 23 : Brightness Per Level is not set! (RenderManager)");
                return 0.5f;
            }
        }

        if (!scr_GameManager.Instance)
            return 0.5f;

        if (scr_GameManager.Instance.currentGameState == null)
            return 0.5f;

        // The not-in-level case is checked first, so entry 0 takes priority over the tutorial's
        // entry 1; otherwise the table is indexed by the game manager's levelIndex.
        if (scr_GameManager.Instance.currentGameState.currentLevelState == LoF.inGameState.NotInLevel)
        {
            return brightnessPerLevel[0];
        }

        if (scr_GameManager.Instance.inTutorial == LoF.InTutorialEnum.ControlsTutorial)
        {
            return brightnessPerLevel[1];
        }

        return brightnessPerLevel[scr_GameManager.levelIndex];
    }

    Color GiveMeBrightness()
    {
        // Example: a table value of 0.6, modifier -0.1 and user value 0.8 give 0.6 - 0.1 + 0.8 -
        // 0.5 = 0.8; results outside 0 to 1 are clamped.
        float finalColor = GetBrightnessForLevel() + _CurrentModifier + _CurrentBrightnessValue - 0.5f;
        finalColor = Mathf.Max(0, Mathf.Min(1, finalColor));
        return new Color( finalColor, finalColor, finalColor);
    }

    void ApplyBrightness()
    {
        RenderSettings.ambientLight = GiveMeBrightness();
    }
}
