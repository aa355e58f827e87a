/// <summary>
/// The missiles explode, hurting the enemies around their impact.
/// </summary>
[System.Serializable]
public class scr_MobilityMissileExplosive : scr_PowerAreaDamage
{
}
