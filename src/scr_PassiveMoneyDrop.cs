/// <summary>
/// Basic attack hits drop mana (XP for Rasimov): a chance per 100 hits.
/// </summary>
[System.Serializable]
public class scr_PassiveMoneyDrop : scr_Power
{
	public float manaPer100Hit;
	public float xpPer100Hit;
}
