/// <summary>
/// Panel of the shooting phase. Its pop-up explains shooting when the player struggles.
/// </summary>
public class scr_PanelPhase_Phase2 : scr_PanelPhase
{
	public void ShowPopUp()
	{
		popUps[0].SetActive(true);
	}
}
