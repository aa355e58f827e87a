using UnityEngine;

/// <summary>
/// References into the talent tree's 3D kit ("TalentTree_3DKit"): the talent man, his hand and arm
/// materials and effects by glyph tier, the room background and light, and the relic icon
/// materials.
/// </summary>
public class scr_TalentTree_Kit3D_Wrapper : MonoBehaviour
{
	public GameObject talentMan;
	public Renderer talentManMesh;
	public GameObject treeRoot;

	public Material handMaterialOff;
	public Material handMaterialT1;
	public Material handMaterialT2;
	public Material handMaterialT3;
	public Material handOutlineOn;
	public Material handOutlineOff;

	public GameObject armFXT2;
	public GameObject armFXT3;
	public GameObject handFXT1;
	public GameObject handFXT2;
	public GameObject handFXT3;
	public GameObject eyesFXOnClick;
	public GameObject equipFX;
	public GameObject handDummy;

	public GameObject galaxy;
	public GameObject trapFX;
	public GameObject trapFlavor;
	public Material background;
	public Texture trapBG;
	public UIPlayTween LoseSkillTweenPlayer;
	public Light mainLight;

	public Material tier1MatIcon;
	public Material tier2MatIcon;
	public Material tier3MatIcon;
	public Material tier1OutlineMatIcon;
	public Material tier2OutlineMatIcon;
	public Material tier3OutlineMatIcon;
}
