/*
 * On enable, deactivates its object unless the demo flag is set in a Demo build or the playtest
 * flag is set in a Release build.
 */
using UnityEngine;
using LoF;

public class scr_BuildDependant : MonoBehaviour {

	public bool demo, playtest;
	
	void OnEnable() {
		bool show = false;
		if (scr_GameManager.Instance.buildType == buildTypeEnum.Demo && demo) {
			show = true;
		} else if (scr_GameManager.Instance.buildType == buildTypeEnum.Release && playtest) {
			show = true;
		}
		if (!show) {
			gameObject.SetActive(false);
		}
    }
}
