/*
 * Shows or hides a tutorial hint panel based on which tutorial rooms have been visited. Each time
 * the component is enabled or ReInit is called, it waits waitTime seconds. It then chooses the
 * panel's visibility from room visit flags, plus the key count for mysteryStep1. Update hides the
 * panel whenever the level state is Room or UpgradeCard.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Lod;
using LoF;

public class scr_Tutorial_CardsStep03_EnableComponent : MonoBehaviour {

	public IsCardEnum isCard;
	/// <summary>
	/// mysteryStep2 and bossruneStep2 have no case in the coroutine, so for them the panel is never
	/// changed there.
	/// </summary>
	public enum IsCardEnum {
		shopAltar,
		upgrade,
		mysteryStep1,
		mysteryStep2,
		bossruneStep1,
		bossruneStep2
	}
	public GameObject panel;
	public float waitTime;
	public bool debug;

	void OnEnable(){
		StartCoroutine(EnableWithWait());
	}

	public void ReInit(){
		StartCoroutine(EnableWithWait());
	}

	void Update(){
		// Runs every frame, so in these two states it overrides whatever the coroutine set.
		if(scr_GameManager.Instance.currentGameState.currentLevelState == inGameState.Room ||
			scr_GameManager.Instance.currentGameState.currentLevelState == inGameState.UpgradeCard){
		
			panel.SetActive(false);
		}

	}

	IEnumerator EnableWithWait(){
		yield return new WaitForSeconds(waitTime);

		// Outside the tutorial the panel is left as it is.
		if(scr_GameManager.Instance.inTutorial == InTutorialEnum.NotInTutorial) {
			yield break;
		}

		switch(isCard){
			case IsCardEnum.shopAltar :
				scr_Room lastHit = scr_GOList.Instance.GetRoomScript(7);
				scr_Room shop = scr_GOList.Instance.GetRoomScript(11);

				// Shown only after room 7 is visited and while room 11 is not.
				bool displayShop = lastHit.myConfig.visited == true && shop.myConfig.visited == false;
				panel.SetActive(displayShop);
				if(debug){
					Debug.Log("Shop is " + displayShop);
				}
				break;

			case IsCardEnum.upgrade :
				scr_Room combat2 = scr_GOList.Instance.GetRoomScript(2);
				scr_Room upg = scr_GOList.Instance.GetRoomScript(3);

				// Shown once room 2 is visited and until room 3 is.
				bool displayUpgrade = combat2.myConfig.visited == true && upg.myConfig.visited == false;
				panel.SetActive(displayUpgrade);
				if(debug){
					Debug.Log("Upgrade is " + displayUpgrade + " as card is "+(upg.myConfig.faceUp ? "Face up":"Face down") + " and is"+ (upg.myConfig.visited ?string.Empty:"n'")  + " visited");
				}
				break;

			case IsCardEnum.mysteryStep1 :

				scr_Room myst1 = scr_GOList.Instance.GetRoomScript(5);

				// Needs room 2 visited, zero or fewer keys and room 5 not visited; holding one key
				// keeps the panel hidden.
				bool displayMysteryOnStep1 = scr_GOList.Instance.GetRoomScript(2).myConfig.visited == true 
											&& scr_ResourceManager.Instance.GetResource(resourceType.Key) <= 0 
											&& myst1.myConfig.visited == false;
				
				panel.SetActive(displayMysteryOnStep1);
				if(debug){
					Debug.Log("Mystery 01 is " + displayMysteryOnStep1);
				}
				break;
				
			case IsCardEnum.bossruneStep1 :
				
				scr_Room boss1 = scr_GOList.Instance.GetRoomScript(9);
				
				// Shown once room 5 is visited and until room 9 is.
				bool displayBossRuneOnStep1 = scr_GOList.Instance.GetRoomScript(5).myConfig.visited == true 
											&& boss1.myConfig.visited == false;
				
				panel.SetActive(displayBossRuneOnStep1);
				if(debug){
					Debug.Log("BossRune 01 is " + displayBossRuneOnStep1);
				}
				break;
		}
	}
}
