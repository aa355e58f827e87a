/*
 * End-of-state options: deactivate this state, activate states listed by name, and a reactivation
 * option.
 */
using UnityEngine;

[System.Serializable]
public class State_StateActivation  {

	public bool desactiveThisStateAtEnd;
	public bool activeStateAtEnd;
	public string[] stateToActive;
	
	public reactivationOptionEnum reactivationOption;
}
