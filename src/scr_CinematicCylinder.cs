using System;
using System.Collections;
using System.Collections.Generic;
using LoF;
using Rewired;
using UnityEngine;
using MyExtensions = LoF.MyExtensions;

/// <summary>
/// Boss pillar: the player holds position inside it to fill a bar, then it runs the end-of-level
/// scene. currentState moves roughly in enum order, and Skip only acts in Start, Conversation and
/// Ending.
/// </summary>
public class scr_CinematicCylinder : MonoBehaviour
{
	/// <summary>
	/// Order follows the scene's flow. SoundLoop depends on Spawning and Trigger, and StartLiftUp
	/// waits for Ended.
	/// </summary>
	public enum State
	{
		Hidden,
		Spawning,
		Trigger,
		Start,
		Conversation,
		Ending,
		Ended
	}

	[Header("Spawn")]
	public scr_CinematicCylinder.State currentState;
	public float spotStartSize = 180f;
	public float spotFinalSize = 18f;
	public float lightFadeOutDuration;
	public float lightFadeInDuration;
	public CurveType lightFadeInCurve = CurveType.Squared;
	public float untriggerableDelay;
	public float waveSoundDelay;
	public float spotLightIntensity = 0.6f;
	public bool loopInsteadOfEnd;
	public GameObject zone;
	public ParticleSystem particles;
	public List<Light> spotLights;
	[Header("Trigger")]
	public GameObject triggeringBarPrefab;
	public float triggeringBarHeight;
	public float triggeringBarSize;
	private GameObject _TriggeringBar;
	public float triggerDuration;
	public float triggerRange;
	private bool _Triggering;
	private float _TriggerTimer;
	public float avatarWalkSpeed;
	[Header("Start")]
	public scr_CameraEvent zoomCamEvent;
	public GameObject npc;
	public float delayBeforeConversation;
	public float npcFadeInDelay;
	public float npcFadeInDuration;
	public float cinematicBarDelay;
	public float cinematicBarDuration;
	public float screenHeightPercent;
	[Header("Conversation")]
	public Animator animator;
	public scr_CameraEvent conversationCamEvent;
	public float delayStartTalking;
	public float delayBetweenTalkEndAndEnding;
	[Header("Ending")]
	public GameObject fx;
	public float matChangeFxDelay = 4f;
	public float matChangeDelay;
	public Material newAvatarMat;
	public GameObject matChangeFx;
	public float stopAnimDelay = 0.6f;
	public Transform fxStartPos;
	public Transform fxEndPos;
	public float fxSpawnDelay;
	public float fxSpawnDuration;
	public float fxPathDuration;
	public scr_CameraEvent endCamEvent;
	public float delayBeforeEndCamEvent;
	public float avatarAnimationDelay;
	public float avatarFinalHeight;
	public float avatarLiftUpDelay;
	public float avatarLiftUpDuration;
	public Color whiteScreenColor;
	public float whiteScreenDelay;
	public float whiteScreenDuration;
	[Header("Skip")]
	private bool _ConversationStarted;
	private bool _CanSkip;
	public float skipDelay;
	private bool _SecondStart;

	public scr_EnemyManager manager { get; set; }
	public scr_Room room { get; set; }

	private CinematicText _Talk;
	private bool _AudioStarted;

	private void Awake()
	{
		zone.SetActive(false);
		fx.transform.position = fxStartPos.position;
		fx.SetActive(false);
		npc.SetActive(false);
		particles.gameObject.SetActive(false);
		spotLights.ForEach(l => l.gameObject.SetActive(false));
		// Cached here so LightFadeOutCo can dim this room's lights. StartLoop calls Awake again to
		// re-hide everything before respawning.
		room = scr_GOList.Instance.GetCurrentRoomScript();
	}

	private void Start()
	{
		// With no manager assigned the pillar appears right away. Otherwise something else must
		// call Spawn.
		if (!manager)
			Spawn();
	}

	private void Update()
	{
		if (currentState == State.Trigger)
			UpdateTrigger();

		Player player = ReInput.players.GetPlayer(0);
		// This only starts SkipCo, which still needs the key, the button or the skip panel held
		// for skipDelay and _CanSkip set before anything is skipped.
		if (Input.GetKeyDown(KeyCode.Escape) || player.GetButtonDown(scr_UserInput.Instance.GetActionNameFromType(ActionType.MenuCancel)) || scr_HoldToSkip.shouldSkip)
			StartCoroutine(SkipCo());
	}

	private void OnDisable()
	{
		// Restores the cinematic bars so they don't stay narrowed after this object goes away.
		scr_PanelManager.Instance.cinematic.ResetSize();
	}

	public void Spawn()
	{
		// Guards against a second Spawn while already spawning, which would double the coroutines
		// and the off-screen indicator.
		if (currentState == State.Spawning)
			return;

		//we are retrying the level
		_SecondStart = scr_GOList.Instance.GetCurrentRoomScript().myConfig.visited;
		
		currentState = State.Spawning;
		scr_OffScreen_Indicator_Manager.Instance.Add(IndicatorsTypeEnum.BossRune, gameObject);
		
		// Keeps pulsing while Spawning or Trigger. It stops at the first wave boundary after the
		// state leaves those two.
		StartCoroutine(SoundLoop());
		
		LoF_AudioManager.Instance.StopAllMusic();
		
		zone.SetActive(true);
		particles.gameObject.SetActive(true);
		particles.Play(true);
		StartCoroutine(SpawnCo());
		StartCoroutine(LightFadeInCo());
		StartCoroutine(LightFadeOutCo());
	}

	private IEnumerator SoundLoop()
	{
		LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.loots.lootBossRuneLoop, false);

		float timer = 0;
		// One wave every waveSoundDelay seconds of plain time. With 2 it plays at about 0 s, 2 s
		// and 4 s.
		while (currentState == State.Spawning || currentState == State.Trigger)
		{
			LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.loots.lootBossRuneWave, false);

			do
			{
				yield return null;
				timer += Time.deltaTime;
			} while (timer < waveSoundDelay);

			timer = 0;
		}
	}
	
	private IEnumerator SpawnCo()
	{
		// The bar cannot start filling until the pillar has shown for untriggerableDelay in avatar
		// time.
		yield return Utils.WaitForSecondsAvatarTime(untriggerableDelay);
		currentState = State.Trigger;
	}

	private IEnumerator LightFadeInCo()
	{
		// On a retry t starts at 0.99, so the fade completes on the next frame instead of
		// replaying.
		float t = _SecondStart ? 0.99f : 0;
		// Progress per second. A duration of 2 gives 0.5.
		float step = 1 / lightFadeInDuration;
		float intensityGoal = spotLightIntensity;
		// One spotlight per level, 1-based. Level 1 uses index 0, and levels past the list reuse
		// the last light.
		Light spotLight = spotLights[Mathf.Min(scr_GameManager.levelIndex - 1,spotLights.Count-1)];
		spotLight.intensity = 0;
		spotLight.gameObject.SetActive(true);

		while (t < 1)
		{
			yield return null;
			t += step * Time.deltaTime * scr_GOList.Instance.GetCurrentAvatarScript().GetReverseTimeRatio();
			spotLight.intensity = Mathf.Lerp(0, intensityGoal, lightFadeInCurve.Get(t));
			spotLight.cookieSize = Mathf.Lerp(spotStartSize, spotFinalSize, lightFadeInCurve.Get(t));
		}
	}

	private IEnumerator LightFadeOutCo()
	{
		// Without a room the room lights keep their intensity. The spotlight still fades in.
		if (!room)
			yield break;

		List<Light> lights = room.lights;
		List<float> intensities = new List<float>();
		for (int i = 0; i < lights.Count; i++)
		{
			lights[i].shadows = LightShadows.None;
			intensities.Add(lights[i].intensity);
		}

		float t = _SecondStart ? 0.99f : 0;
		float step = 1 / lightFadeOutDuration;
		while (t < 1)
		{
			yield return null;
			t += step * Time.deltaTime * scr_GOList.Instance.GetCurrentAvatarScript().GetReverseTimeRatio();
			for (int i = 0; i < lights.Count; i++)
				lights[i].intensity = Mathf.Lerp(intensities[i], intensities[i] * .1f, t);
		}
	}

	private void UpdateTrigger()
	{
		// While TriggerCo runs it owns the distance check, so Update must not start a second one.
		if (_Triggering)
			return;

		scr_Avatar avatar = scr_GOList.Instance.GetCurrentAvatarScript();
		// A dead or hard-to-kill avatar cannot start filling the bar.
		if (avatar.GetDeath() || avatar.isInHardToKillMode)
			return;

		// Squared horizontal distance, so height differences are ignored and no square root is
		// needed.
		float dist = scr_GOList.Instance.GetCurrentAvatarScript().tr.XZSqrMagnitudeWith(base.transform.position);
		if (dist <= triggerRange * triggerRange)
		{
			// The end button stays disabled while the player is standing in the pillar.
			scr_GOList.Instance.GetCurrentRoomScript().UnactivateEndbutton(false);
			scr_GOList.Instance.GetCurrentRoomScript().IsTriggeringCinematicCylinder = true;
			StartCoroutine(TriggerCo());
		}
	}

	private IEnumerator TriggerCo()
	{
		_Triggering = true;
		
		// The bar is created once and reused on every later entry.
		if (_TriggeringBar)
			_TriggeringBar.SetActive(true);
		else
		{
			_TriggeringBar = Instantiate(triggeringBarPrefab, transform.position + Vector3.up * triggeringBarHeight, Quaternion.identity) as GameObject;
			_TriggeringBar.transform.parent = transform;
		}
		particles.Stop(true);
		
		scr_HealthBar_V2 bar = _TriggeringBar.GetComponentInChildren<scr_HealthBar_V2>();
		// The bar shows the remaining fraction. With triggerDuration 3 and a timer of 1 it shows
		// about 0.67.
		bar.SetBar(Mathf.Clamp01((triggerDuration - _TriggerTimer) / triggerDuration));
		bar.transform.localScale = Vector3.one * triggeringBarSize;

		scr_Avatar avatar = scr_GOList.Instance.GetCurrentAvatarScript();
		// Invincible only while inside. This is removed below when the player walks out before the
		// bar fills.
		avatar.AddInvincibility(LoF.invincibility.Cinematic);
		// Leaving the range, dying or entering hard-to-kill mode ends the loop without starting
		// the scene.
		while ((base.transform.position - avatar.tr.position).XZSqrMagnitude() <= triggerRange * triggerRange)
		{
			if (avatar.GetDeath() || avatar.isInHardToKillMode)
				break;

			if (_TriggerTimer < triggerDuration)
			{
				_TriggerTimer += Time.deltaTime * scr_GOList.Instance.GetCurrentAvatarScript().GetReverseTimeRatio();
				bar.SetBar(Mathf.Clamp01((triggerDuration - _TriggerTimer) / triggerDuration));
				yield return new WaitForEndOfFrame();
			}

			//start cinematic
			else
			{
				// Reset so a looping pillar starts empty on its next run.
				_TriggerTimer = 0;
				_TriggeringBar.SetActive(false);
				_Triggering = false;
				_TriggerTimer = 0;

				//old rune sfx
				LoF_AudioUtilities.StopSFX(LoF_AudioManager.Instance.loots.lootBossRuneLoop, false);

				//new rune sfx
				LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.gameplayStateSFX.cutscene_LevelEnd_Start, false);

				StartCoroutine(PlaceAvatarCo());
				avatar.tr.RotateToward(npc.transform.position);
				avatar.ResetPowers();
				avatar.PauseControls(true,false);
				avatar.AddInvincibility(LoF.invincibility.Meta);
				avatar.StopPeskyPowerForNow();
				// Level 6 keeps its current music and combat state.
				if (scr_GameManager.levelIndex != 6)
				{
					LoF_AudioUtilities.ChangeCombatStatusParametersValue(0);
					LoF_AudioManager.Instance.SetBossFight(false);
					LoF_AudioManager.Instance.Play_Music();
				}

				_Talk = scr_CinematicManager.Instance.GetText();
				// The boss-rune loot is only reported when the pillar actually ends the level.
				if (!loopInsteadOfEnd)
					scr_ResourceManager.Instance.currentLevel.OnBossRuneLoot();
				StartCinematic();
				yield break;
			}
		}
		avatar.RemoveInvincibility(LoF.invincibility.Cinematic);
		scr_GOList.Instance.GetCurrentRoomScript().ActivateEndButton();
		scr_GOList.Instance.GetCurrentRoomScript().IsTriggeringCinematicCylinder = false;
		_Triggering = false;
		// Progress drains back at the same rate it filled. Re-entering starts a new TriggerCo,
		// which sets _Triggering, and this drain then stops so only one coroutine drives the bar.
		while (_TriggerTimer > 0)
		{
			if (_Triggering)
				yield break;
			
			_TriggerTimer -= Time.deltaTime * scr_GOList.Instance.GetCurrentAvatarScript().GetReverseTimeRatio();
			bar.SetBar(Mathf.Clamp01((triggerDuration - _TriggerTimer) / triggerDuration));
			yield return new WaitForEndOfFrame();
		}
		// Particles come back only once the bar is fully empty.
		particles.Play(true);
		_TriggerTimer = 0;
		_TriggeringBar.SetActive(false);
	}

	private IEnumerator PlaceAvatarCo()
	{
		scr_PowerInfoManager.instance.attack.drone.SetNeededDrone(scr_GOList.Instance.GetCurrentAvatarScript(), 0);
		
		if(scr_GOList.Instance.currentCharacter == CharacterEnum.Mukai)
			((scr_Avatar_Mukai)scr_GOList.Instance.GetCurrentAvatarScript ()).attackSpirit.SetActive (false);
		
		// Level 6 does not walk the avatar to the centre, because StartCinematic sends it straight
		// to the teleport.
		if (scr_GameManager.levelIndex == 6)
			yield break;

		Vector3 startPos = scr_GOList.Instance.GetCurrentAvatarScript().tr.position;
		Vector3 endPosition = transform.position;
		// The walk stays at the avatar's own height, so only horizontal position changes.
		endPosition.y = startPos.y;

		Vector3 toEnd = endPosition - startPos;
		// Distance 3 at speed 6 gives 0.5 s, so the step is 2 per second.
		float timeToReach = toEnd.magnitude / avatarWalkSpeed;
		float step = 1.0f / timeToReach;
		float t = 0;
		Vector3 toLook = npc.transform.position - scr_GOList.Instance.GetCurrentAvatarScript().tr.position;
		toLook.y = 0;
		scr_GOList.Instance.GetCurrentAvatarScript().tr.forward = toLook;

		// Under 0.066 s of walking, about four frames at 60 fps, the avatar snaps into place
		// instead of playing a run.
		if (timeToReach <= .066f)
		{
			scr_GOList.Instance.GetCurrentAvatarScript().tr.position = endPosition;
			toLook = npc.transform.position - scr_GOList.Instance.GetCurrentAvatarScript().tr.position;
			toLook.y = 0;
			scr_GOList.Instance.GetCurrentAvatarScript().tr.forward = toLook;
			scr_GOList.Instance.GetCurrentAvatarScript().SetOnMoveEvent(false);
			scr_GOList.Instance.GetCurrentAvatarScript().PauseControls(true,false);
			scr_GOList.Instance.GetCurrentAvatarScript().ChangeAnimationState(avatarAnimationStateEnum.Idle, false);
			yield break;
		}

		float avatarAngle = scr_GOList.Instance.GetCurrentAvatarScript().GetAnimationDirection(npc.transform.position - scr_GOList.Instance.GetCurrentAvatarScript().tr.position);
		scr_GOList.Instance.GetCurrentAvatarScript().animator.Play("Run_Front",0,0);
		scr_GOList.Instance.GetCurrentAvatarScript().SetMoveAnimationDirection(false,avatarAngle);
		while (t < 1)
		{
			t += Time.deltaTime * step;
			scr_GOList.Instance.GetCurrentAvatarScript().tr.position = Vector3.Lerp(startPos, endPosition, t);
			toLook = npc.transform.position - scr_GOList.Instance.GetCurrentAvatarScript().tr.position;
			toLook.y = 0;
			scr_GOList.Instance.GetCurrentAvatarScript().tr.forward = toLook;
			scr_GOList.Instance.GetCurrentAvatarScript().SetMoveAnimationDirection(false,avatarAngle);
			yield return null;	
		}
		scr_GOList.Instance.GetCurrentAvatarScript().tr.position = endPosition;
		scr_GOList.Instance.GetCurrentAvatarScript().SetOnMoveEvent(false);
		scr_GOList.Instance.GetCurrentAvatarScript().PauseControls(true,true);
		scr_GOList.Instance.GetCurrentAvatarScript().ChangeAnimationState(avatarAnimationStateEnum.Idle, false);
	}

	/// <summary>
	/// _CanSkip is set before any branch, so every path taken below can be skipped from here on.
	/// </summary>
	private void StartCinematic()
	{
		_CanSkip = true;
		zone.SetActive(false); //no more extraction/end
		// Level 6 bypasses the talk and uses the avatar's teleport ending.
		if (scr_GameManager.levelIndex == 6)
		{
			SkipToEnding();
			return;
		}
		
		if (scr_GameManager.Instance.buildType == buildTypeEnum.Demo)
		{
			scr_OffScreen_Indicator_Manager.Instance.Remove(IndicatorsTypeEnum.BossRune,base.gameObject);
			scr_OffScreen_Indicator_Manager.Instance.HideAll();
			StartCoroutine(SkipToEndingWithSkills());
		}
		else
		{
			currentState = State.Start;
			scr_OffScreen_Indicator_Manager.Instance.Remove(IndicatorsTypeEnum.BossRune,base.gameObject);
			scr_OffScreen_Indicator_Manager.Instance.HideAll();
			zoomCamEvent.StartCamEvent();
			StartCoroutine(SpawnNpcCo());
			StartCoroutine(SetCinematicBarsCo());
			StartCoroutine(StartConversationIn());
		}
	}

	private IEnumerator SpawnNpcCo()
	{
		yield return Utils.WaitForSecondsAvatarTime(npcFadeInDelay);
		//fadeIn
		npc.SetActive(true);
	}

	private IEnumerator SetCinematicBarsCo()
	{
		yield return Utils.WaitForSecondsAvatarTime(cinematicBarDelay);
		scr_PanelManager.Instance.cinematic.SetNewSize(screenHeightPercent,cinematicBarDuration,CurveType.SmoothLinear);
		yield return Utils.WaitForSecondsAvatarTime(cinematicBarDuration);
		// The skip prompt appears only after the bars finish resizing.
		scr_PanelManager.Instance.AddPanel("PressToSkip");
	}

	private IEnumerator StartConversationIn()
	{
		// This delay and the other cinematic delays all count from StartCinematic.
		yield return Utils.WaitForSecondsAvatarTime(delayBeforeConversation);
		currentState = State.Conversation;
		zoomCamEvent.StopCamEvent();
		conversationCamEvent.StartCamEvent();
		yield return Utils.WaitForSecondsAvatarTime(delayStartTalking);
		StartCoroutine(TalkCo());
	}

	private IEnumerator TalkCo()
	{
		float talkTime = _Talk.duration;
		if (!animator)
			animator = npc.GetComponentInChildren<Animator>();
		// The ending starts before the line finishes. A 5.75 s line with a delay of 1 starts the
		// ending at 4.75 s.
		StartCoroutine(StartEndIn(talkTime - delayBetweenTalkEndAndEnding));
		animator.speed = 1;

		scr_SubtitlesManager subtitleManager = (scr_PanelManager.Instance.AddPanel("NPCSubs")).GetComponent<scr_SubtitlesManager>();
		// Subtitles stay up subtitlesAdditionalTime longer than the voice line.
		subtitleManager.StartSingleLine(_Talk.name,_Talk.duration + scr_CinematicManager.Instance.subtitlesAdditionalTime);
		
		StartSound();
		
		yield return Utils.WaitForSecondsAvatarTime(talkTime);
		scr_PanelManager.Instance.DeletePanel("NPCSubs");
	}
	
	private void StartSound()
	{
		// Prevents the line from replaying. StartLoop clears the flag for the next run.
		if (_AudioStarted)
			return;

		_AudioStarted = true;

		// Fallback in case StartSound runs before TriggerCo has picked a text.
		if (_Talk == null)
			_Talk = scr_CinematicManager.Instance.GetText();
		
		_Talk.audioItem.playWithMemories = true;
		LoF_AudioUtilities.PlaySFX(_Talk.audioItem, false);
	}

	private void StopSound()
	{
		if (!_AudioStarted)
			return;

		if (_Talk != null)
			LoF_AudioUtilities.StopSFX(_Talk.audioItem, false);
	}

	private IEnumerator StartEndIn(float delay)
	{
		yield return Utils.WaitForSecondsAvatarTime(delay);
		StartEnding();
	}

	private IEnumerator StopAnim()
	{
		yield return Utils.WaitForSecondsAvatarTime(stopAnimDelay);

		animator.SetTrigger("ShutUp");
	}

	private IEnumerator SpawnFxCo()
	{
		yield return Utils.WaitForSecondsAvatarTime(fxSpawnDelay);
		
		LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.gameplayStateSFX.cutscene_LevelEnd_End, false);
		
		fx.SetActive(true);
		fx.transform.position = fxStartPos.position;
		float t = 0;
		float step = 1 / fxPathDuration;
		// t starts below zero by fxSpawnDuration over fxPathDuration, in avatar time. Values of 1
		// and 2 start it at -0.5, so reaching 1 takes spawn plus path time.
		t -= fxSpawnDuration * scr_GOList.Instance.GetCurrentAvatarScript().GetReverseTimeRatio() * step;
		while (t < 1)
		{
			yield return null;
			t += Time.deltaTime * scr_GOList.Instance.GetCurrentAvatarScript().GetReverseTimeRatio() * step;
			fx.transform.position = Vector3.Lerp(fxStartPos.position, fxEndPos.position, CurveType.SmoothLinear.Get(t));
		}
	}

	private IEnumerator StartEndCam()
	{
		yield return Utils.WaitForSecondsAvatarTime(delayBeforeEndCamEvent);
		currentState = State.Ending;
		conversationCamEvent.StopCamEvent();
		endCamEvent.StartCamEvent();
	}

	private IEnumerator StartLiftAnimationCo()
	{
		yield return Utils.WaitForSecondsAvatarTime(avatarAnimationDelay);
		scr_GOList.Instance.GetCurrentAvatarScript().ChangeAnimationState(avatarAnimationStateEnum.LootBossRune, false);
	}

	private IEnumerator StartLiftUp()
	{
		yield return Utils.WaitForSecondsAvatarTime(avatarLiftUpDelay);
		scr_GOList.Instance.GetCurrentAvatarScript().SetGrounded(false);

		float t = 0;
		float step = 1 / avatarLiftUpDuration;
		Vector3 pos = scr_GOList.Instance.GetCurrentAvatarScript().tr.position;
		float startHeight = pos.y;

		while (t < 1)
		{
			yield return null;
			t += Time.deltaTime * scr_GOList.Instance.GetCurrentAvatarScript().GetReverseTimeRatio() * step;
			pos.y = Mathf.Lerp(startHeight, avatarFinalHeight, CurveType.SmoothEnd.Get(t));
			scr_GOList.Instance.GetCurrentAvatarScript().SetGrounded(false);
			scr_GOList.Instance.GetCurrentAvatarScript().tr.position = pos;
		}

		// Height and airborne state are reapplied every frame until Ended, so nothing else pulls
		// the avatar back down during the fade.
		while(currentState != State.Ended)
		{
			scr_GOList.Instance.GetCurrentAvatarScript().SetGrounded(false);
			scr_GOList.Instance.GetCurrentAvatarScript().tr.position = pos;
			yield return null;
		}
		scr_GOList.Instance.GetCurrentAvatarScript().SetGrounded(true);
	}

	private void SkipToEnding()
	{
		currentState = State.Ending;
		scr_GameManager.Instance.StartCoroutine(scr_GOList.Instance.GetCurrentAvatarScript().EndLevel6TeleportCo());
	}
	
	private IEnumerator SkipToEndingWithSkills()
	{
		currentState = State.Ending;
		// The fade waits until the demo teleport coroutine finishes.
		yield return  scr_GameManager.Instance.StartCoroutine(scr_GOList.Instance.GetCurrentAvatarScript().EndDemoTeleportCo());
		scr_GameManager.Instance.StartCoroutine(StartFadeAndPopPanel(true));
	}
	
	/// <summary>
	/// All of these start at once, and each one waits out its own delay from this moment.
	/// </summary>
	private void StartEnding()
	{
		StartCoroutine(StartLiftAnimationCo());
		StartCoroutine(StartLiftUp());
		StartCoroutine(StartEndCam());
		StartCoroutine(SpawnFxCo());
		StartCoroutine(StopAnim());
		StartCoroutine(ChangeAvMatCo());
		StartCoroutine(SpawnMatChangeFxCo());

		if (loopInsteadOfEnd)
			StartCoroutine(StartLoop());
		else
			StartCoroutine(StartFadeAndPopPanel());
	}

	private IEnumerator ChangeAvMatCo()
	{
		yield return Utils.WaitForSecondsAvatarTime(matChangeDelay);
		scr_GOList.Instance.GetCurrentAvatarScript().AddBaseMaterial(newAvatarMat, 0);
	}
	
	private IEnumerator SpawnMatChangeFxCo()
	{
		yield return Utils.WaitForSecondsAvatarTime(matChangeFxDelay);
		if(matChangeFx != null)
			matChangeFx.SetActive(true);
	}

	private IEnumerator StartLoop()
	{
		yield return Utils.WaitForSecondsAvatarTime(whiteScreenDelay);
		scr_PanelManager.Instance.SetBlackScreenColor(whiteScreenColor);
		scr_PanelManager.Instance.EnableBlackScreen(true, 1.0f / whiteScreenDuration);
		// Plain scaled time here, not avatar time, matching the fade rate given above.
		yield return new WaitForSeconds(whiteScreenDuration);
		scr_PanelManager.Instance.cinematic.SetNewSize(1, 0.5f, CurveType.SmoothLinear);
		scr_PanelManager.Instance.EnableBlackScreen(false, 2f);
		scr_GOList.Instance.GetCurrentAvatarScript().ChangeAnimationState(avatarAnimationStateEnum.Reset, false);
		currentState = State.Ended;
		fx.transform.position = fxStartPos.position;
		fx.SetActive(false);
		npc.SetActive(false);
		endCamEvent.StopCamEvent();
		scr_GOList.Instance.GetCameraScript().CameraState = camStateEnum.inRoom;
		_AudioStarted = false;
		if (matChangeFx != null)
			matChangeFx.SetActive(false);
		//Reset art
		animator.SetTrigger("TriggerIdle");
		
		yield return new WaitForSeconds(1);
		// Awake is reused to hide everything again. Spawn passes its guard because the state is
		// now Ended.
		Awake();
		Spawn();
	}

	private IEnumerator StartFadeAndPopPanel(bool skipDelay = false)
	{
		if (!skipDelay)
			yield return Utils.WaitForSecondsAvatarTime(whiteScreenDelay);
		// Skipping is disabled once the white fade begins, so the panel or level end runs only
		// once.
		_CanSkip = false;
		scr_PanelManager.Instance.DeletePanel("PressToSkip");
		LoF_AudioUtilities.ChangeCombatStatusParametersValue(0);
		scr_PanelManager.Instance.SetBlackScreenColor(whiteScreenColor);
		scr_PanelManager.Instance.EnableBlackScreen(true, 1.0f / whiteScreenDuration);
		yield return new WaitForSeconds(whiteScreenDuration);
		// The last level is 3 on Easy and 6 on other difficulties.
		bool lastLevel = scr_GameManager.levelIndex == (scr_GameManager.Instance.difficulty == Difficulty.NoobMode?3:6);
		if(!lastLevel)
			scr_PanelManager.Instance.GetOrAddPanel("BossRuneFound");
		else
			FinishLevel();
		endCamEvent.StopCamEvent();
		
		currentState = State.Ended;
		fx.SetActive(false);
		npc.SetActive(false);
		scr_PanelManager.Instance.cinematic.SetNewSize(1, 0.5f, CurveType.SmoothLinear);
		scr_PanelManager.Instance.EnableBlackScreen(false, 2f);
		yield return new WaitForSeconds(0.5f);
	}
	
	public void FinishLevel()
	{
		// The counter only advances when it is behind levelIndex. A replayed level opens the end
		// button instead.
		if (scr_GameManager.bossRuneFound < scr_GameManager.levelIndex)
			scr_GameManager.bossRuneFound += 1; //loot boss rune and send to map
		else
			scr_GOList.Instance.currentActiveRoom.ActivateEndButton();

		scr_GOList.Instance.GetCurrentAvatarScript().PauseControls(false,false);
		scr_GOList.Instance.GetCurrentAvatarScript().RemoveInvincibility(invincibility.Meta);
		scr_ResourceManager.Instance.currentLevel.EndCurrentRoom();
		scr_PanelManager.Instance.StartCoroutine(scr_ResourceManager.Instance.currentLevel.EndingOnTableCo(1));
	}

	private IEnumerator SkipCo()
	{
		float delay = skipDelay;
		Player p = ReInput.players.GetPlayer(0);
		// The key, the button or the skip panel must stay held for skipDelay seconds. Releasing
		// it, or _CanSkip being cleared, cancels the skip.
		while (delay > 0)
		{
			delay -= Time.deltaTime;
			bool keyboardInput = Input.GetKey(KeyCode.Escape);
			bool gamepadInput = p.GetButton(scr_UserInput.Instance.GetActionNameFromType(ActionType.MenuCancel));
			if (!(keyboardInput || gamepadInput || scr_HoldToSkip.shouldSkip) || !_CanSkip)
				yield break;
			yield return null;
		}

		Skip();
	}

	public void Skip()
	{
		if (!_CanSkip)
			return;

		scr_PanelManager.Instance.DeletePanel("PressToSkip");

		switch (currentState)
		{
			case State.Hidden:
			case State.Spawning:
			case State.Trigger:
				break;
			case State.Start:
				// This stops only coroutines on this component. Ones started on scr_GameManager
				// keep running.
				StopAllCoroutines();
				StartCoroutine(StartFadeAndPopPanel(true));
				break;
			case State.Conversation:
				StopAllCoroutines();
				// TalkCo is stopped along with the rest, so its subtitle panel has to be removed
				// here.
				scr_PanelManager.Instance.DeletePanel("NPCSubs");
				StartCoroutine(StartFadeAndPopPanel(true));
				break;
			case State.Ending:
				StopAllCoroutines();
				scr_PanelManager.Instance.DeletePanel("NPCSubs");
				StartCoroutine(StartFadeAndPopPanel(true));
				break;
			case State.Ended:
				break;
		}

		// Runs in every state, and is a no-op when no voice line has started.
		StopSound();
	}

	private void SelfDestruct()
	{
		scr_PanelManager.Instance.DeletePanel("PressToSkip");
		Destroy(gameObject);
	}
}

[Serializable] public class AvatarText
{
	public List<LevelText> texts = new List<LevelText>();

	public LevelText this[int i]
	{
		get { return texts[i]; }
		set { texts[i] = value; }
	}
}

[Serializable] public class LevelText
{
	public List<CinematicText> texts = new List<CinematicText>();

	public CinematicText this[int i]
	{
		get { return texts[i]; }
		set { texts[i] = value; }
	}

	/// <summary>
	/// Lets a LevelText be used directly where a list of texts is expected.
	/// </summary>
	public static implicit operator List<CinematicText>(LevelText levelText)
	{
		return levelText.texts;
	}
}

[Serializable] public class CinematicText
{
	public LoF_AudioItem audioItem;
	public string name;
	public bool mainText;
	/// <summary>
	/// Seconds the line lasts. It also sets when the ending starts and how long subtitles stay.
	/// </summary>
	public float duration = 3;
}
