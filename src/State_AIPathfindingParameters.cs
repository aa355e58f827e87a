/*
 * Serializable set of pathfinding tuning values, editable in the Unity inspector, with defaults
 * such as a repath rate of 0.33 and a unit speed multiplier.
 */
using UnityEngine;

[System.Serializable]
public class State_AIPathfindingParameters  {
		
	[SerializeField]
	public bool moveByDirection;
	
	[SerializeField]
	public float repathRate = 0.33f;
	
	[SerializeField]
	public float slowdownDistance = 0.5f;
	
	[SerializeField]
	public float pickNextWaypointDist = 0.8f;
	
	[SerializeField]
	public float forwardLook = 1;
	
	[SerializeField]
	public float endReachedDistance = 0.5f;
	
	[SerializeField]
	public bool closestOnPathCheck = true;
	
	[SerializeField]
	public float speedMultiplier = 1.0f;
	
}
