/*
 * Makes a set of rigidbodies kinematic and sets the main script's moving speed to zero while the
 * fixed timestep is below 0.015 seconds. It restores both once the timestep rises again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class scr_MomitoStopper : MonoBehaviour {
    public List<Rigidbody> rigidBodies;
    public scr_NmeMain mainScript;
    float _NormalSpeed;
    bool _Initiated;

    [System.NonSerialized]
    public bool stopped;

    Rigidbody[] m_Rigid;

	// Use this for initialization
	IEnumerator Start () {
        // FixedUpdate skips until _Initiated is set, so the speed saved here is read before this
        // component can stop anything.
        yield return null;
        yield return null;
        _NormalSpeed = mainScript.movingParameters.Speed;
        _Initiated = true;
	}
	
	void FixedUpdate () {
        if (!_Initiated)
            return;

        // Example: a step of 0.01 stops and a step of 0.02 resumes; the stopped flag makes each
        // switch apply once rather than every step.
        if (Time.fixedDeltaTime < 0.015f)
        {
            if (!stopped)
                StopMomito(true);
        }
        else if (stopped)
        {
            StopMomito(false);
        }
	}

    public void StopMomito(bool stop)
    {
        stopped = stop;
        foreach(Rigidbody RB in rigidBodies)
        {
            // The bool cast skips entries that are null or destroyed.
            if (!(bool)RB)
                continue;
            RB.isKinematic = stop;
        }

        if((bool)mainScript)
            mainScript.movingParameters.Speed = stop ? 0f : _NormalSpeed;
    }
}
