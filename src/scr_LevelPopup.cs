/*
 * Shows one unlock reward. SetRewardDetails fills the labels and icon, RevealNewRewards fades the
 * content in, and EndReveal then starts the reward animation. HideLastReward fades out, and
 * EndHiding turns everything off. The _Hiding flag stops EndReveal from restarting the animation
 * once a hide has begun.
 */
using UnityEngine;

public class scr_LevelPopup : MonoBehaviour 
{
	public UILabel rewardTitleLabel;
	public UILabel rewardNameLabel;
	public UISprite rewardSprite;

    public TweenAlpha fadeInTween;
	public GameObject content;
	public scr_RewardAnimation rewardAnimationScript;

	public float totalPopupTime { get; set; }

	private bool _Hiding;

    private void OnEnable()
    {
        EndHiding();
		// Total display time: the animation length plus the fade-in duration.
		totalPopupTime = rewardAnimationScript.GetTotalTime() + fadeInTween.duration;
    }

    public void SetRewardDetails (Transform sourceNode, string name, string title, UIAtlas atlas, string spriteName)
	{
		rewardTitleLabel.text = title;
        rewardNameLabel.text = name;
        rewardSprite.atlas = atlas;
        rewardSprite.spriteName = spriteName;
		rewardSprite.MakePixelPerfect ();

    }

	public void RevealNewRewards ()
	{
		content.SetActive(true);
		fadeInTween.PlayForward ();
	}

	public void EndReveal ()
	{
		if (_Hiding)
			return;
		
		rewardAnimationScript.gameObject.SetActive(true);
	}

	public void HideLastReward ()
	{
		_Hiding = true;
		fadeInTween.PlayReverse ();
	}

	public void EndHiding ()
	{
		if (!_Hiding)
			return;
		// Acts only after HideLastReward, so a call with no hide pending changes nothing.
		content.SetActive(false);
			rewardAnimationScript.gameObject.SetActive(false);

		_Hiding = false;
	}
}
