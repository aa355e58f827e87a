/*
 * Runs a repeating timer that calls Boom every delaiBetweenBoom seconds. RandomPos gives a point
 * offset at random from this object on the horizontal plane.
 */
using System;
using UnityEngine;

//Class pour communiquer
public class ExplosionData
{
    public Vector3 pos;
    public float force;
    public float radius;
}

public class scr_Proto_Explosion : MonoBehaviour {

    public float delaiBetweenBoom;

    public bool randomPos;
    public float minRandomOffset;
    public float maxRandomOffset;

    public float explosionForce;
    public float explosionForceRadius;

    public float zoneEffectRadius; 

    private float _Timer;
    private Transform tr;
	// Use this for initialization
	void Start () {
        tr = transform;
        _Timer = 0;
	}
	
	// Update is called once per frame
	void Update () {
        _Timer += Time.deltaTime;
        if (_Timer >= delaiBetweenBoom)
        {
            // The timer resets to zero rather than subtracting the interval, so any overshoot is
            // dropped: with a 1-second interval and 0.03-second frames, booms come about every
            // 1.02 seconds.
            _Timer = 0;
            Boom();
        }
	}

    void Boom()
    {
    }

    Vector3 RandomPos()
    {
        // Both offsets come from the same range, and the height stays at this object's y.
        float rndX = UnityEngine.Random.Range(minRandomOffset, maxRandomOffset);
        float rndZ = UnityEngine.Random.Range(minRandomOffset, maxRandomOffset);
        Vector3 rndVect = tr.position;
        rndVect.x += rndX;
        rndVect.z += rndZ;
        return rndVect;
    }
}
