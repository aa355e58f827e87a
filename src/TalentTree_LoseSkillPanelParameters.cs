using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The trap panel of the talent tree, where one owned skill must be given up. Each section shows a
/// skill with the same fields as a boss rune skill entry.
/// </summary>
[System.Serializable]
public class TalentTree_LoseSkillPanelParameters
{
	public GameObject LoseSkillPanelContainer;
	public List<scr_BossRuneSkill> skillsSections = new List<scr_BossRuneSkill>();
	public UITable table;

	public bool debugLosableSkillList;
	public bool debugUnlosableSkills;
}
