/*
 * Trigger box acting on the first player entry by destroying each listed object and then ignoring
 * later entries. With glitchAvatarDirection set it only resets the avatar's direction instead.
 */
using System.Collections.Generic;
using UnityEngine;

public class scr_Tutorial_NarrativeTriggerBox : MonoBehaviour {

    public bool affectLastPhase;
    public bool glitchAvatarDirection;
    public List<GameObject> toDeleteObjectsList = new List<GameObject>();
    bool _AlreadyTriggered;

    void OnTriggerEnter(Collider hit) {

        if (_AlreadyTriggered) {
            return;
        }

        if (hit.CompareTag("Player")) {

            // Returns before the flag is set, so this reset repeats on every entry and the
            // deletion list is never used.
            if (glitchAvatarDirection) {
                scr_GOList.Instance.GetCurrentAvatarScript().ResetDirection();
                return;
            }

            if (toDeleteObjectsList.Count > 0) {
                for (int i = 0; i < toDeleteObjectsList.Count; i++) {
                    Destroy(toDeleteObjectsList[i]);
                }
            }

            _AlreadyTriggered = true;
        }
    }
}
