using UnityEngine;

/// <summary>
/// The animation of a revealed reward: the tweens on this object and below it. It lasts until the
/// last of them ends.
/// </summary>
public class scr_RewardAnimation : MonoBehaviour
{
	public float GetTotalTime()
	{
		float total = 0f;
		foreach (UITweener tween in GetComponentsInChildren<UITweener>(true))
			total = Mathf.Max(total, tween.delay + tween.duration);
		return total;
	}
}
