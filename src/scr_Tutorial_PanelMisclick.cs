/*
 * Removes the misclick fail-safe panel whenever this component is disabled.
 */
using UnityEngine;
using Lod;

public class scr_Tutorial_PanelMisclick : MonoBehaviour {

   void OnDisable(){
		scr_PanelManager.Instance.DeletePanel("Tutorial_FailSafe_Misclick");
   }
}
