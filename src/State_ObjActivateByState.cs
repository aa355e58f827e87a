/*
 * Inspector option to switch on a set of objects when a behavior state starts.
 */
using UnityEngine;

[System.Serializable]
public class State_ObjActivateByState  {

	public bool activateObjectOnStateStart;
	public GameObject[] objectToActivate;
}
