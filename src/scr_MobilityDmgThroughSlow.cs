/// <summary>
/// The enemies the ghost goes through are slowed to speedRatio for duration seconds.
/// </summary>
[System.Serializable]
public class scr_MobilityDmgThroughSlow : scr_Power
{
	public float speedRatio;
	public float duration;
}
