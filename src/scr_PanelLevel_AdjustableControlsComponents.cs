/*
 * Serializable references for the glyph and mobility HUD groups, with normal and inverted power
 * bar sprites and cancel sprites.
 */
using UnityEngine;

[System.Serializable]
public class scr_PanelLevel_AdjustableControlsComponents
{
    public GameObject glyphGroup;
    public GameObject mobilityGroup;

    public GameObject glyphIconGroup;
    public GameObject mobilityIconGroup;

    public UISprite leftNormalPowerBar;
    public UISprite leftInvertedPowerBar;

    public UISprite rightNormalPowerbar;
    public UISprite rightInvertedPowerBar;

    public UISprite leftCancelSprite;
    public UISprite rightCancelSprite;

    /// <summary>
    /// Each pair holds one value for the normal control layout and one for the inverted layout.
    /// </summary>
    public float normalControls_CancelButton_Ypos;
    public float invertedControls_CancelButton_Ypos;
    public float normalControls_GroupOffset;
    public float invertedControls_GroupOffset;
}
