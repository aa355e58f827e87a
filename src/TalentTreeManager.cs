using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The talent trees of the current run as node graphs keyed by skill point id, and whether a skill
/// was already bought in each tree. Init builds them when powers are set up for a run.
/// </summary>
public class TalentTreeManager
{
	public static readonly TalentTreeManager Instance = new TalentTreeManager();

	public Dictionary<int, SkillNode> newPassiveNodeDict = new Dictionary<int, SkillNode>();
	public Dictionary<int, SkillNode> newAttackNodeDict = new Dictionary<int, SkillNode>();
	public Dictionary<int, SkillNode> newMobilityNodeDict = new Dictionary<int, SkillNode>();

	public bool hasBoughtPassiveSkill;
	public bool hasBoughtAttackSkill;
	public bool hasBoughtMobilitySkill;

	/// <summary>
	/// The layout comes from the tree prefabs of the talent tree panel, so the nodes always match
	/// the skill points the panel shows. A save being loaded gives back its first-buy flags, and
	/// its power states replace the ones set here.
	/// </summary>
	public void Init()
	{
		scr_SaveState save = scr_SaveManager.instance.saveStateLoading;
		hasBoughtPassiveSkill = save && save.hasBoughtPassiveSkill;
		hasBoughtAttackSkill = save && save.hasBoughtAttackSkill;
		hasBoughtMobilitySkill = save && save.hasBoughtMobilitySkill;

		scr_TalentTree tree = scr_ResourceManager.Instance.GetPanelFromRes("Panel_TalentTree").GetComponent<scr_TalentTree>();
		newPassiveNodeDict = BuildNodes(tree.passiveTreePrefab, scr_PowerInfoManager.instance.passive);
		newAttackNodeDict = BuildNodes(tree.attackTreePrefab, scr_PowerInfoManager.instance.attack);
		newMobilityNodeDict = BuildNodes(tree.mobilityTreePrefab, scr_PowerInfoManager.instance.mobility);
	}

	private Dictionary<int, SkillNode> BuildNodes(GameObject treePrefab, scr_PowerManager powers)
	{
		Dictionary<int, SkillNode> nodes = new Dictionary<int, SkillNode>();
		foreach (scr_SkillPoint point in treePrefab.GetComponentsInChildren<scr_SkillPoint>(true))
		{
			SkillNode node = new SkillNode();
			node.id = point.parameters.id;
			node.powerInternalName = point.powerInternalName;
			scr_Power power;
			powers.PowerDict.TryGetValue(node.powerInternalName ?? string.Empty, out power);
			node.CurrentPower = power;
			for (scr_SkillPoint parent = point.parameters.myPreviousSkillPoint; parent != null; parent = parent.parameters.myPreviousSkillPoint)
			{
				node.parentList.Add(parent.parameters.id);
			}
			nodes[node.id] = node;
		}
		// The first skill of each branch can be bought, as can a skill after one the hero already
		// has; the others wait until the skill before them is bought.
		foreach (SkillNode node in nodes.Values)
		{
			if (node.CurrentPower == null || node.CurrentPower.currentStatus != LoF.aptitudeStateEnum.Unlocked)
				continue;
			if (node.parentList.Count == 0 || (nodes[node.parentList[0]].CurrentPower != null && nodes[node.parentList[0]].CurrentPower.IsActive))
				node.CurrentPower.currentStatus = LoF.aptitudeStateEnum.Purchasable;
		}
		return nodes;
	}
}
