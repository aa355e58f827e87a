/*
 * Removes the Tutorial_SummonKey panel whenever this component is disabled.
 */
using UnityEngine;

public class scr_Tutorial_SummonKeyPanel : MonoBehaviour {
	
	
	void OnDisable()
	{
		scr_PanelManager.Instance.DeletePanel("Tutorial_SummonKey", true);
	}
}
