/// <summary>
/// The enemies hit by a missile are confused for duration seconds.
/// </summary>
[System.Serializable]
public class scr_MobilityMissileConfusion : scr_Power
{
	public float duration;
}
