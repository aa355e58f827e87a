/*
 * On enable, hides the target and schedules it enableIn scaled seconds later. At that time it
 * shows the target, spawns the optional effect and sound, and disables itself, so this runs once
 * per enable.
 */
using UnityEngine;

public class scr_EnableIn : MonoBehaviour {

	public GameObject toEnable;
	public float enableIn;

	private float _EnableAt;

	public GameObject fxPrefab;
	public LoF_AudioItem sfxAppear;
	
	void OnEnable () {
		toEnable.SetActive(false);
		_EnableAt = Time.time + enableIn;
	}
	
	void Update () {
		if (Time.time >= _EnableAt) {
			toEnable.SetActive(true);
			if (fxPrefab) {
				scr_Pooler.instance.InstantiateFXFromPool(fxPrefab, toEnable.transform, true, 2f);
			}
			if (sfxAppear.eventAsset != null) {
				LoF_AudioUtilities.PlaySFX(sfxAppear, false);
			}
			enabled = false;
		}
	}
}
