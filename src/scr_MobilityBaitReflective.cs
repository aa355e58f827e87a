/// <summary>
/// The decoy sends the enemy projectiles back.
/// </summary>
[System.Serializable]
public class scr_MobilityBaitReflective : scr_Power
{
}
