/// <summary>
/// Destroyed obstacles may drop loot.
/// </summary>
[System.Serializable]
public class scr_PassiveObstacleLoot : scr_Power
{
	public float dropChance;
	public float dropChanceRasimov;
}
