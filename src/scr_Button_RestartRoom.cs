using UnityEngine;

/// <summary>
/// The game over page's button to play the room again from the card table.
/// </summary>
public class scr_Button_RestartRoom : MonoBehaviour
{
	public void OnClick()
	{
		if (!scr_PanelManager.Instance.LockButtons())
			return;

		LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuSpecialButtonClick, false);
		scr_PanelManager.Instance.DeletePanel("GameOver", true);
		scr_PanelManager.Instance.EnableBlackScreen(false);
		scr_GameManager.Instance.RestartRoom();
	}
}
