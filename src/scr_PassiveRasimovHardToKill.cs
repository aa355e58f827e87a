/// <summary>
/// Rasimov: once per level, a fatal hit in combat leaves survivalTime seconds to heal.
/// </summary>
[System.Serializable]
public class scr_PassiveRasimovHardToKill : scr_Power
{
	public float survivalTime;
	public int healthRestoreOnOrbPickup;

	public bool AlreadyUsed { get; set; }
	/// <summary>
	/// Keeps a use loaded from a save for the level it was saved in.
	/// </summary>
	public bool SkipRefreshUsage { get; set; }

	public void OnLevelStart()
	{
		if (SkipRefreshUsage)
			SkipRefreshUsage = false;
		else
			AlreadyUsed = false;
	}

	/// <summary>
	/// The use is given back only once the power is no longer active, not on each room reset.
	/// </summary>
	public override void Reset(scr_Avatar av)
	{
		if (IsActive)
			return;
		AlreadyUsed = false;
		SkipRefreshUsage = false;
	}
}
