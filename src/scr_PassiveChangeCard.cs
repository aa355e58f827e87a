/// <summary>
/// Each level starts with charge card changes.
/// </summary>
[System.Serializable]
public class scr_PassiveChangeCard : scr_Power
{
	public int charge;
}
