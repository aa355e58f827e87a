using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The explanation panel of a controls-tutorial phase ("Phase n"), with its help button and the
/// pop-ups that pause the phase.
/// </summary>
public class scr_PanelPhase : MonoBehaviour
{
	public UIButton helpMeButton;
	public List<GameObject> popUps = new List<GameObject>();

	protected scr_Tutorial_PhaseBase _Phase;

	public void SetScripts(scr_Tutorial_PhaseBase phase)
	{
		_Phase = phase;
	}

	/// <summary>
	/// The pop-ups' OK button: closes them, gives the help button back and resumes the phase (the
	/// current one when none was set).
	/// </summary>
	public void ClosePopUps()
	{
		for (int i = 0; i < popUps.Count; i++)
			popUps[i].SetActive(false);
		helpMeButton.gameObject.SetActive(true);
		scr_PanelManager.Instance.EnableBlackFilter(false);

		if (_Phase == null)
			_Phase = scr_TutorialManager.Instance.phases[scr_TutorialManager.Instance.currentPhase - 1];
		_Phase.ResumePhase();
	}
}
