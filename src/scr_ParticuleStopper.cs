/*
 * Stops the assigned particle system once delay seconds have passed since the component was last
 * enabled.
 */
using UnityEngine;

public class scr_ParticuleStopper : MonoBehaviour {

    public ParticleSystem particleSystem;
    public float delay;
    private float _EndTime;

    void OnEnable()
    {
        _EndTime = Time.time + delay;
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.time > _EndTime)
            particleSystem.Stop(false);
    }
}
