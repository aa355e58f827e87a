/*
 * Shows aloneArrow when a collider tagged Player enters this trigger.
 */
using UnityEngine;

public class scr_Tutorial_Phase4_AloneArrowTrigger : MonoBehaviour {

    public GameObject aloneArrow;

	void OnTriggerEnter(Collider hit)
    {
        if(hit.tag == "Player")
        {
            aloneArrow.SetActive(true);
        }
    }
}
