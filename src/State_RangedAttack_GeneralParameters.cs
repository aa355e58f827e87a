/*
 * Inspector references for a ranged attack (projectile, hands, charge effect) and a look-at rate.
 */
using UnityEngine;

[System.Serializable]
public class State_RangedAttack_GeneralParameters  {

	public GameObject projectile;
	public GameObject leftHand;
	public bool useTwoHands;
	public GameObject secondHand;

	public GameObject chargeFX;
	public GameObject chargeDummy;
	
	public float lookAtRate = 300;
}
