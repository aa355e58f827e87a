using UnityEngine;

/// <summary>
/// Room-exit teleport of a hero: the hand dummies that carry the hand FX, the FX prefabs, and the
/// hand FX instances currently shown (_LeftHandFX, _RightHandFX).
/// </summary>
[System.Serializable]
public class TeleportParameters
{
	public GameObject leftHandDummy;
	public GameObject rightHandDummy;
	public GameObject enterTeleportFX;
	public GameObject exitTeleportFX;
	public GameObject teleportHandsFXPrefab;
	public bool canShowHandFX = true;
	public float exitTeleportDuration;
	[HideInInspector]
	public GameObject _LeftHandFX;
	[HideInInspector]
	public GameObject _RightHandFX;
}
