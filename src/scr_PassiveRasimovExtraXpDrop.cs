/// <summary>
/// Rasimov: enemies that drop souls may drop extraXp more.
/// </summary>
[System.Serializable]
public class scr_PassiveRasimovExtraXpDrop : scr_Power
{
	public float chanceToDropExtraXP;
	public int extraXp;
}
