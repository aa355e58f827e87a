using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The trap panel of the talent tree, where one owned skill must be given up. Each section shows a
/// skill; choosing one takes it away.
/// </summary>
[System.Serializable]
public class TalentTree_LoseSkillPanelParameters
{
	public GameObject LoseSkillPanelContainer;
	public List<scr_LoseSkillSection> skillsSections = new List<scr_LoseSkillSection>();
	public UITable table;

	public bool debugLosableSkillList;
	public bool debugUnlosableSkills;
}
