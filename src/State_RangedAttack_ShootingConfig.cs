/*
 * One shot entry for a ranged attack, with angle, delai and deviation values.
 */
using UnityEngine;

[System.Serializable]
public class State_RangedAttack_ShootingConfig : System.Object  {
	

	public float angle;
	
	public float delai;
	public float deviation;
}
