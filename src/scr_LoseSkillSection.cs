using System.Collections.Generic;
using LoF;
using UnityEngine;

/// <summary>
/// One skill offered on the trap panel of the talent tree, filled by the tree. Choosing it takes the
/// skill away: it can be bought again at an altar, and the skills after it wait for it again.
/// </summary>
public class scr_LoseSkillSection : MonoBehaviour
{
	public UISprite skillIcon;
	public UILabel skillNameLabel;
	public UILabel skillDescriptionLabel;
	public scr_Power skill { get; set; }
	public aptitudeCategoryEnum skillType { get; set; }
	public scr_PowerManager powerManagerRef { get; set; }

	/// <summary>
	/// Static, so a single choice locks every section of the panel; it is cleared whenever a
	/// section is enabled.
	/// </summary>
	static bool _Chosen;

	void OnEnable()
	{
		_Chosen = false;
	}

	public void LoseButton()
	{
		if (_Chosen)
			return;

		_Chosen = true;

		powerManagerRef.SetInactive(skill);

		Dictionary<int, SkillNode> nodes;
		switch (skillType)
		{
			case aptitudeCategoryEnum.Passive:
				nodes = TalentTreeManager.Instance.newPassiveNodeDict;
				break;
			case aptitudeCategoryEnum.BasicAttack:
				nodes = TalentTreeManager.Instance.newAttackNodeDict;
				break;
			default:
				nodes = TalentTreeManager.Instance.newMobilityNodeDict;
				break;
		}
		foreach (SkillNode node in nodes.Values)
		{
			if (node.CurrentPower == null || node.parentList.Count == 0 || nodes[node.parentList[0]].CurrentPower != skill)
				continue;
			if (node.CurrentPower.currentStatus == aptitudeStateEnum.Purchasable)
				node.CurrentPower.currentStatus = aptitudeStateEnum.Unlocked;
		}
		foreach (SkillNode node in nodes.Values)
		{
			// Only a skill at the tip of what was bought can be lost, so the one before it is
			// still there, or it starts a branch.
			if (node.CurrentPower == skill)
				skill.currentStatus = aptitudeStateEnum.Purchasable;
		}

		LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuBack, false);
		GetComponentInParent<scr_TalentTree>().FinishTrap();
	}
}
