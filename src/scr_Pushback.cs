/*
 * Data asset of minimum and maximum pushback forces for normal, heavy and ragdoll cases, plus an
 * integer duration.
 */
using UnityEngine;

[System.Serializable]
public class scr_Pushback : ScriptableObject
{
    public float minimumForceOnNormal;
    public float maximumForceOnNormal;

    public float minimumForceOnHeavy;
    public float maximumForceOnHeavy;

    public float minimumForceRagdoll;
    public float maximumForceRagdoll;

    public int duration;
}
