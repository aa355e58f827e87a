using UnityEngine;

/// <summary>
/// The 2D side of the talent tree: where the trees are added, their panels (set in Awake), the
/// full-tree icons, the icon atlas and the colours of each section.
/// </summary>
[System.Serializable]
public class TalentTree_UI2DParameters
{
	public GameObject ui2dContainer;

	public UIPanel passiveTreePanel;
	public UIPanel basicsTreePanel;
	public UIPanel mobilityTreePanel;

	public UIWidget fullTree_PassiveIcon;
	public UIWidget fullTree_BasicIcon;
	public UIWidget fullTree_MobilityIcon;
	public UIWidget fullTree_RelicIcon;

	public UIAtlas iconAtlas;

	public TalentTree_UI2DParametersColor passiveColor;
	public TalentTree_UI2DParametersColor basicAttackColor;
	public TalentTree_UI2DParametersColor mobilityColor;
	public TalentTree_UI2DParametersColor relicColor;
}
