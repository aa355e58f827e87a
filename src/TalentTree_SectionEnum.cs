/// <summary>
/// The part of the talent tree on display: the full tree or one of its four sections.
/// </summary>
public enum TalentTree_SectionEnum
{
	FullTree,
	Passive,
	Basicattack,
	Mobility,
	Relic
}
