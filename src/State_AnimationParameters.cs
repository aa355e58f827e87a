/*
 * Holds candidate animation names and a speed, and picks one name at random; the list starts out
 * holding one empty entry.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class State_AnimationParameters
{
	public List<string> animationList = new List<string>{string.Empty};
	public float animationSpeed;
	
	public string CurrentAnimationName { get; set; }
	
	public string GetRandomAnimationFromList()
	{
		string animationName = string.Empty;
		if (animationList.Count == 1)
		{	
			animationName = animationList[0];
		}
		else if (animationList.Count > 1)
		{
			// Integer Random.Range excludes its upper bound, so the index stays in range; an empty
			// list skips both branches and returns string.Empty.
			animationName = animationList[Random.Range(0, animationList.Count)];
		}
		return animationName;
	}
}
