/// <summary>
/// The enemies the ghost goes through are marked (hunted) for duration seconds.
/// </summary>
[System.Serializable]
public class scr_MobilityDmgThroughHunterMark : scr_Power
{
	public float duration;
}
