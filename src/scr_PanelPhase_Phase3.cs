/// <summary>
/// Panel of the aggro-zone phase, with one fail-safe pop-up per version (1 or 2).
/// </summary>
public class scr_PanelPhase_Phase3 : scr_PanelPhase
{
	public void ShowFailsafe(int version, scr_Tutorial_Phase3 phase)
	{
		SetScripts(phase);
		popUps[version - 1].SetActive(true);
	}
}
