using System.Collections.Generic;

/// <summary>
/// One node of a talent tree for the current run: the skill point id, the power it holds and its
/// ancestors, from the direct parent (first) up to the root of its branch (last).
/// </summary>
public class SkillNode
{
	public int id;
	public string powerInternalName;
	public List<int> parentList = new List<int>();

	public scr_Power CurrentPower { get; set; }
}
