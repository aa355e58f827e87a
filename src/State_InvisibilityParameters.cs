/*
 * Invisibility options set in the inspector, plus a start timer and original materials held in
 * auto-properties, which Unity does not serialize.
 */
using UnityEngine;

[System.Serializable]
public class State_InvisibilityParameters {

	public bool useInvisibility;
	public bool useDelayBeforeInvisibility;
	public float delayBeforeInvisibility;
	
	public Material invisibilityMaterial;
	
	public float startInvisibilityTimer { get; set; }

	public Material[] originMat { get; set; }
}
