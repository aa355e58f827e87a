/*
 * Plays the tutorial music for phase the first time a collider tagged Player enters this trigger.
 * Later entries do nothing.
 */
using UnityEngine;

public class scr_Tutorial_StartMusicTrigger : MonoBehaviour {

    public int phase;

	private bool				_AlreadyTriggered			= false;

    void OnTriggerEnter(Collider hit)
    {
		if(_AlreadyTriggered)
			return;
		
        if(hit.tag == "Player")
        {
            LoF_AudioManager.Instance.Play_TutorialMusic(phase);
			_AlreadyTriggered			= true;
        }
    }
}
