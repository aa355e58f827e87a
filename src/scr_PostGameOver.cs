using UnityEngine;

/// <summary>
/// The result screen at the end of a run (a victory, or the first death): the level bar reveals
/// the rewards the run unlocked, the reward label pops during the last one, and once the reveal is
/// done the player can go back to the main menu.
/// </summary>
public class scr_PostGameOver : MonoBehaviour
{
	public bool fromFirstDeath = true;
	public UILabel titleLabel;
	public scr_LevelBar levelBar;
	public scr_LevelPopup rewardPopup;
	public GameObject rewardLabel;
	public GameObject leaveButton;

	void Start()
	{
		// While the result screen shows, the cursor is free as on the menus.
		scr_GameManager.Instance.InPostGameOver = true;
		titleLabel.text = Localization.Get(fromFirstDeath ? "ResultScreen_TitleDeath" : "ResultScreen_TitleVictory");
		rewardLabel.SetActive(false);
		leaveButton.SetActive(false);

		levelBar.SetForResultScreen(this);
		levelBar.SwitchCharacter(scr_GOList.Instance.currentCharacter, false, true);
		levelBar.RevealNewRewards(rewardPopup);
	}

	void Update()
	{
		if (!leaveButton.activeSelf && ReadyToLeave())
			leaveButton.SetActive(true);
	}

	public void PopRewardLabel()
	{
		rewardLabel.SetActive(true);
	}

	public bool ReadyToLeave()
	{
		return levelBar.revealingDone;
	}

	public void GoToMainMenu()
	{
		if (!ReadyToLeave() || !scr_PanelManager.Instance.LockButtons())
			return;

		LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuSpecialButtonClick, false);
		scr_GameManager.Instance.InPostGameOver = false;
		scr_GameManager.Instance.RestartGame();
	}
}
