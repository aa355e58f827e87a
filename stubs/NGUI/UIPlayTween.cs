// Stand-in for NGUI: UIPlayTween. On click it plays the tweens of its target (its own object when
// none is set), with those of the children when includeChildren is set, the ones of its tween group
// only, and runs onFinished once they have all finished.
using System.Collections.Generic;
using UnityEngine;

public class UIPlayTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public bool includeChildren;
	public int tweenGroup = 0;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	UITweener[] mTweens = new UITweener[0];
	int mActive;

	void OnClick() { Play(true); }

	public void Play(bool forward)
	{
		GameObject go = tweenTarget != null ? tweenTarget : gameObject;
		mTweens = System.Array.FindAll(includeChildren ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>(), tween => tween.tweenGroup == tweenGroup);
		mActive = mTweens.Length;
		foreach (UITweener tween in mTweens)
		{
			EventDelegate.Add(tween.onFinished, OnTweenFinished);
			tween.Play(forward);
		}
		if (mActive == 0) EventDelegate.Execute(onFinished);
	}

	void OnTweenFinished()
	{
		if (--mActive > 0) return;
		foreach (UITweener tween in mTweens) EventDelegate.Remove(tween.onFinished, OnTweenFinished);
		EventDelegate.Execute(onFinished);
	}
}
