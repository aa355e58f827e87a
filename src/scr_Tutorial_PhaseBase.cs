/*
 * Shared lifecycle for tutorial phases. Awake caches the input and the avatar. StartPhase runs the
 * overridable intro coroutine, which subclasses begin with Pre_StartPhaseCo. EndPhase reports the
 * phase, deletes its "Phase N" panel and clears the first aggro. PausePhase and ResumePhase toggle
 * avatar controls, the manager's time and the in-game pause button together.
 */
using UnityEngine;
using System.Collections;

public class scr_Tutorial_PhaseBase : MonoBehaviour {
	
	/// <summary>
	/// Seconds that Pre_StartPhaseCo waits, used only when the explicative panel is shown.
	/// </summary>
	public float									delaiBeforeStartPhase;

	public bool										showStartUpNarrativePanel;
	public bool										showStartUpExplicativePanel;

	public bool										lockControlsAtStart;

	public bool										debugThisPhase;


	protected scr_UserInput							_Input;
	protected scr_Avatar							_AvatarScr;

	/// <summary>
	/// The base intro clears this. Phase 6 checks it before ending.
	/// </summary>
	public bool			failed
	{ set; get; }
	
	public virtual void Awake()
	{
		_Input									= scr_UserInput.Instance;
		// The avatar current at Awake is kept for every later pause and reset call made through
		// this field.
		_AvatarScr								= scr_GOList.Instance.GetCurrentAvatarScript();
	}
	
	public virtual void StartPhase()
	{
		if(debugThisPhase)
			Debug.Log("TUTORIAL :: Starting Phase "+scr_TutorialManager.Instance.currentPhase);
		// Unity runs the coroutine up to its first yield before OnPhaseStart is called.
		StartCoroutine(StarPhaseCo());
		scr_TutorialManager.Instance.OnPhaseStart();
	}
	
	public virtual void UpdatePhase()
	{
		if(debugThisPhase)
			Debug.Log("TUTORIAL :: Current Phase is "+scr_TutorialManager.Instance.currentPhase);
	}
	
	public virtual void ResetPhase()
	{
		if(debugThisPhase)
			Debug.Log("TUTORIAL :: Reset of Phase "+scr_TutorialManager.Instance.currentPhase);
	}
	
	public virtual void EndPhase()
	{
		if(debugThisPhase)
			Debug.Log("TUTORIAL :: End of Phase "+scr_TutorialManager.Instance.currentPhase);
		// Reads currentPhase, so a subclass that changes it must do so after calling this.
		scr_Analytic.Instance.TutorialLastStep(scr_TutorialManager.Instance.currentPhase);
		scr_PanelManager.Instance.DeletePanel("Phase "+scr_TutorialManager.Instance.currentPhase, true);
		scr_TutorialManager.Instance._MyCurrentFirstAggro			= null;
	}
	
	public virtual void PausePhase()
	{
		_AvatarScr.PauseControls(true);
		scr_TutorialManager.Instance.PauseTheTime(true);
		// Pausing also blocks the in-game pause button until ResumePhase.
		scr_InGamePauseButton.canPause = false;
	}
	
	public virtual void ResumePhase()
	{
		_AvatarScr.PauseControls(false);
		scr_TutorialManager.Instance.PauseTheTime(false);
		scr_InGamePauseButton.canPause = true;
	}
	
	protected virtual void ManageInputLocking()
	
	{}
	
	public virtual void ManageLevelHUD()
	{}
	
	protected virtual IEnumerator StarPhaseCo()
	{
		failed								= false;
		
		yield break;
	}
	
	/// <summary>
	/// With the explicative panel on, the default waits delaiBeforeStartPhase before adding "Phase
	/// N" under the Tuto panel, and true adds it first. For example, a delay of 2 with the default
	/// gives a 2 s wait, then the panel.
	/// </summary>
	protected IEnumerator Pre_StartPhaseCo(bool panelBeforeDelai = false)
	{
		ManageInputLocking();
		
		if(showStartUpExplicativePanel)
		{
			if(!panelBeforeDelai)
			{
				yield return new WaitForSeconds(delaiBeforeStartPhase);
				UIPanel tutoPanel					= scr_PanelManager.Instance.AddPanel("Phase "+scr_TutorialManager.Instance.currentPhase,
				                                                                         scr_PanelManager.Instance.GetOrAddPanel("Tuto").gameObject, true);
				tutoPanel.GetComponent<scr_PanelPhase>().SetScripts(this);
			}
			else
			{
				UIPanel tutoPanel					= scr_PanelManager.Instance.AddPanel("Phase "+scr_TutorialManager.Instance.currentPhase,
				                 scr_PanelManager.Instance.GetOrAddPanel("Tuto").gameObject, true);
				tutoPanel.GetComponent<scr_PanelPhase>().SetScripts(this);
				yield return new WaitForSeconds(delaiBeforeStartPhase);
			}
		}
		
		if(showStartUpNarrativePanel)
		{
			scr_PanelManager.Instance.AddPanel("Narrative_Phase"+scr_TutorialManager.Instance.currentPhase, true);
		}
		
		if(lockControlsAtStart)
		{
			PausePhase();
		}
	}
}
