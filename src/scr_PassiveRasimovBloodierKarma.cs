/// <summary>
/// Rasimov: the blood karma is on from the start of every level.
/// </summary>
[System.Serializable]
public class scr_PassiveRasimovBloodierKarma : scr_Power
{
	public void OnLevelStart()
	{
		if (IsActive)
			scr_PowerInfoManager.instance.passive.rasimovBloodKarma.OnHealthSacrifice();
	}
}
