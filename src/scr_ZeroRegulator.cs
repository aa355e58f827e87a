using UnityEngine;

public class scr_ZeroRegulator : MonoBehaviour {
	Transform tr;

	// Use this for initialization
	void Start () {
		tr = transform;
	}
	
	// Update is called once per frame
	void Update () {
		// Pins this object to the world origin every frame, overriding any movement from parents
		// or other scripts.
		if (tr.position != Vector3.zero) {
			tr.position = Vector3.zero;
		}
	}
}
