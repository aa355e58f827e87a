/// <summary>
/// A relic (glyph) of a given tier, known by its unique id; looting it adds it to the avatar's
/// relics.
/// </summary>
public class scr_Loot_Relic : scr_Loot
{
	int _Relic;

	public void SetRelic(int relicUniqueId)
	{
		_Relic = relicUniqueId;
	}

	protected override void OnLoot()
	{
		scr_RelicManager relics = scr_GOList.Instance.GetCurrentAvatarScript().relics;
		foreach (scr_Relic relic in relics.GetAllPower())
		{
			for (int tier = 1; tier <= 3; tier++)
			{
				if (relic.GetUniqueId(tier) == _Relic)
				{
					relics.SetActive(relic, true, tier);
					return;
				}
			}
		}
	}
}
