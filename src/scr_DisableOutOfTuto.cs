/*
 * Deactivates its object on the first frame the game reports no tutorial.
 */
using UnityEngine;

public class scr_DisableOutOfTuto : MonoBehaviour {
    void Update () {
		if (scr_GameManager.Instance.inTutorial == LoF.InTutorialEnum.NotInTutorial) {
			gameObject.SetActive(false);
		}
	}
}
