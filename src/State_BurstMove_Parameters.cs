/*
 * Inspector settings for a burst move: whether to face the target, and a range band around the
 * avatar.
 */
using UnityEngine;

[System.Serializable]
public class State_BurstMove_Parameters
{
	public	bool	lookAtTarget = false;

	public	float	minRangeAroundAvatar = 0.5f;
	public	float	maxRangeAroundAvatar = 2.0f;
}
