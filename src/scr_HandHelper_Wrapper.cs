using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The helping hand's animated steps, shown one by one while the hand plays.
/// </summary>
public class scr_HandHelper_Wrapper : MonoBehaviour
{
	public List<GameObject> steps = new List<GameObject>();

	public void ResetAllStep()
	{
		for (int i = 0; i < steps.Count; i++)
			steps[i].SetActive(false);
	}
}
