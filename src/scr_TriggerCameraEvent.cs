using UnityEngine;

public class scr_TriggerCameraEvent : MonoBehaviour {

    /*
     *  This script doesn't need to be parented to scr_CameraEvent,
     *  But it can be if you want to
     */ 

    public scr_CameraEvent myCamEvent;

    bool _AlreadyTriggered;
    public string tagToCheck = "Player";

    // Use this for initialization
    void Start () {
	    // Without an assigned event, the parent must carry scr_CameraEvent.
	    if(myCamEvent == null)
        {
            myCamEvent = this.transform.parent.GetComponent<scr_CameraEvent>();
        }
	}
}
