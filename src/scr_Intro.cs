/*
 * Plays the tower-entry intro on level index 0, at most once per run of the app. Start turns off
 * the lobby light, sets the camera for the intro and fades in from black. Update then steps
 * through three phases timed from the start: it plays the animator's Start state with its sound,
 * fades the screen to fadeOutColor, and finally restores the light, deactivates this object and
 * calls the lobby state's LoadLobbyStep2. The static alreadyPlayed flag stops any replay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Pathfinding.Ionic.Zip;
using Rewired;
using Pathfinding.Serialization.JsonFx;
using UnityEngine.UI;
using Pathfinding;
using LoF;

	public class scr_Intro : MonoBehaviour
	{
		static bool alreadyPlayed;
		
		public Light lobbyLight;
		
		public Animator animator;
		
		float _StartTime;
		bool _Started;
		bool _Ended;

		public float fadeOutTime = 0.33f;
		public Color fadeOutColor = Color.white;
		public float delayBeforeStart = 1;
		public float delayBeforeFadeOut = 4;
		public float delayBeforeLobbyFadeIn = 4.5f;	
		
		void Start()
		{
			if (!WillPlay())
			{
				gameObject.SetActive(false);
				return;
			}
			
			lobbyLight.enabled = false;
			
			scr_GOList.Instance.GetCameraScript().SetForIntro();
			
			alreadyPlayed = true;
						
			_StartTime = Time.time;
			// The phases in Update compare against scaled Time.time, so a timeScale of 0 would
			// stall the intro.
			Time.timeScale = 1;
			StartCoroutine(FadeIn());
		}

		/// <summary>
		/// Calling this has a side effect: while a save is loading it sets alreadyPlayed, so the
		/// intro is skipped from then on. It also returns false when the dev Skip flag is on.
		/// </summary>
		public static bool WillPlay()
		{
			if (scr_SaveManager.instance.saveStateLoading)
			{
				alreadyPlayed = true;
			}
			
			return !(alreadyPlayed || scr_DevManager.Instance.Skip || scr_GameManager.levelIndex != 0);
		}
		
		IEnumerator FadeIn()
		{
			yield return null;
			yield return null;
			yield return null;
			
			scr_PanelManager.Instance.EnableBlackScreen(false, true);
			scr_PanelManager.Instance.blackSlider.ShowSlider(true);
			scr_PanelManager.Instance.blackSlider.HideSlider(false);
		}
		
		void Update()
		{
			if (!_Started)
			{
				if (Time.time > _StartTime + delayBeforeStart)
				{
					animator.Play("Start");
					LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.gameplayStateSFX.cutscene_enterTower);

					_Started = true;
				}
			}
			else if (!_Ended)
			{
				if (Time.time > _StartTime + delayBeforeFadeOut)
				{
					scr_PanelManager.Instance.SetBlackScreenColor(fadeOutColor);
					scr_PanelManager.Instance.EnableBlackScreen(true, 1 / fadeOutTime);

					_Ended = true;
				}
			}
			else
			{
				// The cast requires the current game state to be scr_Lobby; any other state type
				// throws InvalidCastException.
				if (Time.time > _StartTime + delayBeforeLobbyFadeIn)
				{
					lobbyLight.enabled = true;
					
					gameObject.SetActive(false);
					
					((scr_Lobby)scr_GameManager.Instance.currentGameState).LoadLobbyStep2();
				}
			}
		}

		bool IsTutorialVideoSkipped()
		{
			if (scr_GameManager.Instance.inTutorial == InTutorialEnum.NotInTutorial) return true;

			if (scr_VideoManager.Instance.HasBeenSkipped)
			{
				return true;	
			}

			return false;
		}
	}
