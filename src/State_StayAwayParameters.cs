/*
 * Obstacle check settings: a check distance of 3 and a raycast angle of 35.
 */
using UnityEngine;

[System.Serializable]
public class State_StayAwayParameters  {

	public float distanceToCheckObstacle = 3f;
	public float raycastAngleForCheck = 35f;
	
}
