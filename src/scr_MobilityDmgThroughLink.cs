/// <summary>
/// The enemies the ghost goes through share their damage for duration seconds.
/// </summary>
[System.Serializable]
public class scr_MobilityDmgThroughLink : scr_Power
{
	public float duration;
}
