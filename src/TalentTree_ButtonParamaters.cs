using UnityEngine;

/// <summary>
/// The buttons of the talent tree and the tween players (played by an "OnClick" message) that move
/// the talent man and show each section.
/// </summary>
[System.Serializable]
public class TalentTree_ButtonParamaters
{
	public MainTreeButtons mainTreeButton;
	public BackToMainTreeButton backToMainTreeButton;

	public GameObject buttonContainer;
	public GameObject buttonResume;
	public GameObject buttonBackToPause;
	public GameObject controllerAcceptButton;
	public GameObject notEnoughManaWarningPanel;

	public UIPlayTween tweenBackToFull;
	public UIPlayTween tweenPassive;
	public UIPlayTween tweenAttack;
	public UIPlayTween tweenMobility;
	public UIPlayTween tweenRelic;

	public UIPlayTween tweenShowPassive;
	public UIPlayTween tweenShowAttack;
	public UIPlayTween tweenShowMobility;
	public UIPlayTween tweenShowRelic;

	/// <summary>
	/// The talent man belongs to the 3D kit, not to this panel, so the tween players that move him
	/// get him as target once the kit is there.
	/// </summary>
	public void AssignButton_TweenPlayer(GameObject talentMan)
	{
		tweenBackToFull.tweenTarget = talentMan;
		tweenPassive.tweenTarget = talentMan;
		tweenAttack.tweenTarget = talentMan;
		tweenMobility.tweenTarget = talentMan;
		tweenRelic.tweenTarget = talentMan;
	}

	[System.Serializable]
	public class MainTreeButtons
	{
		public UIButton passiveButton;
		public UIButton basicButton;
		public UIButton mobilityButton;
		public UIButton relicButton;

		public UIWidget passiveButton_FrameBox;
		public UIWidget basicButton_FrameBox;
		public UIWidget mobilityButton_FrameBox;
		public UIWidget relicButton_FrameBox;

		public UIWidget passiveButton_FullIcon;
		public UIWidget basicButton_FullIcon;
		public UIWidget mobilityButton_FullIcon;

		public UIKeyNavigation passiveButton_Navigation;
		public UIKeyNavigation basicButton_Navigation;
		public UIKeyNavigation mobilityButton_Navigation;

		public GameObject passiveButton_DummyForController;
		public GameObject basicButton_DummyForController;
		public GameObject mobilityButton_DummyForController;

		public GameObject passiveButtonCircleFX;
		public GameObject basicButtonCircleFX;
		public GameObject mobilityButtonCircleFX;
		public GameObject relicButtonCircleFX;

		public GameObject passiveFrameFX;
		public GameObject basicFrameFX;
		public GameObject mobilityFrameFX;
		public GameObject relicFrameFX;

		public GameObject passiveTreeSphereFX;
		public GameObject basicTreeSphereFX;
		public GameObject mobilityTreeSphereFX;
		public float talentTreeSphereFXTime = 1f;

		public GameObject passiveSphereSplashFX;
		public GameObject basicSphereSplashFX;
		public GameObject mobilitySphereSplashFX;
	}

	/// <summary>
	/// The button back to the full tree. It comes in with the tween of the section it is shown in,
	/// and its key navigation leads back to that section's button.
	/// </summary>
	[System.Serializable]
	public class BackToMainTreeButton
	{
		public GameObject gameObject;
		public UIKeyNavigation keyBind;
		/// <summary>Indexed by TalentTree_SectionEnum; an empty slot plays nothing.</summary>
		public UITweener[] sectionTweens = new UITweener[5];

		public void ActiveTween(TalentTree_SectionEnum section, bool forward)
		{
			UITweener tween = sectionTweens[(int)section];
			if (tween == null)
				return;

			tween.ResetToBeginning();
			tween.Play(forward);
		}
	}
}
