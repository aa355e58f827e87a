/*
 * Each frame stretches this object along z to reach target and turns it to face target.
 */
using UnityEngine;

public class scr_MukaiLinker : MonoBehaviour 
{
    public Transform target;
    public Renderer rend;

    void LateUpdate()
    {
        transform.localScale = new Vector3(1, 1, Vector3.Distance(transform.position, target.position));
        transform.LookAt(target);
    }
}
