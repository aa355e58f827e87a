/*
 * On enable, activates the target, then deactivates it once more than disableIn seconds of scaled
 * game time have passed.
 */
using UnityEngine;

public class scr_DisableIn : MonoBehaviour {

	public GameObject toDisable;
	public float disableIn;

	private float _EnabledTimer;
	
	void OnEnable () {
		_EnabledTimer = Time.time;
		toDisable.SetActive(true);
	}
	
	void Update () {
		if ((Time.time - _EnabledTimer) > disableIn) {
			toDisable.SetActive(false);
		}
	}
}
