/*
 * Relays flip and refresh steps from this object to its two parent panels, each method calling a
 * single panel method.
 */
using UnityEngine;

public class MissionMeshEvents : MonoBehaviour
{
	public scr_Panel_NextMissions parentPanel;
	public scr_Panel_Mission parentPanelMission;

	private void FinishTweenFlip()
	{
		parentPanel.FinishTweenFlip();
	}
	private void FlipHide()
	{
		parentPanelMission.FlipHide();
	}
    private void FlipReset()
    {
        parentPanelMission.FlipReset();
    }
    private void CallSetDirty()
    {
        parentPanelMission.panel.SetDirty();
    }
}
