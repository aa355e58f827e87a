/// <summary>
/// The enemies the ghost goes through burn: dotDamage every tickRate seconds for duration.
/// </summary>
[System.Serializable]
public class scr_MobilityDmgThroughFlame : scr_Power
{
	public float dotDamage;
	public float tickRate;
	public float duration;
}
