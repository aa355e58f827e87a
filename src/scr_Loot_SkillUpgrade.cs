using LoF;

/// <summary>
/// Opens the talent tree on the tree of its type for a free skill.
/// </summary>
public class scr_Loot_SkillUpgrade : scr_Loot
{
	public upgradeType type;

	public override void PoolStart()
	{
		// Passive, Mobility and Attack follow each other in both enums.
		lootType = lootType.SkillPassive + (int)type;
		base.PoolStart();
	}

	protected override void OnLoot()
	{
		scr_PanelManager.Instance.GetOrAddPanel("TalentTree").GetComponent<scr_TalentTree>().ComeFromSkillLoot(type);
	}
}
