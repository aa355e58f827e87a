/// <summary>
/// Mukai: the first level starts with bossRevealQuantity boss rune revealers.
/// </summary>
[System.Serializable]
public class scr_PassiveMukaiExtraBossReveal : scr_Power
{
	public int bossRevealQuantity;
}
