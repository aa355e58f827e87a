/*
 * Serializable explosion force and radius values for destructible objects.
 */
using UnityEngine;

[System.Serializable]
public class DestructibleObjects_Physics {
    public float explosionForce;
    public float explosionRadius;
}
