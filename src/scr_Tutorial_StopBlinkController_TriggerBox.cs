/*
 * On the first entry by a collider tagged Player, stops the blinking hints its flags select: the
 * left controller, the right controller or the mobility square on the Tuto panel. Later entries
 * are ignored.
 */
using UnityEngine;

public class scr_Tutorial_StopBlinkController_TriggerBox : MonoBehaviour {

	public bool		stopBlinkMover;
	public bool		stopBlinkShooter;
	public bool		stopBlinkShadowWalkDashedSquare;

	private bool	_AlreadyTriggered			= false;

	void OnTriggerEnter(Collider hit)
	{
		if(_AlreadyTriggered)
			return;

		if(hit.CompareTag("Player"))
		{
			StopBlinking();
			_AlreadyTriggered			= true;
		}
	}

	/// <summary>
	/// The flags are independent, so any combination, including none, is allowed.
	/// </summary>
	private void StopBlinking()
	{
		if(stopBlinkMover)
		{
			scr_GOList.Instance.GetController("LeftController").GetComponent<ControllerScript>().SetCanBlink(false);
		}
		
		if(stopBlinkShooter)
		{
			scr_GOList.Instance.GetController("RightController").GetComponent<ControllerScript>().SetCanBlink(false);
		}

		if(stopBlinkShadowWalkDashedSquare)
		{
			scr_PanelManager.Instance.GetOrAddPanel("Tuto").GetComponent<scr_PanelTutorial>().SetCanBlink_MobilitySquare(false);
		}
	}
}
