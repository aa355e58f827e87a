/*
 * Deactivating this component also deactivates the whole GameObject it sits on.
 */
using UnityEngine;

public class scr_DisableOnDisable : MonoBehaviour {

	void OnDisable () {
		gameObject.SetActive(false);
	}
}
