/*
 * Serializable bundle of HUD references, from the character head and life bar to the glyph and
 * mobility icons and charge roots. It also holds object lists grouped by resource type and by when
 * they are toggled: in tutorials, in no-HUD challenges, or only at the table.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class scr_PanelLevel_HUDComponent
{
    public UISprite characterHeadSprite;

    public GameObject pauseButton;

    public GameObject characterHead;

    public GameObject topleftGameObject;

    public GameObject bracketGameObject;

    public GameObject lifeBarRoot;

    public scr_HudXpSouls xpSouls;

    public GameObject glyphRelated;

    public GameObject mobilityRelated;

    public MeshRenderer glyphIcon;

    public MeshRenderer mobilityIcon;

    public GameObject glyphChargeRoot;

    public GameObject mobilityChargeRoot;

    public GameObject hudMiddleRightPowerBar;

    public GameObject talentMenButton;

    public GameObject RandomPowersPanel;

    public UILabel hardModeIndicator;
    public TweenAlpha hardModeTween;

    /// <summary>
    /// The initializers provide empty lists, so these fields are never null even before Unity
    /// deserializes the inspector values.
    /// </summary>
    public List<GameObject> resourcesManaPermanent = new List<GameObject>();

    public List<GameObject> resourcesMana = new List<GameObject>();

    public List<GameObject> resourcesKey = new List<GameObject>();

    public List<GameObject> resourcesPower = new List<GameObject>();

    public List<GameObject> desactivateInTutorial = new List<GameObject>();

    public List<GameObject> desactivateInNoHudChallenge = new List<GameObject>();

    public List<GameObject> activateOnlyInTable = new List<GameObject>();

    public GameObject masterKey;
}
