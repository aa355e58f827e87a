/*
 * Inspector settings for heading to a target: what to head to, a buff type to check, a fixed or
 * random within-distance, and whether it must be raycastable.
 */
using UnityEngine;

[System.Serializable]
public class State_HeadTo_Parameters  {
		
	public LoF.headToEnum headTo;
	
	public LoF.nmeBuffTypeEnum buffItemToCheck;
	
	public bool useRandomWithinDistance;
	public float fixedWithinDistance;
	public float minRandomWithinDistance;
	public float maxRandomWithinDistance;
	public float realWithinDistance;
	public bool mustBeRaycastable;
		
}
