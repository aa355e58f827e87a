/*
 * Serializable container of HUD effect references: spawn dummies, four extra-damage effects,
 * bloody karma and hard-to-kill widgets, power sensor sprites in normal, inverted and PC variants,
 * and timing values.
 */
using UnityEngine;

using LoF;


[System.Serializable]
public class scr_PanelLevel_FXContainer
{
    public GameObject dummyForEquipFX;
    public GameObject dummyForMobilityFX;

    public GameObject lowHealthDoubleDamageFX;
    public GameObject lowHealthHealFX;
    public GameObject extraDamageFX_Aeon;
    public GameObject extraDamageFX_BigMo;
    public GameObject extraDamageFX_Mukai;
    public GameObject extraDamageFX_Rasimov;

    public GameObject bloodyKarmaGroup;
    public GameObject bloodyKarmaUnactive;
    public GameObject bloodyKarmaActive;

    public UISprite bloodyKarmaFillSprite;
    public float bloodyKarmaFillDuration;
    public UILabel bloodyKarmaLabel;

    public GameObject hardToKillGroup;
    public UILabel hardToKillTimerLabel;
    public UILabel hardToKillLabel;

    public GameObject extraLootFX;
    public GameObject relicDamageFX;
    public GameObject deathFX;
    public GameObject resetChargesFXPrefab;

    public Transform resetChargesFX_GlyphDummy;
    public Transform resetChargesFX_MobilityDummy;

    public GameObject equipFX;
    public UISprite glyphPowerSensorFX_Normal;
    public UISprite mobilityPowerSensorFX_Normal;
    public UISprite glyphPowerSensorFX_Inverted;
    public UISprite mobilityPowerSensorFX_Inverted;
    public UISprite glyphPowerSensorFX_PC;
    public UISprite mobilityPowerSensorFX_PC;

    public UISprite glyphPowerInvalidFX;
    public UISprite mobilityPowerInvalidFX;

    /// <summary>
    /// Auto-properties are not serialized by Unity, so these bloody karma state flags exist only at
    /// runtime.
    /// </summary>
    public bool bloodyKarmaReady { get; set; }
    public bool bloodyKarmaFilling { get; set; }

    public float powerSensorRateFade;

    /// <summary>
    /// Field initializers supply 0.5 and 2 as defaults when the inspector does not override them.
    /// </summary>
    public float bloodyKarmaFillDelay = 0.5f;
    public float equipFXDuration = 2;
}
