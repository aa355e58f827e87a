/*
 * Runs a four-card character selection panel. It restores which button a controller starts on,
 * waits for any video to finish, plays the intro, reveals newly unlocked characters one at a time,
 * then passes a clicked card to the title screen and the animator. The _PlayingIntro, _Unlocking
 * and _Selecting flags are set here, polled by coroutines, and cleared only by the public
 * EndIntro, EndUnlock, EndSelect and EndUnSelect, which this class never calls itself. Card
 * rotation and tooltip text are rebuilt from unlock state read from the game and save managers,
 * and tooltips are rebuilt again whenever the localization language changes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using LoF;
using Rewired;

public class scr_Panel_3DCards_CharacterSelection : MonoBehaviour {
	public GameObject cardAeon;
	public GameObject cardBigMo;
	public GameObject cardMukai;
	public GameObject cardRasimov;
	public TweenScale tweenScaleAeon;           // For "Select" Anim. Control Scale
	public TweenScale tweenScaleBigMo;          // For "Select" Anim. Control Scale
	public TweenScale tweenScaleMukai;          // For "Select" Anim. Control Scale
	public TweenScale tweenScaleRasimov;        // For "Select" Anim. Control Scale
	public UIButton buttonAeon;
	public UIButton buttonBigMo;
	public UIButton buttonMukai;
	public UIButton buttonRasimov;
	public GameObject unlockFxBigMo;            // Unlock Fx, Activated by Anim. Event
	public GameObject unlockFxMukai;            // Unlock Fx, Activated by Anim. Event
	public GameObject unlockFxRasimov;          // Unlock Fx, Activated by Anim. Event
	public scr_ToolTip_Zone toolTipBigMo;
	public scr_ToolTip_Zone toolTipMukai;
	public scr_ToolTip_Zone toolTipRasimov;
    public GameObject selectionFxAeon;          // Selection Fx, every time clicked
	public GameObject selectionFxBigMo;         // Selection Fx, every time clicked
	public GameObject selectionFxMukai;         // Selection Fx, every time clicked
	public GameObject selectionFxRasimov;       // Selection Fx, every time clicked
	public TweenTransform tweenPanelLeft;       // Controlled on Swipe
	public TweenTransform tweenPanelRight;      // Controlled on Swipe

	private Animator _Anim;
    /// <summary>
    /// All means no card is selected. The enum name is also used to build animator state names such
    /// as "Select_Mukai".
    /// </summary>
    private CharacterEnum _CurrSelected = CharacterEnum.All;
	private bool _UnlockedBigmo;
	private bool _UnlockedMukai;
	private bool _UnlockedRasimov;
	/// <summary>
	/// The three first-reveal flags are true only when the save held the matching reveal flag at
	/// the last GetUnlockStatus. IntroMonitor clears them in memory once a card's reveal has
	/// played.
	/// </summary>
	private bool _FirstBigmo;
	private bool _FirstMukai;
	private bool _FirstRasimov;
	private bool _PlayingIntro;
	private bool _Unlocking;
	private bool _Selecting;
	private bool _SkipIntro;
    /// <summary>
    /// Starts empty so the first Update differs from any non-empty language and builds the tooltips
    /// once.
    /// </summary>
    private string _lastLanguage = string.Empty;
    /// <summary>
    /// Captured from the left panel in Awake so ResetPanelPosition can undo a swipe.
    /// </summary>
    private Vector3 _InitialPos;

    /// <summary>
    /// selectionDelay is how many seconds a selection effect stays visible; animDelay is the wait
    /// in seconds before a select coroutine sets its animator parameter.
    /// </summary>
    public float selectionDelay = 0.2f;
    public float animDelay = 0.1f;

    /// <summary>
    /// Caches the animator and restores the last saved card as the controller's starting button. A
    /// saved value that matches none of the four cases leaves every startsSelected unchanged.
    /// </summary>
    private void Awake() {
		_Anim = GetComponentInChildren<Animator>();
		_InitialPos = tweenPanelLeft.transform.localPosition;

		// RESET CARD SELECTION OF LAST SESSION
		CharacterEnum lastSelected = (CharacterEnum)scr_SaveManager.instance.GetInt("LastCharacterSelected", 0, false);
		switch (lastSelected) {
			case CharacterEnum.Aeon: ControllerSelectAeon(); break;
			case CharacterEnum.BigMo: ControllerSelectBigMo(); break;
			case CharacterEnum.Mukai: ControllerSelectMukai(); break;
			case CharacterEnum.Rasimov: ControllerSelectRasimov(); break;
		}
	}

	/// <summary>
	/// Buttons stay hidden until the intro and unlock sequence ends. SetSkipIntro only has an
	/// effect if it is called before this runs; then card state is set at once and buttons stay
	/// hidden until something else calls SetActiveAllButtons(true).
	/// </summary>
	private void Start() {
		SetActiveAllButtons(false);

		if (_SkipIntro) {
			GetUnlockStatus();
			InitCardsStatus();
		} else {
			StartCoroutine(IntroMonitor());
		}
	}

    private void Update() {
    	// Without iOS behaviour, each button's tweenTarget is shown only while that button is
    	// hovered.
    	if (!scr_PerformanceManager.instance.BehaveLikeIOS) {
    		buttonAeon.tweenTarget.SetActive(buttonAeon.state == UIButtonColor.State.Hover);
			buttonBigMo.tweenTarget.SetActive(buttonBigMo.state == UIButtonColor.State.Hover);
			buttonMukai.tweenTarget.SetActive(buttonMukai.state == UIButtonColor.State.Hover);
			buttonRasimov.tweenTarget.SetActive(buttonRasimov.state == UIButtonColor.State.Hover);
    	}

        // Runs each frame, but rebuilds tooltip text only on the frame the language changes.
        if (_lastLanguage != Localization.language) {
            RefreshTooltips();
        }
        _lastLanguage = Localization.language;
    }

    /// <summary>
    /// Each wait loop polls a flag that only an End* callback clears, so a missing callback stalls
    /// the sequence and leaves buttons hidden.
    /// </summary>
    private IEnumerator IntroMonitor() {
		while (scr_VideoManager.Instance.isPlaying) {
			yield return null;
		}

		GetUnlockStatus();
		InitCardsStatus();
		StartIntro();

		while (_PlayingIntro) {
			yield return null;
		}

		// Reveals run in the fixed order BigMo, Mukai, Rasimov, and each one waits for EndUnlock
		// before the next starts.
		if (_UnlockedBigmo && _FirstBigmo) {
			UnlockCharacter(CharacterEnum.BigMo);
			while (_Unlocking) {
				yield return null;
			}
		}
		if (_UnlockedMukai && _FirstMukai) {
			// For example, if BigMo and Mukai are both new, BigMo's reveal plays first. Clearing
			// _FirstBigmo and rebuilding the cards then sets BigMo to Y rotation 0 while Mukai
			// stays at 180 for its own reveal.
			if (_FirstBigmo) {
				_FirstBigmo = false;
				InitCardsStatus();
			}
			UnlockCharacter(CharacterEnum.Mukai);
			while (_Unlocking) {
				yield return null;
			}
		}
		if (_UnlockedRasimov && _FirstRasimov) {
			if (_FirstMukai) {
				_FirstMukai = false;
				InitCardsStatus();
			}
			if (_FirstBigmo) {
				_FirstBigmo = false;
				InitCardsStatus();
			}
			UnlockCharacter(CharacterEnum.Rasimov);
			while (_Unlocking) {
				yield return null;
			}
		}

		SetActiveAllButtons(true);

		// Jumps Card_Intro to its final frame (normalized time 1). After one frame the status is
		// read again; the save's reveal flags were already cleared, so every unlocked card gets
		// rotation 0.
		_Anim.Play("Card_Intro", 0, 1f);
		yield return null;
		GetUnlockStatus();
		InitCardsStatus();
	}

	/// <summary>
	/// Each reveal flag is read and then written back as false, so a reveal shows only on the first
	/// call after it is set. EndSelect and the end of IntroMonitor read it again as false.
	/// </summary>
	private void GetUnlockStatus() {
		_UnlockedBigmo = scr_GameManager.Instance.IsCharacterUnlocked(CharacterEnum.BigMo);
		_UnlockedMukai = scr_GameManager.Instance.IsCharacterUnlocked(CharacterEnum.Mukai);
		_UnlockedRasimov = scr_GameManager.Instance.IsCharacterUnlocked(CharacterEnum.Rasimov);
		_FirstBigmo =  scr_SaveManager.instance.GetBool("BigMoFirstReveal", false, false);
		scr_SaveManager.instance.SetBool("BigMoFirstReveal", false, false);
		_FirstMukai = scr_SaveManager.instance.GetBool("MukaiFirstReveal", false, false);
		scr_SaveManager.instance.SetBool("MukaiFirstReveal", false, false);
		_FirstRasimov = scr_SaveManager.instance.GetBool("RasimovFirstReveal", false, false);
		scr_SaveManager.instance.SetBool("RasimovFirstReveal", false, false);
	}

	/// <summary>
	/// A card is turned 180 degrees when it is still locked or its reveal is pending. The Aeon card
	/// is never handled here.
	/// </summary>
	private void InitCardsStatus() {
		bool needRot = true;

		needRot = !_UnlockedBigmo || _FirstBigmo;
		InitCardsStatus(CharacterEnum.BigMo, cardBigMo, toolTipBigMo, needRot, _UnlockedBigmo);
		
		needRot = !_UnlockedMukai || _FirstMukai;
		InitCardsStatus(CharacterEnum.Mukai, cardMukai, toolTipMukai, needRot, _UnlockedMukai);
		
		needRot = !_UnlockedRasimov || _FirstRasimov;
		InitCardsStatus(CharacterEnum.Rasimov, cardRasimov, toolTipRasimov, needRot, _UnlockedRasimov);
	}

	/// <summary>
	/// Keeps the card's X and Z Euler angles and sets only Y to 180 or 0. The tooltip is enabled
	/// only for locked cards, and RefreshTooltips may then disable it.
	/// </summary>
	private void InitCardsStatus(CharacterEnum character, GameObject card, scr_ToolTip_Zone tooltip, bool needRot, bool unlocked) {
		Quaternion shit = card.transform.localRotation;
		shit = Quaternion.Euler(shit.eulerAngles.x, needRot ? 180 : 0, shit.eulerAngles.z);
		card.transform.localRotation = shit;
    	tooltip.enabled = !unlocked;

		RefreshTooltips(character, tooltip);    	
	}

	public void RefreshTooltips() {
    	RefreshTooltips(CharacterEnum.BigMo, toolTipBigMo);
    	RefreshTooltips(CharacterEnum.Mukai, toolTipMukai);
    	RefreshTooltips(CharacterEnum.Rasimov, toolTipRasimov);
	}

    /// <summary>
    /// count is the number of missions left to reach the character's unlock goal; count 1 picks the
    /// singular key.
    /// </summary>
    private void RefreshTooltips(CharacterEnum character, scr_ToolTip_Zone tooltip) {
		CharLevel goal = scr_GOList.Instance.avatarScripts[character].goalToUnlock;
    	int count = scr_Player.Instance.GetMissionCountToReach(goal.character, goal.level);

    	// Russian uses per-character keys formatted with the count alone. For example, goal
    	// character 2 gives "UnlockByCompleting_02". Other languages use one shared key with {0}
    	// as the count and {1} as the localized character name.
    	if (Localization.language == "Russian") {
			string tip = Localization.Get(count == 1 ? "UnlockByCompletingSingular_0"+((int)goal.character) : "UnlockByCompleting_0"+((int)goal.character));
			tooltip.toolTip_LocKey = string.Format(tip, count);
    	} else {
			string tip = Localization.Get(count == 1 ? "UnlockByCompletingSingular" : "UnlockByCompleting");
			string name = Localization.Get("Character_"+((int)goal.character));
			tooltip.toolTip_LocKey = string.Format(tip, count, name);
    	}
    	

    	// When the goal is already met the tooltip is disabled, although its text was still
    	// written. Nothing here enables it again, so enabled state comes only from
    	// InitCardsStatus.
    	if (count <= 0) {
    		tooltip.enabled = false;
    		return;
    	}
    }

	/// <summary>
	/// IntroMonitor waits on _PlayingIntro until EndIntro clears it.
	/// </summary>
	public void StartIntro() {
		_PlayingIntro = true;
		_Anim.SetTrigger("Intro");
	}

	/// <summary>
	/// Also clears _Selecting, because UnSelectNoCard sets it and then replays the intro.
	/// </summary>
	public void EndIntro() {
		_PlayingIntro = false;
		if (_Selecting) {
			_Selecting = false;
		}
		SetActiveAllButtons(true);
	}

	/// <summary>
	/// _Selecting and the current card are set at once. The animator's Select integer is set only
	/// after animDelay, and EndSelect later resets it to -1.
	/// </summary>
	public IEnumerator SelectCharacter(CharacterEnum selected) {
		_Selecting = true;
		_CurrSelected = selected;
		yield return new WaitForSeconds(animDelay);
		_Anim.SetInteger("Select", (int)selected);
	}

	/// <summary>
	/// Ignores the call when no selection is in progress, so a repeated callback does not read
	/// unlock status again.
	/// </summary>
	public void EndSelect() {
		if (!_Selecting) {
			return;
		}
		_Selecting = false;
		_Anim.SetInteger("Select", -1);
		GetUnlockStatus();
		InitCardsStatus();
	}

	/// <summary>
	/// Used for the tutorial and first-unlock cases. It fires the IntroReverse trigger instead of
	/// setting the Select integer.
	/// </summary>
	public IEnumerator SelectNewCharacter(CharacterEnum selected) {
		_Selecting = true;
		_CurrSelected = selected;
		yield return new WaitForSeconds(animDelay);
		_Anim.SetTrigger("IntroReverse");
	}

	/// <summary>
	/// Select is reset before UnSelect is set to the card, so the animator sees only the unselect
	/// request.
	/// </summary>
	public void UnSelectCharacter(CharacterEnum selected) {
		_Selecting = true;
		_Anim.SetInteger("Select", -1);
		_Anim.SetInteger("UnSelect", (int)selected);
		_CurrSelected = CharacterEnum.All;
	}

	public void EndUnSelect() {
		_Selecting = false;
		_Anim.SetInteger("UnSelect", -1);
		SetActiveAllButtons(true);
	}

	/// <summary>
	/// Backs out without a card by replaying the intro. EndIntro then clears _Selecting and shows
	/// the buttons again.
	/// </summary>
	public void UnSelectNoCard() {
		_Selecting = true;
		_Anim.SetInteger("Select", -1);
		StartIntro();
		_CurrSelected = CharacterEnum.All;
	}

	/// <summary>
	/// The default label shares BigMo's branch, so any other value, Aeon included, plays BigMo's
	/// unlock sound.
	/// </summary>
	public void UnlockCharacter(CharacterEnum unlocked) {
		_Unlocking = true;
		_Anim.SetInteger("Unlock", (int)unlocked);
		switch (unlocked) {
		    case CharacterEnum.BigMo   :
		    default                    :  LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.characterCard_Unlock_BigMo,   false); break;
		    case CharacterEnum.Mukai   :  LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.characterCard_Unlock_Mukai,   false); break;
		    case CharacterEnum.Rasimov :  LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.characterCard_Unlock_Rasimov, false); break;
    	}
	}

	/// <summary>
	/// Resets Unlock to -1 and releases IntroMonitor's wait for the current reveal.
	/// </summary>
	public void EndUnlock() {
		_Unlocking = false;
		_Anim.SetInteger("Unlock", -1);
	}

	/// <summary>
	/// Called from animation events with "scale|frames", e.g. "1.2|15" tweens to scale 1.2 over
	/// 15/30 = 0.5 s. Parsing uses the invariant culture and throws on a malformed string.
	/// </summary>
	public void SetAeonScale(string textParameters) {
		string[] parameterList = textParameters.Split('|');
		float scaleValue = float.Parse(parameterList[0], CultureInfo.InvariantCulture);
		int durationValue = int.Parse(parameterList[1]);
		tweenScaleAeon.to = Vector3.one * scaleValue;
		tweenScaleAeon.from = cardAeon.transform.localScale;
		tweenScaleAeon.ResetToBeginning();
		tweenScaleAeon.duration = durationValue/30f;
		tweenScaleAeon.PlayForward();
	}

	/// <summary>
	/// Same "scale|frames" format as SetAeonScale. "from" is the card's current scale, so a tween
	/// started mid-animation continues from where the card is.
	/// </summary>
	public void SetBigMoScale(string textParameters) {
		string[] parameterList = textParameters.Split('|');
		float scaleValue = float.Parse(parameterList[0], CultureInfo.InvariantCulture);
		int durationValue = int.Parse(parameterList[1]);
		tweenScaleBigMo.to = Vector3.one * scaleValue;
		tweenScaleBigMo.from = cardBigMo.transform.localScale;
		tweenScaleBigMo.ResetToBeginning();
		tweenScaleBigMo.duration = durationValue/30f;
		tweenScaleBigMo.PlayForward();
	}

	public void SetMukaiScale(string textParameters) {
		string[] parameterList = textParameters.Split('|');
		float scaleValue = float.Parse(parameterList[0], CultureInfo.InvariantCulture);
		int durationValue = int.Parse(parameterList[1]);
		tweenScaleMukai.to = Vector3.one * scaleValue;
		tweenScaleMukai.from = cardMukai.transform.localScale;
		tweenScaleMukai.ResetToBeginning();
		tweenScaleMukai.duration = durationValue/30f;
		tweenScaleMukai.PlayForward();
	}

	public void SetRasimovScale(string textParameters) {
		string[] parameterList = textParameters.Split('|');
		float scaleValue = float.Parse(parameterList[0], CultureInfo.InvariantCulture);
		int durationValue = int.Parse(parameterList[1]);
		tweenScaleRasimov.to = Vector3.one * scaleValue;
		tweenScaleRasimov.from = cardRasimov.transform.localScale;
		tweenScaleRasimov.ResetToBeginning();
		tweenScaleRasimov.duration = durationValue/30f;
		tweenScaleRasimov.PlayForward();
	}

	/// <summary>
	/// Only the left panel's position is restored.
	/// </summary>
	public void ResetPanelPosition() {
		tweenPanelLeft.transform.localPosition = _InitialPos;
	}

	public void ClickOnAeon() {
		// BLOCK INPUTS ON CLICK?
		if( !scr_PanelManager.Instance.LockButtons() ){ return; }

		LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false );
		
		// Saved before the animation starts, so Awake restores this card as the controller's
		// starting button next time.
		scr_SaveManager.instance.SetInt("LastCharacterSelected", (int)CharacterEnum.Aeon, false);
		
		// Aeon has no unlock check. When the tutorial can start, the reverse-intro path is used
		// instead of the normal select.
		if (scr_GameManager.Instance.CanStartTutorial()) {
			StartCoroutine(SelectNewCharacter(CharacterEnum.Aeon));
		} else {
			StartCoroutine(SelectCharacter(CharacterEnum.Aeon));
		}

		SetActiveAllButtons(false);
		DismissTitleScreen(CharacterEnum.Aeon);
	}

	public void ClickOnBigMo() {
		// BLOCK INPUTS ON CLICK?
		if( !scr_PanelManager.Instance.LockButtons() ){ return; }

		LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false );

		// A locked card only plays the click sound.
		if (!_UnlockedBigmo) {
			//empty
		} else {
			scr_SaveManager.instance.SetInt("LastCharacterSelected", (int)CharacterEnum.BigMo, false);
			// The key is the enum name plus "FirstUnlock", for example "BigMoFirstUnlock". It is
			// separate from the "BigMoFirstReveal" key read in GetUnlockStatus and is not cleared
			// here.
			if (scr_SaveManager.instance.GetBool(CharacterEnum.BigMo+"FirstUnlock", false, false)) {
				StartCoroutine(SelectNewCharacter(CharacterEnum.BigMo));
			} else {
				StartCoroutine(SelectCharacter(CharacterEnum.BigMo));
			}

			SetActiveAllButtons(false);
			DismissTitleScreen(CharacterEnum.BigMo);
			// Hides the unlock effect that StartUnlockFx turned on.
			unlockFxBigMo.SetActive(false);
		}
	}

	public void ClickOnMukai() {
		// BLOCK INPUTS ON CLICK?
		if( !scr_PanelManager.Instance.LockButtons() ){ return; }

		LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false );

		if (!_UnlockedMukai) {
			//empty
		} else {
			scr_SaveManager.instance.SetInt("LastCharacterSelected", (int)CharacterEnum.Mukai, false);
			if (scr_SaveManager.instance.GetBool(CharacterEnum.Mukai+"FirstUnlock", false, false)) {
				StartCoroutine(SelectNewCharacter(CharacterEnum.Mukai));
			} else {
				StartCoroutine(SelectCharacter(CharacterEnum.Mukai));
			}

			SetActiveAllButtons(false);
			DismissTitleScreen(CharacterEnum.Mukai);
			unlockFxMukai.SetActive(false);
		}
	}

	public void ClickOnRasimov() {
		// BLOCK INPUTS ON CLICK?
		if( !scr_PanelManager.Instance.LockButtons() ){ return; }

		LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false );

		if (!_UnlockedRasimov) {
			//empty
		} else {
			scr_SaveManager.instance.SetInt("LastCharacterSelected", (int)CharacterEnum.Rasimov, false);
			if (scr_SaveManager.instance.GetBool(CharacterEnum.Rasimov+"FirstUnlock", false, false)) {
				StartCoroutine(SelectNewCharacter(CharacterEnum.Rasimov));
			} else {
				StartCoroutine(SelectCharacter(CharacterEnum.Rasimov));
			}

			SetActiveAllButtons(false);
			DismissTitleScreen(CharacterEnum.Rasimov);
			unlockFxRasimov.SetActive(false);
		}
	}

	/// <summary>
	/// Exactly one of the four buttons is marked as the controller's starting selection.
	/// </summary>
	public void ControllerSelectAeon() {
		buttonAeon.GetComponent<UIKeyNavigation>().startsSelected = true;
		buttonBigMo.GetComponent<UIKeyNavigation>().startsSelected = false;
		buttonMukai.GetComponent<UIKeyNavigation>().startsSelected = false;
		buttonRasimov.GetComponent<UIKeyNavigation>().startsSelected = false;
	}

	public void ControllerSelectBigMo() {
		buttonAeon.GetComponent<UIKeyNavigation>().startsSelected = false;
		buttonBigMo.GetComponent<UIKeyNavigation>().startsSelected = true;
		buttonMukai.GetComponent<UIKeyNavigation>().startsSelected = false;
		buttonRasimov.GetComponent<UIKeyNavigation>().startsSelected = false;
	}

	public void ControllerSelectMukai() {
		buttonAeon.GetComponent<UIKeyNavigation>().startsSelected = false;
		buttonBigMo.GetComponent<UIKeyNavigation>().startsSelected = false;
		buttonMukai.GetComponent<UIKeyNavigation>().startsSelected = true;
		buttonRasimov.GetComponent<UIKeyNavigation>().startsSelected = false;
	}

	public void ControllerSelectRasimov() {
		buttonAeon.GetComponent<UIKeyNavigation>().startsSelected = false;
		buttonBigMo.GetComponent<UIKeyNavigation>().startsSelected = false;
		buttonMukai.GetComponent<UIKeyNavigation>().startsSelected = false;
		buttonRasimov.GetComponent<UIKeyNavigation>().startsSelected = true;
	}

	/// <summary>
	/// PlayForward, reset, then PlayForward again restarts the tween from its start. The animator
	/// then snaps to the end of the current card's select state.
	/// </summary>
	public virtual void SwipeLeft() {
		tweenPanelLeft.PlayForward();
		tweenPanelLeft.ResetToBeginning();
		tweenPanelLeft.PlayForward();
		_Anim.Play("Select_"+_CurrSelected, 0, 1f);
	}

	public virtual void SwipeRight() {
		tweenPanelRight.PlayForward();
		tweenPanelRight.ResetToBeginning();
		tweenPanelRight.PlayForward();
		_Anim.Play("Select_"+_CurrSelected, 0, 1f);
	}

	/// <summary>
	/// Mirror of SwipeLeft that plays the left tween in reverse.
	/// </summary>
	public virtual void SwipeFromLeft() {
		tweenPanelLeft.PlayReverse();
		tweenPanelLeft.ResetToBeginning();
		tweenPanelLeft.PlayReverse();
		_Anim.Play("Select_"+_CurrSelected, 0, 1f);
	}

	public virtual void SwipeFromRight() {
		tweenPanelRight.PlayReverse();
		tweenPanelRight.ResetToBeginning();
		tweenPanelRight.PlayReverse();
		_Anim.Play("Select_"+_CurrSelected, 0, 1f);
	}

	public void BackToTitle() {
		UnSelectCharacter(_CurrSelected);
	}

	public void BackToTitleNoCard() {
		UnSelectNoCard();
	}

	/// <summary>
	/// Jumps straight to the end of the new card's select state and leaves _Selecting unchanged.
	/// </summary>
	public void SwitchSelectedCharacter(CharacterEnum character) {
		_CurrSelected = character;
		_Anim.Play("Select_"+character, 0, 1f);
	}

	public void SetActiveAllButtons(bool enable) {
		buttonAeon.gameObject.SetActive(enable);
		buttonBigMo.gameObject.SetActive(enable);
		buttonMukai.gameObject.SetActive(enable);
		buttonRasimov.gameObject.SetActive(enable);
	}

	public void SetSkipIntro() {
		_SkipIntro = true;
	}

	/// <summary>
	/// Hands the chosen character to the title screen's StartGame. It returns quietly when that
	/// panel is not found.
	/// </summary>
	private void DismissTitleScreen(CharacterEnum sender) {
		// Title panel may not exist at this point
		UIPanel panel = scr_PanelManager.Instance.GetPanel("TitleScreen");
		if (panel == null) {
			return;
		}

		scr_Panel_TitleScreen script = panel.GetComponent<scr_Panel_TitleScreen>();
		script.StartGame(sender);
	}

	/// <summary>
	/// Id 1 is BigMo, 2 is Mukai and 3 is Rasimov; any other id does nothing.
	/// </summary>
	private void StartUnlockFx(int id) {
		switch (id) {
			case 1 : unlockFxBigMo.SetActive(true); break;
			case 2 : unlockFxMukai.SetActive(true); break;
			case 3 : unlockFxRasimov.SetActive(true); break;
		}
	}

    /// <summary>
    /// Returns the coroutine so a caller can yield on it. A value outside the four cases falls back
    /// to Aeon's effect.
    /// </summary>
    public Coroutine StartSelectedFx(CharacterEnum character) {
	    switch (character) {
			case CharacterEnum.Aeon   : return StartCoroutine(StartSlectedFx(selectionFxAeon));
			case CharacterEnum.BigMo  : return StartCoroutine(StartSlectedFx(selectionFxBigMo));
			case CharacterEnum.Mukai  : return StartCoroutine(StartSlectedFx(selectionFxMukai));
			case CharacterEnum.Rasimov: return StartCoroutine(StartSlectedFx(selectionFxRasimov));
	    }
	    return StartCoroutine(StartSlectedFx(selectionFxAeon));
	}

	/// <summary>
	/// Shows the effect for selectionDelay seconds (0.2 by default) and then hides it.
	/// </summary>
	private IEnumerator StartSlectedFx(GameObject fx) {
		fx.SetActive(true);
		yield return new WaitForSeconds(selectionDelay);
		fx.SetActive(false);
	}
}
