/*
 * Runs the tower-exit sequence on level index 6. Start plays the door and exit sounds, hides the
 * gameplay UI, fades in from black and places a character-specific NPC. It then launches three
 * parallel coroutines: the NPC's animation, a subtitle line, and a brief freeze of the avatar's
 * controls. When scr_EndingTrigger calls StartEnd, those coroutines are stopped; the avatar then
 * walks to destination, the NPC vanishes, the camera event starts, and the avatar is sent through
 * its end-lobby teleport. Per-character delays and anchors come from matching selectors keyed on
 * the current character.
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

	public class scr_Ending : MonoBehaviour
	{
		/// <summary>
		/// Assigned in both Awake and Start, so it points at whichever instance ran those last.
		/// </summary>
		public static scr_Ending instance;
		
		/// <summary>
		/// Set at the top of Ending. Once it is true, StartEnd returns early, so repeated trigger
		/// entries cannot restart the walk.
		/// </summary>
		bool _Triggered;
		
		public Animator doorAnimator;
		
		public Transform destination;
		public float walkSpeed;
		
		public float delayUponReachingEndPos;
		
		/// <summary>
		/// Unscaled seconds for which SetAvatar keeps the avatar's controls paused before releasing
		/// them.
		/// </summary>
		public float controlFreezeDelay = 0.33f;
		
		public Animator camPath;
		public Transform camPathDummy;
		
		public Animator camPath2;
		public Transform camPath2Dummy;
		
		public GameObject secondCamPath;
		public float smoothDelay = 1f;
		
		public scr_CameraEvent camEvent;
		
		public GameObject npc;
		
		public GameObject npcAeonFx;
		public GameObject npcBigMoFx;
		public GameObject npcMukaiFx;
		public GameObject npcRasimovFx;
		
		public Animator npcAnimator;
		
		public GameObject disappearFx;

		public Transform aeonNpcPosition;
		public Transform bigMoNpcPosition;
		public Transform mukaiNpcPosition;
		public Transform rasimovNpcPosition;
        
		public float aeonAnimDelay;
		public float bigMoAnimDelay;
		public float mukaiAnimDelay;
		public float rasimovAnimDelay;
		
		public float aeonDisappearDelay;
		public float bigMoDisappearDelay;
		public float mukaiDisappearDelay;
		public float rasimovDisappearDelay;
		
		public float talkStartDelay;

		/// <summary>
		/// The start position is captured only on the first Ending run. Its height also becomes the
		/// walk's end height, so the avatar walks on a level line.
		/// </summary>
		bool _AvStartPositionSaved;
		Vector3 _AvStartPosition;
		
		bool _DebugMode;
		
		/// <summary>
		/// Deactivates the object on every level other than index 6.
		/// </summary>
		void Awake()
		{
			instance = this;
			
			if (scr_GameManager.levelIndex != 6)
			{
				gameObject.SetActive(false);
			}
		}
        
		// Use this for initialization
		IEnumerator Start()
		{
			
			instance = this;
			
			if (scr_GameManager.levelIndex != 6)
			{
				gameObject.SetActive(false);
				yield break;
			}
			
			QualitySettings.SetQualityLevel(2);
			
			LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.gameplayStateSFX.cutscene_exitTower_doorOpen);
			LoF_AudioManager.Instance.StopAllMusic();
			LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.gameplayStateSFX.cutscene_exitTower);
			
			// The camera gets a vertical extra offset of 3 and stops following the avatar.
			// OnDisable removes the offset again.
			scr_GOList.Instance.GetCameraScript().SetExtraOffset(new Vector2(0, 3));
			scr_GOList.Instance.GetCameraScript().FollowAvatar = false;
			
			scr_PanelManager.Instance.HideGamePlayUIPanel(true);
			scr_PanelManager.Instance.DeletePanel("Card", true);
			
			// Shows the black slider, waits half a second of unscaled time, then waits for the
			// slider to hide before the NPC is set up.
			scr_PanelManager.Instance.blackSlider.ShowSlider(true);
						
			yield return Utils.WaitForSecondsUnscaled(0.5f);
			
			yield return scr_PanelManager.Instance.blackSlider.HideAndWait();
			
			// disappearFx stays hidden until npcDisappearIn switches it on during the ending.
			disappearFx.SetActive(false);
			SetupNpc();
			
			// These three coroutines run side by side. StopAllCoroutines in StartEnd cancels any
			// that are still waiting, including a pending subtitle line or control release.
			StartCoroutine(npcAnimIn());
			
			StartCoroutine(TalkCo());
			StartCoroutine(SetAvatar());
		}
		
		/// <summary>
		/// Three frames after start, this suspends offensive, basic-attack, glyph and mobility
		/// input and deactivates all powers. It then pauses avatar controls for controlFreezeDelay.
		/// Of these suspends, Ending later lifts only the offensive one.
		/// </summary>
		IEnumerator SetAvatar()
		{
			yield return null;
			yield return null;
			yield return null;

			scr_UserInput.Instance.SetOffensiveSuspend(true);
			scr_UserInput.Instance.SetBasicAttackSuspend(true);
			scr_UserInput.Instance.SetGlyphsSuspend(true);
			scr_UserInput.Instance.SetMobilitySuspend(true);
			
			scr_PowerInfoManager.instance.DeactivateAllPower();
			
			scr_GOList.Instance.GetCurrentAvatarScript().PauseControls(true, true);
			
			yield return Utils.WaitForSecondsUnscaled(controlFreezeDelay);
			
			scr_GOList.Instance.GetCurrentAvatarScript().PauseControls(false);
		}
		
		/// <summary>
		/// Clears the subtitle panel and the camera's extra offset whenever this object is
		/// disabled.
		/// </summary>
		void OnDisable()
		{			
			scr_PanelManager.Instance.DeletePanel("NPCSubs", true);
			
			scr_GOList.Instance.GetCameraScript().RemoveExtraOffset();
		}
		
		/// <summary>
		/// StartCoroutine runs Ending synchronously up to its first yield, so _Triggered is already
		/// true when this method returns. Stopping coroutines first keeps Start's pending NPC
		/// animation, talk and control release from overlapping the ending.
		/// </summary>
		public void StartEnd()
		{
			if (_Triggered)
			{
				return;
			}
			
			StopAllCoroutines();
			
			StartCoroutine(Ending());
			StartCoroutine(npcDisappearIn());
			CamEvent();
		}
		
		IEnumerator Ending()
		{
			_Triggered = true;

			// Controllers are paused, and during the walk the avatar is moved by setting its
			// position directly, not through input.
			scr_UserInput.Instance.PauseControllers();
			
			scr_GOList.Instance.GetCurrentAvatarScript().SetOnMoveEvent(true);
			
			if (!_AvStartPositionSaved)
			{
				_AvStartPosition = scr_GOList.Instance.GetCurrentAvatarScript().tr.position;
				_AvStartPositionSaved = true;
			}		
			
			Vector3 endPosition = destination.transform.position;
			endPosition.y = _AvStartPosition.y;
			
			Vector3 toEnd = endPosition - _AvStartPosition;
			scr_GOList.Instance.GetCurrentAvatarScript().tr.forward = toEnd;
			
			// Walk time is distance divided by walkSpeed, so 6 units at 3 units per second takes 2
			// s. walkSpeed must be above zero. A zero distance skips the loop entirely.
			float timeToReach = toEnd.magnitude / walkSpeed;
			float startTime = Time.time;

			while (Time.time < startTime + timeToReach)
			{
				// t rises from 0 on scaled game time, and the loop exits before t reaches 1. That
				// is why the position is snapped to endPosition afterwards.
				float t = (Time.time - startTime) / timeToReach;
				scr_GOList.Instance.GetCurrentAvatarScript().ChangeAnimationState(avatarAnimationStateEnum.FrontRun);
				scr_GOList.Instance.GetCurrentAvatarScript().tr.position = Vector3.Lerp(_AvStartPosition, endPosition, t);
				yield return null;
			}
			
			scr_GOList.Instance.GetCurrentAvatarScript().tr.position = endPosition;
			
			scr_GOList.Instance.GetCurrentAvatarScript().SetOnMoveEvent(false);
			scr_GOList.Instance.GetCurrentAvatarScript().PauseControls(true);
			

			scr_GOList.Instance.GetCurrentAvatarScript().ChangeAnimationState(avatarAnimationStateEnum.Idle);
			
			// This wait uses scaled time, unlike the unscaled waits in Start and SetAvatar.
			yield return new WaitForSeconds(delayUponReachingEndPos);
			
			
			if (_DebugMode)
			{
				scr_GOList.Instance.GetCurrentAvatarScript().SetOnMoveEvent(false);
				yield return StartCoroutine(scr_GOList.Instance.GetCurrentAvatarScript().EndDemoTeleportCo());
				camEvent.StopCamEvent();
			
				yield return null;
				
				scr_GOList.Instance.GetCurrentAvatarScript().gameObject.SetActive(true);
				
				scr_GOList.Instance.GetCurrentAvatarScript().tr.position = _AvStartPosition;
				scr_GOList.Instance.GetCurrentAvatarScript().ChangeAnimationState(avatarAnimationStateEnum.Reset);
				
				scr_GOList.Instance.GetCameraScript().SetForInGame();
				disappearFx.SetActive(false);
				
				npcAnimator.Play("Idle", 0, 0);
				
				yield return null;
				
				SetupNpc();
				
				StartCoroutine(npcAnimIn());
				StartCoroutine(TalkCo());
				
				doorAnimator.Play("Playthrough_End", 0, 0);
				
				yield return new WaitForSeconds(4f);
				
				_Triggered = false;
				
				StartEnd();
				
				yield break;
			}
			
			scr_GOList.Instance.GetCurrentAvatarScript().SetOnMoveEvent(false);
			
			// Hands control to the avatar's end-lobby teleport and removes the subtitle panel.
			// Only offensive input is un-suspended; the other suspends set by SetAvatar stay in
			// place.
			scr_GOList.Instance.GetCurrentAvatarScript().StartEndLobbyTeleport(true);
			
			scr_PanelManager.Instance.DeletePanel("NPCSubs", true);
			
			scr_UserInput.Instance.SetOffensiveSuspend(false);
		}

		/// <summary>
		/// After talkStartDelay, this fetches one cinematic line. The subtitle is given the line's
		/// duration plus subtitlesAdditionalTime and the line's audio is played. The panel is
		/// deleted after the line's duration in avatar time.
		/// </summary>
		IEnumerator TalkCo()
		{
			yield return new WaitForSeconds(talkStartDelay);
			
			CinematicText talk = scr_CinematicManager.Instance.GetText();

			float talkTime = talk.duration;
			
			scr_SubtitlesManager subtitleManager = scr_PanelManager.Instance.AddPanel("NPCSubs", true).GetComponent<scr_SubtitlesManager>();				
			subtitleManager.StartSingleLine(talk.name, talk.duration + scr_CinematicManager.Instance.subtitlesAdditionalTime);
			
			LoF_AudioUtilities.PlaySFX(talk.audioItem);
			
			yield return Utils.WaitForSecondsAvatarTime(talkTime);
			
			scr_PanelManager.Instance.DeletePanel("NPCSubs", true);
		}
		
		/// <summary>
		/// Reparents the NPC under the current character's anchor with an identity local transform,
		/// so the NPC takes the anchor's exact placement. Only the fx object for the current
		/// character is switched on, and null fx fields are skipped.
		/// </summary>
		void SetupNpc()
		{
			npc.SetActive(true);
			
			npc.transform.parent = GetTransformForNpc();
			npc.transform.localPosition = Vector3.zero;
			npc.transform.localRotation = Quaternion.identity;
			npc.transform.localScale = Vector3.one;

			CharacterEnum currentChar = scr_GOList.Instance.currentCharacter;
			
			if (npcAeonFx)
			{
				npcAeonFx.SetActive(currentChar == CharacterEnum.Aeon);
			}
			
			if (npcBigMoFx)
			{
				npcBigMoFx.SetActive(currentChar == CharacterEnum.BigMo);
			}

			if (npcMukaiFx)
			{
				npcMukaiFx.SetActive(currentChar == CharacterEnum.Mukai);
			}
			
			if (npcRasimovFx)
			{
				npcRasimovFx.SetActive(currentChar == CharacterEnum.Rasimov);
			}
		}

		/// <summary>
		/// After the character's disappear delay, this plays the vanish sound. It moves disappearFx
		/// out of the npc's hierarchy and under this object before turning it on, and only then
		/// deactivates the npc.
		/// </summary>
		IEnumerator npcDisappearIn()
		{
			float delay = GetDisapearDelay();
			
			yield return new WaitForSeconds(delay);
			
			LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.gameplayStateSFX.cutscene_exitTower_vanish);
			
			disappearFx.transform.parent = transform;
			disappearFx.SetActive(true);   
			
			npc.SetActive(false);
		}

		/// <summary>
		/// The animator trigger is the current CharacterEnum value as text, so the NPC animator
		/// needs one trigger per character name.
		/// </summary>
		IEnumerator npcAnimIn()
		{            
			float delay = GetAnimDelay();
			
			yield return new WaitForSeconds(delay);
			
			npcAnimator.SetTrigger(scr_GOList.Instance.currentCharacter.ToString());
		}
		
		/// <summary>
		/// This selector and the two below map Aeon, BigMo and Mukai to their own fields and every
		/// other character value to the Rasimov field.
		/// </summary>
		float GetAnimDelay()
		{
			CharacterEnum currentChar = scr_GOList.Instance.currentCharacter;
			
			return (
				currentChar == CharacterEnum.Aeon ?
					aeonAnimDelay :
						currentChar == CharacterEnum.BigMo ?
							bigMoAnimDelay :
							    currentChar == CharacterEnum.Mukai ?
							    	mukaiAnimDelay :
							    	    rasimovAnimDelay
			);
		}
		
		float GetDisapearDelay()
		{
			CharacterEnum currentChar = scr_GOList.Instance.currentCharacter;
				
			return (
				currentChar == CharacterEnum.Aeon ?
					aeonDisappearDelay :
						currentChar == CharacterEnum.BigMo ?
							bigMoDisappearDelay :
							    currentChar == CharacterEnum.Mukai ?
							    	mukaiDisappearDelay :
							    	    rasimovDisappearDelay
			);
		}
		
		Transform GetTransformForNpc()
		{
			CharacterEnum currentChar = scr_GOList.Instance.currentCharacter;
			
			return (
				currentChar == CharacterEnum.Aeon ?
					aeonNpcPosition :
						currentChar == CharacterEnum.BigMo ?
							bigMoNpcPosition :
							    currentChar == CharacterEnum.Mukai ?
							    	mukaiNpcPosition :
							    	    rasimovNpcPosition
			);
		}
		
		IEnumerator CamPath()
		{
			scr_GOList.Instance.GetCameraScript().CameraState = camStateEnum.onCutScene;
			
			camPath.Play("Start");
			camPath2.Play("Start");
			secondCamPath.transform.position = scr_GOList.Instance.GetCameraScript().transform.position;
			
			float startTime = Time.time;
			float endTime = Time.time + smoothDelay;
			
			//Smooth between paths
			while (Time.time < endTime)
			{
				float t = (Time.time - startTime) / smoothDelay;
				
				scr_GOList.Instance.GetCameraScript().transform.position = Vector3.Lerp(camPath2Dummy.position, camPathDummy.position, t);
				
				yield return null;
			}
			
			//On main path
			while (true)
			{				
				scr_GOList.Instance.GetCameraScript().transform.position = camPathDummy.position;
				
				yield return null;
			}
		}
		
		IEnumerator CamLook()
		{			
			float startTime = Time.time;
			float endTime = Time.time + smoothDelay;
			
			Vector3 currentForward = scr_GOList.Instance.GetCameraScript().transform.forward;
			Vector3 goalForward = Vector3.forward;
			
			//Smooth orientation
			while (Time.time < endTime)
			{
				float t = (Time.time - startTime) / smoothDelay;
				
				scr_GOList.Instance.GetCameraScript().transform.forward = Vector3.Lerp(currentForward, goalForward, MyExtensions.Get(CurveType.SmoothLinear, t));
				
				yield return null;
			}
		}
		
		void CamEvent()
		{
			camEvent.StartCamEvent();
			
			scr_PanelManager.Instance.OnCameraEvent = false;
		}
	}
