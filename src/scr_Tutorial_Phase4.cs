/*
 * Runs the glyph-shooting step of the tutorial, driven each frame through UpdatePhase. The intro
 * coroutine opens the phase panel with its help view forced open, plays the hand hint, enables the
 * listed enemies one per frame, starts the first aggro and pauses the phase. Each frame it stops
 * the glyph square blinking after a first success. It resets the phase once if misses pile up with
 * no kill, and starts the next phase when every counted enemy is dead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class scr_Tutorial_Phase4 : scr_Tutorial_PhaseBase {

	public GameObject arrow;

	private bool				_DottedSquareStopped;
	private bool				_DottedSquarePaused;
	private int					_ShotIndex;
	private bool				_PhaseEnded;

	/// <summary>
	/// EndPhase compares the manager's glyph shot count with this using &gt;=, so the default 1
	/// means any single shot stops the blink.
	/// </summary>
	public int					amountGlyphShootedToVanishDottedSquare = 1;

	/// <summary>
	/// These enemies are enabled one per frame at phase start, and their count becomes
	/// totalNmesThisPhase, which the end check in UpdatePhase needs.
	/// </summary>
	public List<scr_NmeMain>	nmeList = new List<scr_NmeMain>();

	/// <summary>
	/// Set once the failsafe reset has run and never cleared here, so the reset fires at most once
	/// per instance.
	/// </summary>
	private bool _FailSafePopped;
	/// <summary>
	/// Latches after the first successful glyph so the blink-off call is made a single time.
	/// </summary>
	private bool _GlyphSquareBlinkStopped;

	public override void Awake()
	{
		base.Awake();
	}
	
	public override void StartPhase()
	{
		base.StartPhase();
	}

	public override void UpdatePhase()
	{
		base.UpdatePhase();

		if(scr_TutorialManager.Instance.amountOfSucceededGlyphThisPhase > 0 && !_GlyphSquareBlinkStopped)
		{
			scr_PanelManager.Instance.GetOrAddPanel("Tuto").GetComponent<scr_PanelTutorial>().SetCanBlink_GlyphsSquare(false);
			_GlyphSquareBlinkStopped			= true;
		}

		// Failsafe on net misses with no kill. For example, 5 failed, 1 succeeded and a threshold
		// of 4 give 5 - 1 = 4, which triggers. DelayReset rechecks after 0.5 s, since a kill or
		// success in between cancels it.
		if(scr_TutorialManager.Instance.amountOfFailedGlyphThisPhase - scr_TutorialManager.Instance.amountOfSucceededGlyphThisPhase >= scr_TutorialManager.Instance.amountOfMissBeforeWarningPhase4
			&& scr_TutorialManager.Instance.amountOfNmesKilledThisPhase == 0
			&& !_FailSafePopped)
		{
			StartCoroutine(DelayReset());
		}

		// A nonzero total is required, so the phase cannot end before ActiveNmes has counted the
		// enemies, nor ever with an empty nmeList. _PhaseEnded keeps the next-phase call to one.
		if(scr_TutorialManager.Instance.totalNmesThisPhase != 0 && scr_TutorialManager.Instance.amountOfNmesKilledThisPhase >= scr_TutorialManager.Instance.totalNmesThisPhase && !_PhaseEnded)
		{
			scr_TutorialManager.Instance.StartNextPhase_ControlsPhase();
			_PhaseEnded = true;
		}
	}

	private IEnumerator DelayReset()
	{
		yield return new WaitForSeconds(0.5f);
		// Same test as in UpdatePhase, made again after the wait. Offensive controls are unpaused
		// 0.5 s later whether or not the reset happened.
		if(scr_TutorialManager.Instance.amountOfFailedGlyphThisPhase - scr_TutorialManager.Instance.amountOfSucceededGlyphThisPhase >= scr_TutorialManager.Instance.amountOfMissBeforeWarningPhase4
			&& scr_TutorialManager.Instance.amountOfNmesKilledThisPhase == 0
			&& !_FailSafePopped)
		{
			_FailSafePopped = true;
			scr_Analytic.Instance.TutorialFailsafeTrigger("Phase4-Glyph");
			ResetPhase();
		}
		yield return new WaitForSeconds(0.5f);
		_AvatarScr.PauseOffensiveControls(false);
	}

	public override void ResetPhase()
	{
		base.ResetPhase();

		// Only the failed count is cleared, so after the reset the net-miss difference starts from
		// minus the successes already made.
		scr_TutorialManager.Instance.amountOfFailedGlyphThisPhase = 0;
		scr_PanelManager.Instance.DeletePanel("Phase 4", true);
		scr_PanelManager.Instance.GetOrAddPanel("Tuto").GetComponent<scr_PanelTutorial>().SetCanBlink_GlyphsSquare(false);
		// Reruns the intro coroutine, which fetches or adds the phase panel deleted above.
		StartPhase();
	}

	public override void EndPhase()
	{
		// The blink is stopped here only if enough glyphs were shot this phase.
		if(!_DottedSquareStopped && scr_TutorialManager.Instance.amountOfGlyphShootedThisPhase >= amountGlyphShootedToVanishDottedSquare)
		{
			scr_PanelManager.Instance.GetOrAddPanel("Tuto").GetComponent<scr_PanelTutorial>().SetCanBlink_GlyphsSquare(false);
			_DottedSquareStopped		= true;
		}
		arrow.SetActive(false);
		base.EndPhase();
	}

	public override void ManageLevelHUD()
	{
		base.ManageLevelHUD();
		
		scr_PanelLevel panelLvl = scr_PanelManager.Instance.GetPanelLevel();

		panelLvl.hudComponents.pauseButton.SetActive(true);
		panelLvl.hudComponents.characterHead.SetActive(true);
		panelLvl.hudComponents.topleftGameObject.SetActive(true);
		panelLvl.hudComponents.lifeBarRoot.SetActive(true);
		panelLvl.hudComponents.bracketGameObject.SetActive(false);

		panelLvl.hudComponents.glyphRelated.SetActive(true);
		for(int i=0; i<panelLvl.hudComponents.desactivateInTutorial.Count; i++)
		{
			panelLvl.hudComponents.desactivateInTutorial[i].SetActive(false);
		}

		scr_Avatar avatar = scr_GOList.Instance.GetCurrentAvatarScript();
		// The avatar starts this phase with no keys, mana or powers.
		avatar.keys = 0;
		avatar.mana = 0; 
		avatar.powers = 0;		
	}

	protected override void ManageInputLocking()
	{
		base.ManageInputLocking();
		_Input.SetBasicAttackSuspend(false);
		_Input.SetGlyphsSuspend(false);
		// Attacks and glyphs are usable, while mobility stays locked.
		_Input.SetMobilitySuspend(true);
	}

	protected override IEnumerator StarPhaseCo()
	{
		// Runs input locking, then the optional delayed phase panel, the optional narrative panel
		// and the optional control pause, in that order.
		yield return StartCoroutine(Pre_StartPhaseCo(false));
		
		scr_PanelPhase_Phase4 panelPhase4 = scr_PanelManager.Instance.GetOrAddPanel("Phase "+scr_TutorialManager.Instance.currentPhase).GetComponent<scr_PanelPhase_Phase4>();
		yield return new WaitForEndOfFrame();
		if(panelPhase4)
		{
			panelPhase4.helpMeButton.GetComponent<scr_Button_HelpMe>()._Forced 			= true;
			panelPhase4.helpMeButton.GetComponent<scr_Button_HelpMe>()._AlreadyOpen		= true;

			scr_PanelManager.Instance.EnableBlackFilter(true,false);
			panelPhase4.helpMeButton.gameObject.SetActive(false);
			panelPhase4.helpMeParent.gameObject.SetActive(true);

			scr_PanelManager.Instance.GetOrAddPanel("Tuto").GetComponent<scr_PanelTutorial>().maskWindows.alpha = 0;
			// Freezes the hand animation. ReplayAnimCo resumes it half a second later.
			scr_PanelManager.Instance.GetOrAddPanel("Tuto").GetComponent<scr_PanelTutorial>().myHand.GetComponent<Animator>().speed = 0;
            StartCoroutine(ReplayAnimCo());
			
			scr_PanelManager.Instance.GetOrAddPanel("Tuto").GetComponent<scr_PanelTutorial>().myHand.SetActive(true);
			scr_PanelManager.Instance.GetOrAddPanel("Tuto").GetComponent<scr_PanelTutorial>().myHand.GetComponent<Animator>().SetBool("Glyph", true);
			panelPhase4.SetScripts(this);

			scr_TutorialManager.Instance.ActiveHandsFX(4);
		}
		
		yield return new WaitForEndOfFrame();
		// Every enemy is enabled and counted before the first aggro starts and the phase pauses.
		yield return StartCoroutine(ActiveNmes());
		if(scr_TutorialManager.Instance._MyCurrentFirstAggro != null)
		{
			StartCoroutine(scr_TutorialManager.Instance._MyCurrentFirstAggro.AggroActivation());
		}
		scr_PanelManager.Instance.GetOrAddPanel("Level");
		PausePhase();
		base.StarPhaseCo();
	}

	private IEnumerator ActiveNmes()
	{
		// Enables one enemy per frame, then records the total that UpdatePhase uses to detect the
		// end of the phase.
		int i = 0;
		while(i < nmeList.Count)
		{
			nmeList[i].enabled = true;
			yield return null;
			i++;
		}
		scr_TutorialManager.Instance.totalNmesThisPhase = nmeList.Count;

		yield return null;
	}

    public void ReplayAnim()
    {
        StartCoroutine(ReplayAnimCo());
    }

    private IEnumerator ReplayAnimCo()
    {
        // Counts with RealTime.deltaTime rather than Time.deltaTime, so the 0.5 s wait does not
        // follow Time.timeScale.
        float timer = 0f;
        while (timer < 0.5f)
        {
            timer += RealTime.deltaTime;
            yield return null;
        }
        scr_PanelManager.Instance.GetOrAddPanel("Tuto").GetComponent<scr_PanelTutorial>().myHand.GetComponent<Animator>().speed = 1;
        scr_PanelManager.Instance.GetOrAddPanel("Tuto").GetComponent<scr_PanelTutorial>().myHand.GetComponent<Animator>().SetBool("Glyph", true);
    }
}
