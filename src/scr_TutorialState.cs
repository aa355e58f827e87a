/*
 * Game state for the tutorial. The constructor sets its names and in-game tutorial state. Start
 * launches StartTuto on the game manager before the base Start. StartTuto waits for the background
 * coroutine and shows the black slider, then either adds a loading panel or loads the Tutorial_PC
 * scene additively and hides the slider.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class scr_TutorialState : scr_GameState {

	public scr_TutorialState() {
        name = "Tuto";
        UIname = "Level";
        currentGlobalState = LoF.globalState.inGame;
        currentLevelState = LoF.inGameState.Tutorial;
    }
    
	public override void Start () {
		scr_GameManager.Instance.StartCoroutine(StartTuto());
		base.Start ();
	}
    
    public IEnumerator StartTuto() {

        yield return scr_GameManager.Instance.StartCoroutine(scr_TutorialManager.PlayAeonBackground());

        scr_PanelManager.Instance.blackSlider.ShowSlider();
        // On this path only the TutoLoading panel is added; no scene is loaded here and the slider
        // stays shown.
        if (scr_PerformanceManager.instance.BehaveLikeIOS) {
        	scr_PanelManager.Instance.GetOrAddPanel("TutoLoading");	
        } else {
	        yield return Application.LoadLevelAdditiveAsync("Tutorial_PC");	
	        // Two extra frames pass after the additive load before the slider is hidden.
	        yield return null;
	        yield return null;
	        scr_PanelManager.Instance.blackSlider.HideSlider();
	    }
    }
	
	public override bool UseControl () {
		return true;
	}
}
