/*
 * Serializable settings for a destructible's area damage: a capsule between two points, what it
 * hits, avatar damage, and an optional hidden trap.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class DestructibleObjects_Damage {
    public Transform startExplosionPoint;
    public Transform endExplosionPoint;
    public float radius;
    public bool dealDamageAround;
    public bool dealItToAvatar;
    public bool dealItToNmes;
    public bool dealItToDestructibles;
    public bool continuousDamages;
    public GameObject hiddenTrap;
    [HideInInspector]
    public List<Collider> _TrapColliders = new List<Collider>();
    public bool onlyInCombat;
    public int damageToAvatar;
}
