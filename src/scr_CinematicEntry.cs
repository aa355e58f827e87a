/*
 * On each W press, starts one coroutine per character animator; each waits its own delay in scaled
 * seconds and then fires the animator's "New Trigger". Pressing W again starts a fresh set
 * alongside any that are still waiting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class scr_CinematicEntry : MonoBehaviour 
{
	public float delayAeon;
	public float delayBigMo;
	public float delayMukai;
	public float delayRasimov;

	public Animator aeon; 
	public Animator bigMo;
	public Animator mukai;
	public Animator rasimov;
	
	// Update is called once per frame
	void Update () 
	{
		if(Input.GetKeyDown(KeyCode.W))
		{
			StartCoroutine(StartIn(aeon, delayAeon));
			StartCoroutine(StartIn(bigMo, delayBigMo));
			StartCoroutine(StartIn(mukai, delayMukai));
			StartCoroutine(StartIn(rasimov, delayRasimov));
		}
	}

	//coroutine pour activer les animators apres le delay
	IEnumerator StartIn(Animator animator, float delay)
	{
		yield return new WaitForSeconds(delay);
		animator.SetTrigger("New Trigger");
	}
}
