/// <summary>
/// Rasimov: each level up drops health pickups and may refill the charges.
/// </summary>
[System.Serializable]
public class scr_PassiveRasimovLevelupBonus : scr_Power
{
	/// <summary>
	/// Number of health pickups dropped.
	/// </summary>
	public int healthRestore;
	public float healthSpawnHeight;
	public bool resetCharges;
}
