/// <summary>
/// Loot sounds. A mana drop above miniManaValue plays lootExplosionLarge.
/// </summary>
[System.Serializable]
public class LoF_AudioList_LootSFX : LoF_AudioList
{
	public int miniManaValue = 5;

	public LoF_AudioItem lootExplosionLarge = Event("SFX/Loot/lootExplosionLarge");
	public LoF_AudioItem lootBossRuneLoop = Event("SFX/Loot/lootBossRuneLoop", true);
	public LoF_AudioItem lootBossRuneWave = Event("SFX/Loot/lootBossRuneWave");
}
