/*
 * Initialises every scr_SkillPoint below this tree: Init copies each point's power name from the
 * node dictionary by its id, then calls its Init; ReInitForGold only re-runs Init(true).
 */
using UnityEngine;
using System.Collections.Generic;

//HUD/Skill_Tree/{SkillTreeName}/scr_UISkillTree
public class UISkillTree : MonoBehaviour
{
	public LoF.aptitudeCategoryEnum powerType;
	public scr_SkillPoint[] skillPoints;
	
	public void Init(Dictionary<int, SkillNode> skillNodeDict)
	{
		skillPoints= GetComponentsInChildren<scr_SkillPoint>();
		for (int i = 0; i < skillPoints.Length; i ++)
		{
			scr_SkillPoint sp = skillPoints[i];
			// Throws KeyNotFoundException if a point's id is not in the dictionary.
			SkillNode node = skillNodeDict[sp.parameters.id];
			sp.powerInternalName = node.powerInternalName;
			sp.Init();
		}
	}

	public void ReInitForGold()
	{
		skillPoints= GetComponentsInChildren<scr_SkillPoint>();
		for (int i = 0; i < skillPoints.Length; i ++)
		{
			skillPoints[i].Init(true);
		}
	}
}
