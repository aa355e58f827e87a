/*
 * When picked up, adds its value to the mana resource.
 */
using LoF;

public class scr_Loot_Mana : scr_Loot
{
	protected override void OnLoot()
	{
		scr_ResourceManager.Instance.SetResourceChanges(resourceType.Mana, value);
	}
}
