using System.Collections;
using UnityEngine;

/// <summary>
/// The challenge (secret room) page. On the card table it pops from the tapped card to tell the
/// challenge and its reward; in the room it is the challenge HUD: its name, a timer or a mana
/// counter when the challenge has one, then success or failure.
/// </summary>
public class scr_SecretRoom_PopUp : MonoBehaviour
{
	/// <summary>Where the opening pops from: the tapped card, in this page's space.</summary>
	public Transform targetForTween;
	public GameObject openingContent;
	public TweenTransform openingTween;
	public UILabel openingNameLabel;
	public UILabel openingDescriptionLabel;
	public UILabel openingRewardLabel;
	public float openingDuration = 2f;

	public GameObject hudContent;
	public UILabel hudNameLabel;
	public UILabel timerLabel;
	public UILabel counterLabel;
	public GameObject succeedContent;
	public GameObject failContent;
	public float resultDuration = 2f;

	public void ShowOpening(scr_RoomConfig config)
	{
		hudContent.SetActive(false);
		openingContent.SetActive(true);
		openingNameLabel.text = Localization.Get("Challenge_" + config.challengeType + "_Name");
		openingDescriptionLabel.text = Localization.Get("Challenge_" + config.challengeType + "_Description");
		openingRewardLabel.text = Localization.Get("ChallengeReward_" + config.challengeReward);
		openingTween.from = targetForTween;
		openingTween.ResetToBeginning();
		openingTween.PlayForward();
		LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuPopUp, false);

		StopAllCoroutines();
		StartCoroutine(HideIn(openingContent, openingDuration));
	}

	/// <summary>
	/// The timer and counter stay hidden until the challenge sets them up.
	/// </summary>
	public void SetupHUD(bool show)
	{
		openingContent.SetActive(false);
		hudContent.SetActive(show);
		timerLabel.gameObject.SetActive(false);
		counterLabel.gameObject.SetActive(false);
		succeedContent.SetActive(false);
		failContent.SetActive(false);
		hudNameLabel.text = Localization.Get("Challenge_" + scr_GOList.Instance.GetCurrentRoomScript().myConfig.challengeType + "_Name");
	}

	public void InitTimer(float time)
	{
		timerLabel.gameObject.SetActive(true);
		UpdateTimer(time);
	}

	/// <summary>
	/// Whole seconds left, rounded up, never below zero.
	/// </summary>
	public void UpdateTimer(float time)
	{
		timerLabel.text = Mathf.CeilToInt(Mathf.Max(0f, time)).ToString();
	}

	public void UpdateManaCounter(int count, int goal)
	{
		counterLabel.gameObject.SetActive(true);
		counterLabel.text = Mathf.Min(count, goal) + "/" + goal;
	}

	public void ShowSucceed()
	{
		ShowResult(succeedContent);
	}

	public void ShowFail()
	{
		ShowResult(failContent);
	}

	private void ShowResult(GameObject result)
	{
		result.SetActive(true);
		StopAllCoroutines();
		StartCoroutine(HideIn(hudContent, resultDuration));
	}

	private IEnumerator HideIn(GameObject content, float delay)
	{
		yield return LoF.Utils.WaitForSecondsUnscaled(delay);
		content.SetActive(false);
	}
}
