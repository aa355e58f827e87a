/*
 * Runs the combat step that closes the tutorial. Aggro zones built from nmesConfig are spawned in
 * the intro. Once both zones are completed without failure, projectiles are cleared, music 6 plays
 * after 1 s, and 0.5 s later the end portal opens and the phase ends.
 */
using UnityEngine;
using System.Collections;

public class scr_Tutorial_Phase6 : scr_Tutorial_PhaseBase {
	
	public TextAsset		nmesConfig;

	public GameObject		respawnPoint;

	private bool			_EndTriggerAlreadyPoped;

	private bool			_AdjustControlPanelPopped;

	public bool				_AdjustControlOff
	{
		get;
		set;
	}

	public override void Awake()
	{
		base.Awake();
	}
	
	public override void StartPhase()
	{
		_AvatarScr.ResetDirection();
		base.StartPhase();
	}
	
	public override void UpdatePhase()
	{
		base.UpdatePhase();

		// The latch keeps the delayed end chain to a single start, and failed blocks it.
		if(scr_TutorialManager.Instance._AggroZone1_Phase6_Completed
		   && scr_TutorialManager.Instance._AggroZone2_Phase6_Completed
		   && !_EndTriggerAlreadyPoped
		   && !failed)
		{ //End Phase 6
			if(debugThisPhase)
				Debug.Log("TUTORIAL :: Tutorial Completed");
			StartCoroutine(DelayedPopNarrative());
			scr_GOList.Instance.DeleteAllProjectile();
			_EndTriggerAlreadyPoped			= true;
		}
	}
	
	public override void ResetPhase()
	{
		base.ResetPhase();
		StartPhase();
	}
	
	public override void EndPhase()
	{
		base.EndPhase();
		// Set to 0 only after the base logic, which still reads currentPhase for analytics and the
		// panel name.
		scr_TutorialManager.Instance.currentPhase			= 0;
	}
	
	protected override void ManageInputLocking()
	{
		base.ManageInputLocking();
		_Input.SetBasicAttackSuspend(false);
		_Input.SetGlyphsSuspend(false);
		_Input.SetMobilitySuspend(false);
	}
	
	protected override IEnumerator StarPhaseCo()
	{
		// Uses the default argument, so the phase panel appears after delaiBeforeStartPhase rather
		// than before.
		yield return StartCoroutine(Pre_StartPhaseCo());
		yield return null;
		_AvatarScr.ResetCharges();
		StartCoroutine(scr_TutorialManager.Instance.CreateAggroZonesForControlsTutorial(nmesConfig));
		
		yield return null;
		// Waits for the aggro zones to finish spawning before clearing failed and finishing the
		// intro.
		while(scr_TutorialManager.Instance._RespawningAggro)
		{
			yield return null;
		}
		failed								= false;
		yield return new WaitForSeconds(0.2f);
		base.StarPhaseCo();
	}
	
	private IEnumerator PopAdjustControlPanel()
	{
		yield return new WaitForSeconds(1.0f);
		if(!_AdjustControlPanelPopped)
		{
			scr_PanelManager.Instance.AddPanel("GoToAdjustControl",true);
			scr_GOList.Instance.GetController("LeftController").GetComponent<ControllerScript>().Hide();
			scr_GOList.Instance.GetController("RightController").GetComponent<ControllerScript>().Hide();

			PausePhase();

			while(!_AdjustControlOff)
				yield return null;

			_AdjustControlPanelPopped = true;
		}
	}

	private IEnumerator DelayedPopNarrative()
	{
		yield return new WaitForSeconds(1.0f);
		LoF_AudioManager.Instance.Play_TutorialMusic(6);
		StartCoroutine(DelayedEndPhase());
	}

	private IEnumerator DelayedEndPhase()
	{
		yield return new WaitForSeconds(0.5f);
		scr_TutorialManager.Instance.endPortal.SetActive(true);
		EndPhase();
	}
}
