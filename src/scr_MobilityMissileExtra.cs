/// <summary>
/// extraMissile more missiles, fanned out angle degrees apart.
/// </summary>
[System.Serializable]
public class scr_MobilityMissileExtra : scr_Power
{
	public int extraMissile;
	public float angle;
}
