using UnityEngine;

/// <summary>
/// The talent man of the 3D kit: the section he shows, his animator (found in Awake) and the pose
/// the tree puts him back in.
/// </summary>
[System.Serializable]
public class TalentTree_TalentManParameters
{
	public TalentTree_SectionEnum displayedSection;
	public Animator talentManAnimator;

	public Vector3 originalPosition;
	public Vector3 originalRotation;
	public Vector3 originalScale = Vector3.one;
}
