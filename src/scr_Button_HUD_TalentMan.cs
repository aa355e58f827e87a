using System.Collections;
using UnityEngine;

/// <summary>
/// The talent man button of the level HUD: it pauses the game and opens the talent tree to browse
/// it. Its collider is turned off while the card table must not be left for the tree.
/// </summary>
public class scr_Button_HUD_TalentMan : MonoBehaviour
{
	public Collider collider;

	public void EnableCollider()
	{
		collider.enabled = true;
	}

	public void DisableCollider()
	{
		collider.enabled = false;
	}

	void OnClick()
	{
		if (!collider.enabled || !scr_InGamePauseButton.canPause || scr_InGamePauseButton.onPause || scr_PanelManager.Instance.onCardTranslation)
			return;
		if (!scr_PanelManager.Instance.LockButtons())
			return;

		scr_PanelManager.Instance.StartCoroutine(OpenTalentTreeCo());
	}

	/// <summary>
	/// Runs on the panel manager, since this HUD is hidden on the way. The tree's way back to the
	/// game undoes each step.
	/// </summary>
	private static IEnumerator OpenTalentTreeCo()
	{
		scr_InGamePauseButton.onPause = true;
		LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.pause, false);
		LoF_AudioUtilities.PauseAllCurrentSounds(true);
		scr_GOList.Instance.GetCurrentAvatarScript().PauseControls(true, false);
		Time.timeScale = 0f;

		yield return scr_PanelManager.Instance.EnableSuperBlackScreen(true);
		scr_OffScreen_Indicator_Manager.Instance.gameObject.SetActive(false);
		scr_PanelManager.Instance.HideGamePlayUIPanel(true);
		scr_PanelManager.Instance.HideAllPanels();
		// The hiding happens at the end of this frame; the tree comes after it so it is not hidden.
		yield return new WaitForEndOfFrame();
		yield return null;

		scr_PanelManager.Instance.GetOrAddPanel("TalentTree").GetComponent<scr_TalentTree>().ComeFromPause();
	}
}
