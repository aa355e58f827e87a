/// <summary>
/// Keys are no longer needed: key loot disappears or turns into power.
/// </summary>
[System.Serializable]
public class scr_PassiveMasterKey : scr_Power
{
	public bool transformIntoPower;
}
