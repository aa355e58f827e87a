/*
 * When a collider tagged "nme" enters the trigger, logs a line and sends that collider
 * ReceiveDamage with a LoF.HitData carrying 200 and the hammer's position.
 */
using UnityEngine;

public class scr_Hammer : MonoBehaviour {

    void OnTriggerEnter(Collider hit)
    {
        if(hit.tag == "nme")
        {
            Debug.Log("DIE YOU MOTHERFUCKER");
            hit.SendMessage("ReceiveDamage", new LoF.HitData( false, 200f, true, true, true, gameObject.transform.position , null, null, false ) , SendMessageOptions.DontRequireReceiver );
        }
    }
}
