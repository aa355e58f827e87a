/*
 * Runs the mobility step of the tutorial, with all inputs open, the mobility square blinking and
 * arrows guiding the player. scr_Tutorial_Phase5Trigger zones call ResetArrow, SwitchArrow and
 * HideArrowPart2 to move between the two arrows and the camera's extra offset. The last of these
 * calls also leads to the next phase. EndPhase stops the blink, clears the ragdolls and shields
 * the manager collected, and drops the bridge.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class scr_Tutorial_Phase5 : scr_Tutorial_PhaseBase {

	public GameObject		arrowPart1;
	public GameObject		arrowPart2;
	public GameObject		nmeBridge;
	
	public Collider fakePlaneToAvoidShadowWalk;

	private bool			_MoblitySquareStopper;

	private bool			_arrowSwitched;

	public override void Awake()
	{
		base.Awake();
	}
	
	public override void StartPhase()
	{
		base.StartPhase();
		arrowPart1.SetActive(false);
		arrowPart2.SetActive(false);
		LoF_AudioManager.Instance.Play_TutorialMusic(4);
	}
	
	public override void UpdatePhase()
	{
		// Until SwitchArrow runs, any frame in which the avatar performs a mobility power action
		// shows the first arrow and lets the narrative panel fade out. That panel may be absent,
		// hence the check.
		if(!_arrowSwitched && scr_GOList.Instance.GetCurrentAvatarScript().GetOnMobilityPowerAction())
		{
			arrowPart1.SetActive(true);
			UIPanel narrativePanel = scr_PanelManager.Instance.GetPanel("Narrative_Phase5");
			if(narrativePanel)
			{
				narrativePanel.GetComponent<scr_PanelTutorial_Narrative>().canFadeOut = true;
			}
		}
		base.UpdatePhase();
	}
	
	public override void ResetPhase()
	{
		base.ResetPhase();
	}
	
	public override void EndPhase()
	{
		fakePlaneToAvoidShadowWalk.enabled = true;
		scr_PanelManager.Instance.GetOrAddPanel("Tuto").GetComponent<scr_PanelTutorial>().SetCanBlink_MobilitySquare(false);
		
		ExplosionData data = new ExplosionData();

		data.force = 5.0f;
		data.radius = 1f;

		// Destroys the ragdolls the manager collected for this phase, skipping entries that
		// compare equal to null. The manager then gets a fresh empty list.
		List<scr_Ragdoll> rags = scr_TutorialManager.Instance.phase5Ragdoll;
		if(rags.Count > 0)
		{
			for(int i=0; i<rags.Count; i++)
			{
				if(scr_TutorialManager.Instance.phase5Ragdoll[i] != null)
				{
					Destroy(scr_TutorialManager.Instance.phase5Ragdoll[i].gameObject);
				}
			}
		}
		else
		{
			Debug.Log("No Ragdoll");
		}
		scr_TutorialManager.Instance.phase5Ragdoll = new List<scr_Ragdoll>();
		
		// Shields are destroyed and their list is replaced the same way.
		List<GameObject> shields = scr_TutorialManager.Instance.phase5Shield;
		if(shields.Count > 0)
		{
			for(int i=0; i<shields.Count; i++)
			{
				Destroy(scr_TutorialManager.Instance.phase5Shield[i]);
			}
		}
		else
		{
			Debug.Log("No RagObj");
		}
		scr_TutorialManager.Instance.phase5Shield = new List<GameObject>();

		// With its collider off and gravity on, the bridge falls.
		nmeBridge.GetComponent<Collider>().enabled = false;
		nmeBridge.GetComponent<Rigidbody>().useGravity = true;
		
		base.EndPhase();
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
		yield return StartCoroutine(Pre_StartPhaseCo(false));
		// The mobility square blinks once the intro is done. EndPhase or the stop-blink trigger
		// box turns it off.
		scr_PanelManager.Instance.GetOrAddPanel("Tuto").GetComponent<scr_PanelTutorial>().SetCanBlink_MobilitySquare(true);
		
		scr_PanelLevel panelLvl = scr_PanelManager.Instance.GetPanelLevel();
		panelLvl.hudComponents.mobilityRelated.SetActive(true);
		
		base.StarPhaseCo();
	}

	/// <summary>
	/// Called by the part-0 trigger. It returns from the second arrow to the first and drops the
	/// extra camera offset, but only while the second arrow is showing.
	/// </summary>
	public void ResetArrow()
	{
		if(arrowPart2.activeInHierarchy)
		{
			arrowPart1.SetActive(true);
			arrowPart2.SetActive(false);
			scr_GOList.Instance.GetCameraScript().RemoveExtraOffset();
		}
	}

	/// <summary>
	/// Called by the part-1 trigger. The latch stops UpdatePhase from showing the first arrow
	/// again, and the camera is shifted by an extra (3.35, 1.75).
	/// </summary>
	public void SwitchArrow()
	{
		_arrowSwitched = true;
		arrowPart1.SetActive(false);
		arrowPart2.SetActive(true);
		scr_GOList.Instance.GetCameraScript().SetExtraOffset(new Vector2(3.35f, 1.75f));
	}

	/// <summary>
	/// Called by the part-2 trigger as it starts the next phase.
	/// </summary>
	public void HideArrowPart2()
	{
		arrowPart2.SetActive(false);
		scr_GOList.Instance.GetCameraScript().RemoveExtraOffset();
	}

	private IEnumerator DelayedRagdollEnable(scr_Ragdoll ragdoll)
	{
		yield return new WaitForSeconds(5.0f);
		ragdoll.EnableRagdoll(false);
	}

	private IEnumerator BackOnGround()
	{
		yield return new WaitForSeconds(4.0f);
		fakePlaneToAvoidShadowWalk.enabled = true;
	}
}
