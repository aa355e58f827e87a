/*
 * Moves the object forward along its own axis at speed units per second.
 */
using UnityEngine;

public class scr_FlamesForPath : MonoBehaviour
{
    Transform tr;
    public float speed = .5f;

    void Start () {
        tr = transform;
    }

    void Update ()
    {
        tr.Translate(Vector3.forward * Time.deltaTime * speed);
    }
}
