using UnityEngine;

/// <summary>
/// Panel of the last-hit room ("LastHit_Tuto"): its FX shows a kill that was not a last hit.
/// </summary>
public class scr_Panel_LastHit_Tutorial : MonoBehaviour
{
	public GameObject failedFx;

	public void DisablesAllFxs()
	{
		failedFx.SetActive(false);
	}
}
