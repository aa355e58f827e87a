/*
 * Runs the in-level HUD panel. On enable it picks which power bars to show and how far to shift
 * the glyph, mobility and cancel groups, based on whether the platform behaves like iOS and on the
 * player's control side. It also refreshes the key and mana widgets, and it shows the hard mode
 * indicator once any card table has stopped delaying. Start builds the end-room exit effects for
 * the current character. Each frame, Update reads the static left and right exit-button flags to
 * drive the end progress bar and its teleport sounds, retints sprites when the level index
 * changes, and spawns any pending equip effect. Other objects call the public methods to fade the
 * level name and hard mode indicator, show cancel boxes, flash power sensors that fade over
 * unscaled time, and hide the HUD for challenges.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using LoF;

public class scr_PanelLevel : MonoBehaviour 
{
	public scr_PanelLevel_HUDComponent hudComponents;					// HUD

	public scr_PanelLevel_AdjustableControlsComponents adjustableControlsComponents;

	public EndRoom_Components endRoomComponents;						// EndRoom

	public scr_PanelLevel_FXContainer fxContainers;						// FX Containers

	public PanelLevel_UIColor uiColor;									// UI Color
	
	public scr_HUDGlyphs hudGlyphScript;
	public scr_HUDMobility hudMobilityScript;

	public scr_Panel_Cinematic widescreenManager;
	
	public scr_Panel_Cinematic mukaiShieldDummy;

	/// <summary>
	/// InternalActivate sets each object here to the enable argument and each object in
	/// hudComponents.activateOnlyInTable to the opposite, so after a call the two lists are in
	/// opposite states.
	/// </summary>
	public List<GameObject> toDesactivateForCardTable = new List<GameObject>();			// Lista de elementos del HUD a hacer desaparecer cuando se accede al menú de poderes

	public UIButton glyphCancel_Box;
	public UIButton shadowWalkCancel_Box;

	/// <summary>
	/// ChangePanelColor gives every sprite in this list one tint from uiColor, chosen by
	/// panelLevelIndex. An empty list is left alone.
	/// </summary>
	public List<UISprite> toTintInLevel = new List<UISprite>();

	public UILabel levelNameLabel;
	public TweenAlpha levelNameTween;
	/// <summary>
	/// Set by ActivateLevelName(false) while the reverse fade runs. DisableLevelNameByTween only
	/// turns the label off while this is true, so calling it during a forward fade has no effect.
	/// </summary>
	bool _HidingLevelName = false;

	/// <summary>
	/// Same role as _HidingLevelName, but for the hard mode indicator, which is hidden by
	/// DisableHardIndicatorByTween.
	/// </summary>
	bool _HidingHardIndicator = false;
	
	void OnEnable()
	{
		ShowCancelButton(false);		// Desactivamos en todo caso los Cancel buttons, para evitar problemas si entramos aquí y están enabled por lo que sea.
		
		// Platforms that do not behave like iOS get no on-screen power bars. OnEnableHudComponents
		// below repeats this check as part of its own layout pass.
		if(scr_PerformanceManager.instance.BehaveLikeIOS == false)
		{
			adjustableControlsComponents.leftNormalPowerBar.gameObject.SetActive(false);
			adjustableControlsComponents.rightNormalPowerbar.gameObject.SetActive(false);
			adjustableControlsComponents.leftInvertedPowerBar.gameObject.SetActive(false);
			adjustableControlsComponents.rightInvertedPowerBar.gameObject.SetActive(false);
		}
		// Key and mana widgets are rebuilt from the current passive state and character every time
		// the panel is enabled.
		SetMasterKey();

		SetManaShown();
		
		// BLOODY KARMA
		if(fxContainers.bloodyKarmaFilling)
		{
			// A fill that was still marked as running when the panel is enabled is finished at
			// once: the sprite jumps to full and the active object is shown, with no animation.
			fxContainers.bloodyKarmaFillSprite.fillAmount = 1f;

			fxContainers.bloodyKarmaActive.SetActive(true);

			fxContainers.bloodyKarmaFilling = false;
		}

		// Condiciones para activar y desactivar ciertos elementos del HUD

		OnEnableHudComponents();


		// Builds the head sprite name from the current character's enum name, for example
		// "Hud_Lifebar_Head_Rasimov". It is assigned only when it differs from the current name.
		if(hudComponents.characterHeadSprite.spriteName != "Hud_Lifebar_Head_"+scr_GOList.Instance.GetCurrentAvatarScript().currentCharacter.ToString())
		{
			hudComponents.characterHeadSprite.spriteName = "Hud_Lifebar_Head_"+scr_GOList.Instance.GetCurrentAvatarScript().currentCharacter.ToString();
		}
	}

	/// <summary>
	/// Outside tutorials, the active master-key passive shows masterKey and hides both resourcesKey
	/// entries, and an inactive one does the reverse. In any tutorial, only masterKey is hidden and
	/// the resourcesKey entries keep their state.
	/// </summary>
	public void SetMasterKey()
	{
		if(scr_GameManager.Instance.inTutorial == InTutorialEnum.NotInTutorial)
		{
			hudComponents.resourcesKey[0].SetActive(!scr_PowerInfoManager.instance.passive.masterKey.IsActive);
			hudComponents.resourcesKey[1].SetActive(!scr_PowerInfoManager.instance.passive.masterKey.IsActive);
			hudComponents.masterKey.SetActive(scr_PowerInfoManager.instance.passive.masterKey.IsActive);
		}
		else
		{
			hudComponents.masterKey.SetActive(false);
		}
	}

	/// <summary>
	/// Started from Update when bloodyKarmaReady is set. It waits bloodyKarmaFillDelay seconds,
	/// plays the activation sound, then fills the sprite from 0 to 1 over bloodyKarmaFillDuration
	/// seconds, all in unscaled time. In either phase, the moment the rasimovBloodKarma passive
	/// reports off, it leaves with yield break and no flag or object is touched.
	/// </summary>
	public IEnumerator BloodyKarmaFillRoutine()
	{
		float timer = 0f;


		while(timer < fxContainers.bloodyKarmaFillDelay)

		{	
			// The yield comes before time is added, so the first frame adds nothing. With a delay
			// of 1.5, the loop ends on the first frame where the summed unscaled time reaches 1.5.
			// A delay of 0 skips the loop entirely.
			yield return null;
			timer += Time.unscaledDeltaTime;
			if(!scr_PowerInfoManager.instance.passive.rasimovBloodKarma.CheckIfOn())
			{
				yield break;
			}	
		}

		LoF_AudioUtilities.PlaySFX(scr_GOList.Instance.GetCurrentAvatarScript().audioParameters.special_Rasimov.bloodyKarmaActivation, false);

		float t = 0;
		// step is the share of the fill done per unscaled second. A duration of 0.5 gives step 2,
		// so t reaches 1 after about half a second. A zero duration makes step infinite, and the
		// loop ends after its first frame.
		float step = 1f / fxContainers.bloodyKarmaFillDuration;

		while(t < 1f)
		{	
			yield return null;
			if(!scr_PowerInfoManager.instance.passive.rasimovBloodKarma.CheckIfOn())
			{
				yield break;
			}

			t += Time.unscaledDeltaTime * step;
			// t is passed through the SmoothLinear curve before the lerp, so the fill follows that
			// curve instead of raw elapsed time.
			fxContainers.bloodyKarmaFillSprite.fillAmount = Mathf.Lerp(0f, 1f, MyExtensions.Get(CurveType.SmoothLinear, t));
		}

		// Only a fill that ran to the end clears the filling flag and swaps the unactive object
		// for the active one.
		fxContainers.bloodyKarmaFilling = false;

		fxContainers.bloodyKarmaActive.SetActive(true);
		fxContainers.bloodyKarmaUnactive.SetActive(false);
	}


	void OnDisable()
	{
		ShowCancelButton(false);	// Desactivamos en todo caso los Cancel buttons, para evitar problemas si entramos aquí y están enabled por lo que sea.
		
		// _PowerResetFX holds only the most recent instance from PlayPowerResetFX, so only that
		// one is destroyed here.
		if(_PowerResetFX != null)
		{
			Destroy(_PowerResetFX);
		}
	}



	/// <summary>
	/// Chooses the vertical offset and the power bar set. Platforms that do not behave like iOS get
	/// offset 0 and no bars. The Normal side gets normalControls_GroupOffset and the normal bars.
	/// Any other side gets invertedControls_GroupOffset and the inverted bars. It is called from
	/// OnEnable and again whenever Alpha5 is pressed in Update.
	/// </summary>
	public void OnEnableHudComponents()
	{
		float ControlsOffset;

		if(scr_PerformanceManager.instance.BehaveLikeIOS == false)
		{
			ControlsOffset = 0;

			// IOS
			adjustableControlsComponents.leftNormalPowerBar.gameObject.SetActive(false);
			adjustableControlsComponents.rightNormalPowerbar.gameObject.SetActive(false);
			adjustableControlsComponents.leftInvertedPowerBar.gameObject.SetActive(false);
			adjustableControlsComponents.rightInvertedPowerBar.gameObject.SetActive(false);
		}
		else if(ControlsPrefManager.Instance.ControlsPref.side ==  scr_UserInput.ctrlSideEnum.Normal)
		{
					ControlsOffset = adjustableControlsComponents.normalControls_GroupOffset;
			adjustableControlsComponents.leftNormalPowerBar.gameObject.SetActive(true);
			adjustableControlsComponents.rightNormalPowerbar.gameObject.SetActive(true);
			adjustableControlsComponents.leftInvertedPowerBar.gameObject.SetActive(false);
			adjustableControlsComponents.rightInvertedPowerBar.gameObject.SetActive(false);
		}
		else
		{
					ControlsOffset = adjustableControlsComponents.invertedControls_GroupOffset;
			adjustableControlsComponents.leftNormalPowerBar.gameObject.SetActive(false);
			adjustableControlsComponents.rightNormalPowerbar.gameObject.SetActive(false);
			adjustableControlsComponents.leftInvertedPowerBar.gameObject.SetActive(true);
			adjustableControlsComponents.rightInvertedPowerBar.gameObject.SetActive(true);
		}


		// Ajuste de controles
		adjustableControlsComponents.glyphGroup.transform.localPosition = new Vector3( adjustableControlsComponents.glyphGroup.transform.localPosition.x, ControlsPrefManager.Instance.ControlsPref.glyph_YPos_HudMainGrp + ControlsOffset, adjustableControlsComponents.glyphGroup.transform.localPosition.z );
		// The glyph group above takes the saved glyph Y plus the offset; a saved 40 with offset 10
		// gives 50. The icon group gets a fixed Y of 75 on the Normal side and -120 otherwise. X
		// and Z are kept as they were.
		adjustableControlsComponents.glyphIconGroup.transform.localPosition = new Vector3( adjustableControlsComponents.glyphIconGroup.transform.localPosition.x, ControlsPrefManager.Instance.ControlsPref.side == scr_UserInput.ctrlSideEnum.Normal ? 75 : -120, adjustableControlsComponents.glyphIconGroup.transform.localPosition.z );

		// Mobility groups follow the same rule as the glyph groups, using the saved mobility Y.
		adjustableControlsComponents.mobilityGroup.transform.localPosition = new Vector3( adjustableControlsComponents.mobilityGroup.transform.localPosition.x, ControlsPrefManager.Instance.ControlsPref.mobility_YPos_HudMainGrp + ControlsOffset, adjustableControlsComponents.mobilityGroup.transform.localPosition.z );
		adjustableControlsComponents.mobilityIconGroup.transform.localPosition = new Vector3( adjustableControlsComponents.mobilityIconGroup.transform.localPosition.x, ControlsPrefManager.Instance.ControlsPref.side == scr_UserInput.ctrlSideEnum.Normal ? 75 : -120, adjustableControlsComponents.mobilityIconGroup.transform.localPosition.z );

		if(scr_GameManager.Instance.inTutorial == InTutorialEnum.ControlsTutorial)
		{
			// In the controls tutorial, both mobility groups are hidden before phase 5. Nothing in
			// this method turns them back on in later phases.
			if(scr_TutorialManager.Instance.currentPhase < 5)
			{
				adjustableControlsComponents.mobilityGroup.SetActive(false);
				adjustableControlsComponents.mobilityIconGroup.SetActive(false);
			}
		}

		// Ajuste botones Cancel a Color
		adjustableControlsComponents.leftCancelSprite.transform.localPosition = new Vector3(adjustableControlsComponents.leftCancelSprite.transform.localPosition.x, ControlsPrefManager.Instance.ControlsPref.side == scr_UserInput.ctrlSideEnum.Normal ? adjustableControlsComponents.normalControls_CancelButton_Ypos : adjustableControlsComponents.invertedControls_CancelButton_Ypos, adjustableControlsComponents.leftCancelSprite.transform.localPosition.z);
		// Both cancel sprites above take the Y set for the current control side; X and Z are kept.
		adjustableControlsComponents.rightCancelSprite.transform.localPosition = new Vector3(adjustableControlsComponents.rightCancelSprite.transform.localPosition.x, ControlsPrefManager.Instance.ControlsPref.side == scr_UserInput.ctrlSideEnum.Normal ? adjustableControlsComponents.normalControls_CancelButton_Ypos : adjustableControlsComponents.invertedControls_CancelButton_Ypos, adjustableControlsComponents.rightCancelSprite.transform.localPosition.z);
		
		var level = scr_ResourceManager.Instance.currentLevel;
		// When the current level has a card table, the indicator is set only after that table's
		// DelayStuff turns false. Otherwise it is set at once. Either way, it is shown only in
		// HardcoreMode.
		if(level!=null && level.cardTable) StartCoroutine(OnEnableHudComponentsWait(level.cardTable));
		else hudComponents.hardModeIndicator.gameObject.SetActive(scr_GameManager.Instance.difficulty == Difficulty.HardcoreMode);
	}
	/// <summary>
	/// Polls DelayStuff once per frame and then applies the same hardcore check as the
	/// non-card-table path.
	/// </summary>
	public IEnumerator OnEnableHudComponentsWait(scr_CardTable cardTable)
	{
		while(cardTable.DelayStuff) yield return null;
		hudComponents.hardModeIndicator.gameObject.SetActive(scr_GameManager.Instance.difficulty == Difficulty.HardcoreMode);
	}

	/// <summary>
	/// Does nothing in any tutorial. For characters other than Rasimov it turns on every
	/// resourcesManaPermanent object; for Rasimov it turns off every resourcesMana object. Neither
	/// branch touches the other list.
	/// </summary>
	public void SetManaShown()
	{
		if(scr_GameManager.Instance.inTutorial != InTutorialEnum.NotInTutorial)
		{
			return;
		}

		bool isNotRasimov = scr_GOList.Instance.currentCharacter != LoF.CharacterEnum.Rasimov;
		
		if(isNotRasimov)
		{
			foreach(GameObject hudMana in hudComponents.resourcesManaPermanent)
			{
				hudMana.SetActive(true);
			}
		}
		else
		{
			foreach(GameObject hudMana in hudComponents.resourcesMana)
			{
				hudMana.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// The toggle coroutine runs on scr_PanelManager, not on this component, so it still runs if
	/// this panel's GameObject goes inactive before the end of the frame. ChangePanelColor runs
	/// right away, before the widgets switch.
	/// </summary>
	public void ActivateCardListObject(bool enable)
	{
		SetManaShown();
		scr_PanelManager.Instance.StartCoroutine(InternalActivate(enable));
		ChangePanelColor();
	}

	IEnumerator InternalActivate(bool enable)
	{
		// Widgets switch only at the end of the current frame, not during the call.
		yield return new WaitForEndOfFrame();

		foreach(GameObject widget in toDesactivateForCardTable)
		{
			widget.SetActive(enable);
		}
		
		foreach(GameObject widget in hudComponents.activateOnlyInTable)
		{
			widget.SetActive(!enable);
		}
		
		// Any glyph or mobility sensor flash still showing is turned off, whichever way the table
		// is switched.
		if(fxContainers.glyphPowerSensorFX_PC.gameObject.activeSelf) fxContainers.glyphPowerSensorFX_PC.gameObject.SetActive(false);
		if(fxContainers.glyphPowerSensorFX_Normal.gameObject.activeSelf) fxContainers.glyphPowerSensorFX_Normal.gameObject.SetActive(false);
		if(fxContainers.glyphPowerSensorFX_Inverted.gameObject.activeSelf) fxContainers.glyphPowerSensorFX_Inverted.gameObject.SetActive(false);

		if(fxContainers.mobilityPowerSensorFX_PC.gameObject.activeSelf) fxContainers.mobilityPowerSensorFX_PC.gameObject.SetActive(false);
		if(fxContainers.mobilityPowerSensorFX_Normal.gameObject.activeSelf) fxContainers.mobilityPowerSensorFX_Normal.gameObject.SetActive(false);
		if(fxContainers.mobilityPowerSensorFX_Inverted.gameObject.activeSelf) fxContainers.mobilityPowerSensorFX_Inverted.gameObject.SetActive(false);
	}

	/// <summary>
	/// exitButtonParams is taken from scr_PanelManager before InitEndRoomButtons and Update use it.
	/// Update reads its endBarOnScreen flag each frame.
	/// </summary>
	void Start()
	{
		endRoomComponents.exitButtonParams = scr_PanelManager.Instance.exitButtonParameters;
		
		InitEndRoomButtons();
		scr_PanelManager.Instance.isWidescreenHUD = false;
	}

	/// <summary>
	/// Uses the first exitPrefabs entry whose character matches the current avatar; if none
	/// matches, nothing happens. For each of the three prefab kinds that is set, it destroys any
	/// earlier left and right instance, then instantiates a new one at each dummy's world position
	/// and parents it to that dummy. The return after the first match means later entries for the
	/// same character are ignored.
	/// </summary>
	void InitEndRoomButtons()
	{

		List<CharacetrExitFX> localList = endRoomComponents.exitPrefabs;
		for(int i=0; i < localList.Count; i++)
		{
			if(localList[i].character == scr_GOList.Instance.GetCurrentAvatarScript().currentCharacter)
			{
				//SETUP ACTIVE FX PARTS
				if(localList[i].exitPrefab_Active != null)
				{
					// Instanciamos izquierdo

					// Si ya había un objeto de este tipo en el Dummy, lo destruimos
					if(endRoomComponents._LeftExit_Active)
					{
						Destroy (endRoomComponents._LeftExit_Active);
					}
					endRoomComponents._LeftExit_Active  = Instantiate( localList[i].exitPrefab_Active, endRoomComponents.leftExit_Active_Dummy.transform.position, Quaternion.identity) as GameObject;

					endRoomComponents._LeftExit_Active.transform.parent = endRoomComponents.leftExit_Active_Dummy.transform;
					// Setting transform.parent keeps the world scale, which changes localScale.
					// Resetting it to one makes the effect take on the dummy's scale. The same
					// pattern repeats for each instance below.
					endRoomComponents._LeftExit_Active.transform.localScale = Vector3.one;

					// Instanciamos derecho

					// Si ya había un objeto de este tipo en el Dummy, lo destruimos
					if(endRoomComponents._RightExit_Active)
					{
						Destroy (endRoomComponents._RightExit_Active);
					}
					endRoomComponents._RightExit_Active  = Instantiate( localList[i].exitPrefab_Active, endRoomComponents.rightExit_Active_Dummy.transform.position, Quaternion.identity) as GameObject;

					endRoomComponents._RightExit_Active.transform.parent = endRoomComponents.rightExit_Active_Dummy.transform;
					endRoomComponents._RightExit_Active.transform.localScale = Vector3.one;
				}
				//END SETUP ACTIVE FX PARTS

				//SETUP IDLE FX PARTS
				if(localList[i].exitPrefab_Idle != null)
				{
					// Instanciamos izquierdo
					
					// Si ya había un objeto de este tipo en el Dummy, lo destruimos
					if(endRoomComponents._LeftExit_Idle)
					{
						Destroy (endRoomComponents._LeftExit_Idle);
					}
					endRoomComponents._LeftExit_Idle  = Instantiate( localList[i].exitPrefab_Idle, endRoomComponents.leftExit_Idle_Dummy.transform.position, Quaternion.identity) as GameObject;
					
					endRoomComponents._LeftExit_Idle.transform.parent = endRoomComponents.leftExit_Idle_Dummy.transform;
					endRoomComponents._LeftExit_Idle.transform.localScale = Vector3.one; 
					
					// Instanciamos derecho
					
					// Si ya había un objeto de este tipo en el Dummy, lo destruimos
					if(endRoomComponents._RightExit_Idle)	
					{
						Destroy (endRoomComponents._RightExit_Idle);
					}
					endRoomComponents._RightExit_Idle  = Instantiate( localList[i].exitPrefab_Idle, endRoomComponents.rightExit_Idle_Dummy.transform.position, Quaternion.identity) as GameObject;
					
					endRoomComponents._RightExit_Idle.transform.parent = endRoomComponents.rightExit_Idle_Dummy.transform;
					endRoomComponents._RightExit_Idle.transform.localScale = Vector3.one; 
				}
				//END SETUP IDLE FX PARTS

				//SETUP NOT PRESSED FX PARTS
				if(localList[i].exitPrefab_NotPressed != null)
				{
					// Instanciamos izquierdo
					
					// Si ya había un objeto de este tipo en el Dummy, lo destruimos
					if(endRoomComponents._LeftExit_NotPressed)
					{
						Destroy (endRoomComponents._LeftExit_NotPressed);
					}
					endRoomComponents._LeftExit_NotPressed  = Instantiate( localList[i].exitPrefab_NotPressed, endRoomComponents.leftExit_NotPressed_Dummy.transform.position, Quaternion.identity) as GameObject;
					
					endRoomComponents._LeftExit_NotPressed.transform.parent = endRoomComponents.leftExit_NotPressed_Dummy.transform;
					endRoomComponents._LeftExit_NotPressed.transform.localScale = Vector3.one;
					
					// Instanciamos derecho
					
					// Si ya había un objeto de este tipo en el Dummy, lo destruimos
					if(endRoomComponents._RightExit_NotPressed)	
					{
						Destroy (endRoomComponents._RightExit_NotPressed);
					}
					endRoomComponents._RightExit_NotPressed = Instantiate( localList[i].exitPrefab_NotPressed, endRoomComponents.rightExit_NotPressed_Dummy.transform.position, Quaternion.identity) as GameObject;
					
					endRoomComponents._RightExit_NotPressed.transform.parent = endRoomComponents.rightExit_NotPressed_Dummy.transform;
					endRoomComponents._RightExit_NotPressed.transform.localScale = Vector3.one; 
				}
				//END SETUP NOT PRESSED FX PARTS

				var CurrentRoomScript = scr_GOList.Instance.GetCurrentRoomScript();
				

				//OnEnableActivationConditions
				bool conditionsOnEnable = CurrentRoomScript != null && CurrentRoomScript.endButtonActivated && CurrentRoomScript.gameObject.activeInHierarchy;

				//IOS
				if(!scr_PerformanceManager.instance.isIOS)
				{
					// Exit effects start visible only on real iOS (isIOS, not BehaveLikeIOS), and
					// only when the current room exists, is active in the hierarchy and has
					// endButtonActivated set.
					conditionsOnEnable = false;
				}
				
				// The active dummies start hidden in every case. Idle and not-pressed dummies
				// follow the conditions computed above.
				endRoomComponents.leftExit_Active_Dummy.SetActive(false);
				endRoomComponents.rightExit_Active_Dummy.SetActive(false);

				endRoomComponents.leftExit_Idle_Dummy.SetActive(conditionsOnEnable);
				endRoomComponents.rightExit_Idle_Dummy.SetActive(conditionsOnEnable);

				endRoomComponents.leftExit_NotPressed_Dummy.SetActive(conditionsOnEnable);
				endRoomComponents.rightExit_NotPressed_Dummy.SetActive(conditionsOnEnable);

				//Force show exit UI if BEHE is on
				if(conditionsOnEnable)
				{
					// The exit UI is forced visible whenever the exit effects start on.
					scr_PanelManager.Instance.UnhideExitUI(false);
				}

				// Demo builds with hideEndButton turn off the six spawned instances themselves,
				// while the dummies keep the states set above.
				if(scr_GameManager.Instance.buildType == buildTypeEnum.Demo && scr_GameManager.Instance.demoSettings.hideEndButton)
				{
					endRoomComponents._LeftExit_Active.SetActive(false);
					endRoomComponents._RightExit_Active.SetActive(false);
					endRoomComponents._LeftExit_Idle.SetActive(false);
					endRoomComponents._RightExit_Idle.SetActive(false);
					endRoomComponents._LeftExit_NotPressed.SetActive(false);
					endRoomComponents._RightExit_NotPressed.SetActive(false);
				}


				return;
			}

		}
	}

	void Update () 
	{

		// BLOODY KARMA
		if(fxContainers.bloodyKarmaReady)
		{
			// The flag is cleared before the coroutine starts, so each time it is set yields
			// exactly one fill.
			fxContainers.bloodyKarmaReady = false;

			StartCoroutine(BloodyKarmaFillRoutine());
		}

		// Both exit buttons held: the bar advances every frame. Exactly one held: the one-hand
		// sound plays and the bar resets. Neither held: a visible bar is reset and the one-hand
		// sound stops; otherwise any one-hand or teleporting sound still playing or starting is
		// stopped.
		if(scr_ExitButton.leftPressed && scr_ExitButton.rightPressed)
		{
			ShowEndPBar();
		}
		else if(scr_ExitButton.leftPressed || scr_ExitButton.rightPressed)
		{
			PlayOneHandsSFX();
			ResetAndHideEndPBar();
		}
		else
		{
			if(endRoomComponents.exitButtonParams.endBarOnScreen)
			{
				ResetAndHideEndPBar();

				// Corto el oneHands siempre que se despulsen las teclas pq así solo se oye cuando realmente se está apretando una.
				LoF_AudioUtilities.StopSFX(LoF_AudioManager.Instance.gameplayStateSFX.teleporting_oneHand, false);
			}
			else
			{
				LoF_AudioItem sfx_partial = LoF_AudioManager.Instance.gameplayStateSFX.teleporting_oneHand;
				
				FMOD.Studio.PLAYBACK_STATE state = LoF_AudioUtilities.GetPlaybackSFX(sfx_partial);
				if(state == FMOD.Studio.PLAYBACK_STATE.PLAYING || state == FMOD.Studio.PLAYBACK_STATE.STARTING)
				{
					LoF_AudioUtilities.StopSFX(sfx_partial, false);
				}

				LoF_AudioItem sfx_keepPressing = LoF_AudioManager.Instance.gameplayStateSFX.teleporting;
				
				FMOD.Studio.PLAYBACK_STATE state2 = LoF_AudioUtilities.GetPlaybackSFX(sfx_keepPressing);
				if(state2 == FMOD.Studio.PLAYBACK_STATE.PLAYING || state2 == FMOD.Studio.PLAYBACK_STATE.STARTING)
				{
					LoF_AudioUtilities.StopSFX(sfx_keepPressing, false);
				}
			}
		}

		//LAST THING

		if(scr_GameManager.levelIndex != panelLevelIndex)
		{
			// Outside the card table, panelLevelIndex matches levelIndex after a recolor, so this
			// runs only when the level changes. In CardTable state, panelLevelIndex is levelIndex
			// + 1, so this check stays true and the tint is reapplied every frame.
			ChangePanelColor();
		}
		if(scr_PanelManager.Instance.waitForEquipFX)
		{
			ShowEquipFX();
			// The request flag is cleared after spawning, so each request makes one equip effect.
			scr_PanelManager.Instance.waitForEquipFX = false;
		}

		// Control del EndLevelButton
		endRoomComponents.UpdateEndRoomButton();
		
		// Pressing Alpha5 reapplies the HUD layout from the current control preferences.
		if(Input.GetKeyDown(KeyCode.Alpha5))
		{
			OnEnableHudComponents();
		}
	}

	public void ActivateDeathFX(bool activate)
	{
		fxContainers.deathFX.SetActive(activate);
	}
	
	/// <summary>
	/// Does nothing if no equip prefab is set. Each call spawns a new instance under the dummy, and
	/// each instance is destroyed after equipFXDuration seconds.
	/// </summary>
	public void ShowEquipFX()
	{
		if(!fxContainers.equipFX)
		{
			return;
		}
		
		
		GameObject instance = Instantiate(fxContainers.equipFX, fxContainers.dummyForEquipFX.transform.position, Quaternion.identity) as GameObject;
		instance.transform.parent = fxContainers.dummyForEquipFX.transform;
		
		Destroy(instance, fxContainers.equipFXDuration);
		
	}
	
	
	/// <summary>
	/// Called every frame while both exit buttons are held, so Progress runs once per frame. The
	/// teleporting sound starts only if it is not already playing or starting, and the one-hand
	/// sound is stopped at that moment.
	/// </summary>
	public void ShowEndPBar()
	{
		if(!endRoomComponents.endRoom_ProgressBar)
		{
			return;
		}
		
		endRoomComponents.endRoom_ProgressBar.gameObject.SetActive(true);
		endRoomComponents.exitButtonParams.endBarOnScreen = true;
		endRoomComponents.endRoom_ProgressBar.Progress();
		
		
		LoF_AudioItem sfx_keepPressing = LoF_AudioManager.Instance.gameplayStateSFX.teleporting;
		
		FMOD.Studio.PLAYBACK_STATE state = LoF_AudioUtilities.GetPlaybackSFX(sfx_keepPressing);
		if(state == FMOD.Studio.PLAYBACK_STATE.PLAYING || state == FMOD.Studio.PLAYBACK_STATE.STARTING)
		{
			return;
		}
		
		
		LoF_AudioUtilities.StopSFX(LoF_AudioManager.Instance.gameplayStateSFX.teleporting_oneHand, false);
		
		LoF_AudioUtilities.PlaySFX(sfx_keepPressing, false);
	}
		
	
	/// <summary>
	/// Checking the playback state lets Update call this every frame without restarting the sound.
	/// </summary>
	void PlayOneHandsSFX()
	{
		LoF_AudioItem sfx_partial = LoF_AudioManager.Instance.gameplayStateSFX.teleporting_oneHand;
		
		FMOD.Studio.PLAYBACK_STATE state = LoF_AudioUtilities.GetPlaybackSFX(sfx_partial);
		if(state == FMOD.Studio.PLAYBACK_STATE.PLAYING || state == FMOD.Studio.PLAYBACK_STATE.STARTING)
		{
			return;
		}

		LoF_AudioUtilities.PlaySFX(sfx_partial, false);
	}
	
	/// <summary>
	/// The teleporting sound is stopped before the game-state check, so it stops even outside
	/// inGame. The bar, its flag, its timer and the both-button fill and glow are reset only in
	/// inGame with a bar assigned. The last two go through scr_PanelManager.GetPanelLevel(), not
	/// this instance's fields.
	/// </summary>
	public void ResetAndHideEndPBar()
	{
		
		FMOD.Studio.PLAYBACK_STATE state = LoF_AudioUtilities.GetPlaybackSFX(LoF_AudioManager.Instance.gameplayStateSFX.teleporting);
		
		if(state == FMOD.Studio.PLAYBACK_STATE.PLAYING)
		{
			LoF_AudioUtilities.StopSFX(LoF_AudioManager.Instance.gameplayStateSFX.teleporting, false);
		}
		
		if(scr_GameManager.Instance.currentGameState.currentGlobalState != globalState.inGame)
			return;
		
		
		if(!endRoomComponents.endRoom_ProgressBar)
			return;
		
		endRoomComponents.endRoom_ProgressBar.gameObject.SetActive(false);
		endRoomComponents.exitButtonParams.endBarOnScreen = false;
		endRoomComponents.endRoom_ProgressBar.ResetTimer();
		
		scr_PanelManager.Instance.GetPanelLevel().endRoomComponents.bothExitButton.fillSprite.fillAmount = 0;
		scr_PanelManager.Instance.GetPanelLevel().endRoomComponents.bothExitButton.startGlow.SetActive(false);
	}
	
	
	/// <summary>
	/// Hides all six exit dummies and clears the both-button fill. Unlike ResetAndHideEndPBar, it
	/// leaves the progress bar, its timer and endBarOnScreen as they are.
	/// </summary>
	public void ResetEndRoomButton()
	{
		endRoomComponents.leftExit_NotPressed_Dummy.SetActive(false);
		endRoomComponents.rightExit_NotPressed_Dummy.SetActive(false);
		
		endRoomComponents.leftExit_Active_Dummy.SetActive(false);
		endRoomComponents.rightExit_Active_Dummy.SetActive(false);
		
		endRoomComponents.leftExit_Idle_Dummy.SetActive(false);
		endRoomComponents.rightExit_Idle_Dummy.SetActive(false);
		
		scr_PanelManager.Instance.GetPanelLevel().endRoomComponents.bothExitButton.fillSprite.fillAmount = 0;
	}

	public void ChangeMesh(string meshname, int tier)
	{
		hudGlyphScript.ChangeMesh(meshname, tier);
	}

	#region HUD - Activación de los nombres de Nivel

	/// <summary>
	/// The first play call sets the direction, ResetToBeginning jumps to that direction's start,
	/// and the second call plays from there, so the fade restarts from its first frame even when
	/// called mid-fade. The label is turned off later by DisableLevelNameByTween, not here.
	/// </summary>
	public void ActivateLevelName(bool enable)
	{
		if(enable)
		{
			levelNameLabel.gameObject.SetActive(true);

			levelNameTween.PlayForward();
			levelNameTween.ResetToBeginning();
			levelNameTween.PlayForward();
		}
		else
		{
			_HidingLevelName = true;

			levelNameTween.PlayReverse();
			levelNameTween.ResetToBeginning();
			levelNameTween.PlayReverse();
		}
	}

	/// <summary>
	/// Acts only after a hide request. It clears the flag so that a later forward fade does not
	/// switch the label off.
	/// </summary>
	public void DisableLevelNameByTween()
	{
		if(!_HidingLevelName)
		{
			return;
		}

		_HidingLevelName = false;
		levelNameLabel.gameObject.SetActive(false);
	}

	#endregion

	/// <summary>
	/// Same restart pattern as ActivateLevelName, applied to the hard mode tween. Hiding only sets
	/// _HidingHardIndicator, and DisableHardIndicatorByTween deactivates the object later.
	/// </summary>
	public void ActivateHardIndicator(bool enable)
	{
		if(enable)
		{
			hudComponents.hardModeIndicator.gameObject.SetActive(true);
			hudComponents.hardModeTween.PlayForward();
			hudComponents.hardModeTween.ResetToBeginning();
			hudComponents.hardModeTween.PlayForward();
		}
		else
		{
			_HidingHardIndicator = true;

			hudComponents.hardModeTween.PlayReverse();
			hudComponents.hardModeTween.ResetToBeginning();
			hudComponents.hardModeTween.PlayReverse();
		}
	}

	/// <summary>
	/// Sets the indicator's state at once, with no tween. A pending _HidingHardIndicator is left
	/// set, so a later DisableHardIndicatorByTween can still hide it.
	/// </summary>
	public void ForceActivateHardIndicator(bool enable)
	{
		hudComponents.hardModeIndicator.gameObject.SetActive(enable);
	}

	public void DisableHardIndicatorByTween()
	{
		if(!_HidingHardIndicator)
		{
			return;
		}
		_HidingHardIndicator = false;
		hudComponents.hardModeIndicator.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Written only by ChangePanelColor. Update compares it with scr_GameManager.levelIndex to
	/// decide when to recolor.
	/// </summary>
	public int panelLevelIndex { get; private set; }

	void ChangePanelColor()
	{
		// levelIndex 2 in CardTable state gives panelLevelIndex 3 and lvl3UITint; outside the card
		// table it gives 2 and lvl2UITint. Indices 0 and 1 share lvl1UITint, and values outside 0
		// to 8 leave the sprites' colors unchanged.
		int levelIndex = scr_GameManager.levelIndex;
		int GO_OR_RE;

		if(scr_GameManager.Instance.currentGameState.currentLevelState == inGameState.CardTable)
			GO_OR_RE = 1;
		else
			GO_OR_RE = 0;

		panelLevelIndex = levelIndex + GO_OR_RE;
		if(toTintInLevel.Count > 0)
		{
			foreach(UISprite sprite in toTintInLevel)
			{

				switch (panelLevelIndex)
				{
					case 0: sprite.color = uiColor.lvl1UITint; break;
					case 1: sprite.color = uiColor.lvl1UITint; break;
					case 2: sprite.color = uiColor.lvl2UITint; break;
					case 3: sprite.color = uiColor.lvl3UITint; break;
					case 4: sprite.color = uiColor.lvl4UITint; break;
					case 5: sprite.color = uiColor.lvl5UITint; break;
					case 6: sprite.color = uiColor.lvl6UITint; break;
					case 7: sprite.color = uiColor.lvl7UITint; break;
					case 8: sprite.color = uiColor.lvl8UITint; break;
				}
			}
		}
	}

	#region ExitContainer

	/// <summary>
	/// On platforms that do not behave like iOS, the exit container is turned off whatever enable
	/// says.
	/// </summary>
	public void ActiveExitContainer(bool enable)
	{
		if(scr_PerformanceManager.instance.BehaveLikeIOS == false)
		{
			endRoomComponents.exitContainer.SetActive(false);
		}
		else
		{ 
			endRoomComponents.exitContainer.SetActive(enable);	
		}
	}

	#endregion

	#region CancelButton

	/// <summary>
	/// Does nothing while the game is quitting. In the controls tutorial, requests to show are
	/// ignored but hiding still runs. Hiding clears both outlines; showing sets the glyph outline
	/// for AttackCharge and the mobility outline for MobilityCharges. The cancel boxes are switched
	/// only on iOS-like platforms, and other chargesType values change nothing.
	/// </summary>
	public void ShowCancelButton(bool enable, chargesType type = chargesType.AttackCharge)
	{
		if(scr_GameManager.gameQuitting)
		{
			return;
		}


		if(scr_GameManager.Instance.inTutorial == InTutorialEnum.ControlsTutorial & enable)
		{
			return;
		}

		if(enable == false)
		{
			hudGlyphScript.SetOutlineCancel(false);
			hudMobilityScript.SetOutlineCancel(false);

			if(scr_PerformanceManager.instance.BehaveLikeIOS == false)
			{
				return;
			}

			if(glyphCancel_Box.gameObject.activeSelf)
			{
				glyphCancel_Box.gameObject.SetActive(false);
			}

			if(shadowWalkCancel_Box.gameObject.activeSelf)
			{
				shadowWalkCancel_Box.gameObject.SetActive(false);
			}
			
		}
		else
		{
			switch(type)
			{
				case chargesType.AttackCharge :
					hudGlyphScript.SetOutlineCancel(true);

					if(scr_PerformanceManager.instance.BehaveLikeIOS == false)
					{
						return;
					}

					if(!glyphCancel_Box.gameObject.activeSelf)
					{
						glyphCancel_Box.gameObject.SetActive(true);
					}
					break;
				
				case chargesType.MobilityCharges :
					hudMobilityScript.SetOutlineCancel(true);
					
					if(scr_PerformanceManager.instance.BehaveLikeIOS == false)
					{
						return;
					}
					
					if(!shadowWalkCancel_Box.gameObject.activeSelf)
					{
						shadowWalkCancel_Box.gameObject.SetActive(true);
					}
					break;

			}
	
		}
		
	}

	// NUEVO - Esconder la UI de salida a la electricidad
	public void SetExitUIActivation(bool uiDesactivated)
	{
		// Only records the flag on endRoomComponents; no object is shown or hidden here.
		endRoomComponents._ExitUIDesactivated = uiDesactivated;
	}

	/// <summary>
	/// Hides the same six dummies as ResetEndRoomButton but leaves the both-button fill untouched.
	/// </summary>
	public void DesactiveAllFXs()
	{
		endRoomComponents.leftExit_Idle_Dummy.SetActive(false);
		endRoomComponents.leftExit_Active_Dummy.SetActive(false);
		endRoomComponents.leftExit_NotPressed_Dummy.SetActive(false);
		
		endRoomComponents.rightExit_Idle_Dummy.SetActive(false);
		endRoomComponents.rightExit_Active_Dummy.SetActive(false);
		endRoomComponents.rightExit_NotPressed_Dummy.SetActive(false);
	}

	#endregion

	#region ResetChargesButton & Power Bar

	public void ActiveNotPressedFX(controllerType contType, bool enable)
	{
		// Only Left and Right are handled; any other controllerType leaves both dummies as they
		// are.
		switch(contType)
		{
			case controllerType.Left :
				endRoomComponents.leftExit_NotPressed_Dummy.SetActive(enable);
				break;
			case controllerType.Right :
				endRoomComponents.rightExit_NotPressed_Dummy.SetActive(enable);
				break;
		}
	}

	public void ClickOnGlyphButton()
	{
		// Nothing happens unless LockButtons returns true. After that, the relic panel is removed,
		// the gameplay UI panel is hidden, and the upgrade screen music starts with the
		// "upgrade_status" parameter set to 4.
		if(!scr_PanelManager.Instance.LockButtons())
		{
			return;
		}

		scr_PanelManager.Instance.DeletePanel("RelicUnlocked", true);
		scr_PanelManager.Instance.HideGamePlayUIPanel(false);

		LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false);
		LoF_AudioManager.Instance.Play_Music(LoF_AudioManager.Instance.musics.upgradeScreen, "upgrade_status", 4);

	}

	GameObject _PowerResetFX;

	public void PlayPowerResetFX()
	{
		// Spawned at the dummy's world position with no parent. This class destroys it only in
		// OnDisable, and only the last one spawned.
		_PowerResetFX = Instantiate(fxContainers.resetChargesFXPrefab, fxContainers.resetChargesFX_GlyphDummy.position, Quaternion.identity) as GameObject;

	}

	/// <summary>
	/// Colors given to a sensor flash for a valid activation and an invalid one.
	/// </summary>
	public Color validPowerActivationColor = Color.white;
	public Color invalidPowerActivationColor = Color.red;


	
	/// <summary>
	/// On PC, an invalid flash is skipped while the avatar is in a relic power action. The sprite
	/// is picked by platform and control side, then shown at full alpha in the valid or invalid
	/// color. An invalid call also fades glyphPowerInvalidFX. Passing MobilityCharges makes a valid
	/// PC flash wait, before fading, while the avatar reports a mobility power action.
	/// </summary>
	public void FireGlyphPowerSensorFX(bool valid)
	{

		bool isPC = !scr_PerformanceManager.instance.BehaveLikeIOS;

		if(isPC && !valid && scr_GOList.Instance.GetCurrentAvatarScript().GetOnRelicPowerAction())
		{
			return;
		}

		UISprite FX = isPC ? fxContainers.glyphPowerSensorFX_PC : ControlsPrefManager.Instance.ControlsPref.side == scr_UserInput.ctrlSideEnum.Normal ? fxContainers.glyphPowerSensorFX_Normal : fxContainers.glyphPowerSensorFX_Inverted;

		FX.gameObject.SetActive(true);

		FX.alpha = 1f;
		FX.color = valid ? validPowerActivationColor : invalidPowerActivationColor;

		if(!valid)
		{
			fxContainers.glyphPowerInvalidFX.alpha = 1f;
			fxContainers.glyphPowerInvalidFX.gameObject.SetActive(true);

			StartCoroutine(FadeOutPowerSensor(fxContainers.glyphPowerInvalidFX, false, chargesType.MobilityCharges));
		}
		
		StartCoroutine(FadeOutPowerSensor(FX, isPC && valid, chargesType.MobilityCharges));
	}

	/// <summary>
	/// Mirrors FireGlyphPowerSensorFX for mobility. An invalid PC flash is skipped during a
	/// mobility power action, and passing AttackCharge makes a valid PC flash wait while a relic
	/// power action is reported.
	/// </summary>
	public void FireMobilityPowerSensorFX(bool valid)
	{

		//IOS
		bool isPC = !scr_PerformanceManager.instance.BehaveLikeIOS;
		
		
		if(isPC && !valid && scr_GOList.Instance.GetCurrentAvatarScript().GetOnMobilityPowerAction())
		{
			return;
		}

		UISprite FX = isPC ? fxContainers.mobilityPowerSensorFX_PC : ControlsPrefManager.Instance.ControlsPref.side == scr_UserInput.ctrlSideEnum.Normal ? fxContainers.mobilityPowerSensorFX_Normal : fxContainers.mobilityPowerSensorFX_Inverted;
		
		
		FX.gameObject.SetActive(true);
		
		FX.alpha = 1f;
		FX.color = valid ? validPowerActivationColor : invalidPowerActivationColor;
		
		if(!valid)
		{
			fxContainers.mobilityPowerInvalidFX.alpha = 1f;
			fxContainers.mobilityPowerInvalidFX.gameObject.SetActive(true);
			
			StartCoroutine(FadeOutPowerSensor(fxContainers.mobilityPowerInvalidFX, false, chargesType.AttackCharge));
		}
		
		StartCoroutine(FadeOutPowerSensor(FX, isPC && valid, chargesType.AttackCharge));
	}
	
	IEnumerator FadeOutPowerSensor(UISprite sensor, bool waitAfterBulletTime, chargesType type)
	{
		// This wait runs only when waitAfterBulletTime is true. It holds the fade until the avatar
		// no longer reports the power action matching type.
		while(waitAfterBulletTime && (type == chargesType.MobilityCharges && scr_GOList.Instance.GetCurrentAvatarScript().GetOnMobilityPowerAction() || type == chargesType.AttackCharge && scr_GOList.Instance.GetCurrentAvatarScript().GetOnRelicPowerAction()))
		{
			yield return null;
		}

		while(sensor.alpha > 0)
		{
			// Alpha drops by powerSensorRateFade per unscaled second; a rate of 2 fades from 1 to
			// 0 in about half a second. The sprite is deactivated once alpha reaches zero or
			// below.
			sensor.alpha -= fxContainers.powerSensorRateFade * Time.unscaledDeltaTime;
			yield return null;
		}
		
		sensor.gameObject.SetActive(false);
		
	}
	
	#endregion

	#region HUD

	/// <summary>
	/// Only HideHudForChallenge writes this; calling HideHud directly leaves it unchanged.
	/// </summary>
	public bool hiddenForChallenge { get; set; } 

	public void HideHudForChallenge(bool hide)
	{
		hiddenForChallenge = hide;

		HideHud(hide);
	}

	public void HideHud(bool hide)
	{
		// Every object in desactivateInNoHudChallenge gets the opposite of hide. An empty list
		// does nothing.
		for(int i = 0; i < hudComponents.desactivateInNoHudChallenge.Count; i++)
		{
			hudComponents.desactivateInNoHudChallenge[i].SetActive(!hide);
		}
	}

	#endregion
}
