/*
 * Shows either a keyboard object or a controller object, following
 * scr_UserInput.Instance.usingController. Start applies the choice once, and Update reapplies it
 * only on frames where the flag has changed. An unassigned object is skipped.
 */
using UnityEngine;
using Rewired;

public class SwapKeyboardControllerObject : MonoBehaviour {

	public GameObject keyboardObjectToShow;
	public GameObject controllerObjectToShow;
	private bool _wasUsingController = false;

	void Start (){CheckForSwap();}

	void Update()
	{
		if (_wasUsingController != scr_UserInput.Instance.usingController){
			CheckForSwap();}

		_wasUsingController = scr_UserInput.Instance.usingController;
	} 

	// Check input state and swap accordingly
	private void CheckForSwap()
	{
		if (scr_UserInput.Instance.usingController){

			if (keyboardObjectToShow){
				keyboardObjectToShow.SetActive(false);}

			if (controllerObjectToShow){
				controllerObjectToShow.SetActive(true);}
		}
		else{

			if (keyboardObjectToShow){
				keyboardObjectToShow.SetActive(true);}
			
			if (controllerObjectToShow){
				controllerObjectToShow.SetActive(false);}
		}
	}
}
