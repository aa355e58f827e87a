/*
 * Drives a camera that persists across scene loads. In each LateUpdate, while in the inRoom state,
 * it moves to a target point plus a fixed offset plus three offsets: an eased look-ahead offset, a
 * random shake from the strongest active CamShake, and a custom offset eased by a coroutine. The
 * target point is the current avatar's position while FollowAvatar is true. The preset methods
 * switch the camera state and reset offsets, shakes, the special light and post-effect settings,
 * and SetForInGame is what puts the camera into inRoom. The boss-look coroutines take over
 * TargetPos and Time.timeScale, then hand control back to following the avatar.
 */
#region Library

using System;
using System.Collections;
using System.Collections.Generic;
using LoF;
using UnityEngine;
using UnityEngine.UI;

#endregion

public class scr_CameraScript : MonoBehaviour
{
#region Properties

	/// <summary>
	/// Assigned in Awake from the Camera component on the same GameObject.
	/// </summary>
	public Camera      MyCamera    { get; set; }
	/// <summary>
	/// SetPosition moves the camera only while this is inRoom; SetForInGame sets inRoom and
	/// SetForTable sets onTable.
	/// </summary>
	public camStateEnum CameraState { get; set; }

	/// <summary>
	/// Active shakes. CalculateCamShakeOffset drops entries whose Intensity reads -1 and uses the
	/// strongest one left. SetForTable and SetForMenu replace this with an empty list.
	/// </summary>
	public List<CamShake> CamShakes { get; set; } 

	/// <summary>
	/// While true, SetPosition overwrites TargetPos with the avatar position every frame; the boss
	/// look sets it to false so that TargetPos can be animated instead.
	/// </summary>
	public bool FollowAvatar
	{
		get{ return this._FollowAvatar; }
		set{ this._FollowAvatar = value; }
	}

	public Vector3 TargetPos
	{
		get { return this._TargetPos; }
		set { this._TargetPos = value; }
	}

	#endregion

#region Fields I Don't Want To Show

	/// <summary>
	/// Base offset from the target point. It is added in SetPosition and SetForInGame, and
	/// subtracted when the special light is spawned so that the light sits on the target point.
	/// </summary>
	public Vector3 defaultInGameOffset;
	/// <summary>
	/// Euler angles in degrees. They are converted once in Awake, so a later change takes effect
	/// only after UpdateAngle.
	/// </summary>
	public Vector3 defaultInGameAngle;
	Quaternion _DefaultInGameAngle;

    public scr_Cursor cursor;

	public scr_CamShake standardShake;
	public scr_CamShake explosiveShake;
	public scr_CamShake shakeToTest;
	/// <summary>
	/// Set back to zero whenever no shakes remain.
	/// </summary>
	Vector3 _CamShakeOffset;

	Light _Level6Light;
	/// <summary>
	/// Passed to the cinematic bars when a boss look starts; the return phase resizes them to 1.
	/// </summary>
	public float cinematicBarsPercent = 0.66f;
	public float cinematicBarsSpawnTime = 1f;
	public GameObject level6Light;
	public GameObject forcedBlack;


	[Header("Weather Effects")]
	public GameObject weatherLevel1;
	public GameObject weatherLevel2;
	public GameObject weatherLevel3;
	public GameObject weatherLevel4;
	public GameObject weatherLevel5;
	public GameObject weatherLevel6;
	[Range(0f, 1f)]
	public float weatherChance;

	GameObject _CurrentWeather;


	[Header("Special Effects")]
	public GameObject bulletTimeTorus;
	public GameObject bulletTimeLowPerf;
	public GameObject bulletTimeHighPerf;
	/// <summary>
	/// Set in Start to the low- or high-performance object, depending on the performance manager.
	/// </summary>
	GameObject _BulletTimeFX;

	public GameObject hitGrayFX;
	public GameObject deathGrayFX;
	public GameObject deathBlackFX;
	public GameObject hardToKillGrayFX;

	public GameObject timeSlowFX;
	public Renderer timeSlowRenderer;
	public Color timeSlowColor;
	public string timeSlowColorName;
	public float timeSlowFadeOutDelay;
	public CurveType timeSlowFadeCurve;
	/// <summary>
	/// The running alpha fade. ActiveTimeSlowEffect stops it on every call, so a new call overrides
	/// a pending fade.
	/// </summary>
	Coroutine _TimeSlowFader;


	[Header("Disabling Effects")]
	public bool noWeather;
	public bool noPostEffect;
	public bool noBulletTime;
	public bool noTimeSlowFX;
	public bool noGreyHit;
	public bool noGreyDeath;
	public bool noBlackDeath;
	public bool noCamShake;

	[Header("Boss camera movement")]
	public float bossLookTimeRatio;
	public float bossLookDuration;
	/// <summary>
	/// When a second boss position is given, this duration is used for both legs instead of
	/// bossLookDuration.
	/// </summary>
	public float doubleBossLookDuration;
	public float bossReturnDuration;
	public AnimationCurve bossCameraMovement;
	public AnimationCurve returnCameraMovement;
	public AnimationCurve timeReturn;

	public scr_GrayingShader cinematicBlack;

	[Header("PC camera movement")]
	public bool followMouse;
	public float followMouseMinimumSpeed;
	public float followMouseSpeedMultiplicator;
	public float followMouseMaxOffset;
	public float followMouseMaxScreenPercentDist;
	public bool centerCameraOnPausedControls;

	[Header("Mobile camera movement")]
	public float basicAttackOffsetMinimumSpeed = 1f;
	public float basicAttackOffsetSpeed = 6f;
	public float basicAttackOffsetReturnSpeed = 0.2f;
	public float basicAttackMaxOffset = 1f;
	public float basicAttackOffTime = 0.3f;
	public float basicAttackSpeedupTime = 1f;
	/// <summary>
	/// When less distance than this remains to the target offset, the approach speed scales down
	/// linearly.
	/// </summary>
	public float basicAttackSmoothDistance = 0.7f;

#endregion

	/// <summary>
	/// Remembers whether the avatar was attacking or moving on the last frame, so the off timer
	/// starts only on the transition to idle.
	/// </summary>
	bool _BasicAttacking = false;
	float _BasicAttackOffTimer = 0f;
	/// <summary>
	/// Ramps between 0 and basicAttackSpeedupTime and sets how fast the look-ahead offset moves.
	/// </summary>
	float _BasicAttackSpeedTimer = 0f;
	bool _FollowAvatar = true;
	Vector3 _TargetPos = Vector3.zero;
	/// <summary>
	/// Written by the ReachOffset coroutine, and cleared by SetForInGame.
	/// </summary>
	Vector3 _CustomOffset = Vector3.zero;
	Vector3 _AvatarOffset = Vector3.zero;
	Vector3 _FinalOffset = Vector3.zero;
	bool _Quitting = false;
	Coroutine _reachOffsetCoroutine;

#region Post-Effects

	/// <summary>
	/// Cookie size of the spawned light when it was created; the light is rescaled from this value
	/// each frame.
	/// </summary>
	float _InitialSpecialLightCookieRadius;
	/// <summary>
	/// Multiplicative accumulator. SetSpecialLightIntensity multiplies into it during a frame, and
	/// FixSpecialLightIntensity clamps and applies it, then resets it to 1.
	/// </summary>
	float _LightIntensity = 1f;

	[System.Serializable]
	public class PostEffectOption
	{
		[Header("Post-Effect to use")]
		public bool motionBlur;
		public bool depthOfField;
		public bool antialiasing;
		public bool noiseAndGrain;
		public bool SSAO;
		public bool bloom;
		public bool globalFog;
		public bool toneMapping;
		public bool contrastEnhance;
		[Header("SSAO")]
		public float radius;
		public float occlusionIntensity;
		public int blur;
		public int downSampling;
		public float occlusionAttenuation;
		public float minZ;
		[Header("Bloom")]
		public float intensity;
		[Range(-0.05f, 4f)]
		public float Threshold;
		public Color RGBThreshold;
		[Range(1f, 4f)]
		public int BlurIterations;
		public float sampleDistance;
		[Header("BloomLensFlares")]
		public float lensFlareIntensity;
		[Range(0f, 4f)]
		public float lensFlareThreshold;
		public float lensFlareStretchWidth;
		public float lensFlareRotation;
		[Range(1f, 4f)]
		public int lensFlareBlurIteration;
		public float lensFlareSaturation;
		public Color lensFlareTintColor;
		[Header("Fog")]
		public Color fogColor;
		public bool distanceFog;
		public bool useRadialDistance;
		public bool heightFog;
		public float height;
		[Range(0.001f, 10f)]
		public float heightDensity;
		public float startDistance;
		[Header("Tone Mapping")]
		public float exposure;
		[Header("Contrast Enhance")]
		public float contrastIntensity;
		public float contrastTheshold;
		public float contrastBlurSpread;
		[Header("Noise And Grains")]
		public float intensityMultipler;
		public float general;
		public float blackBoost;
		public float whiteBoost;
		[Range(0f, 1f)]
		public float midGrayForBoost;
		public Color colorWeights;
		[Range(0f, 0.99f)]
		public float softness;
	}

	[Header("Level Specific Options")]
	[Header("Post-Effects")]
	public PostEffectOption effectTutorial;
	public PostEffectOption effectIntro;
	public PostEffectOption effectLobby;
	public PostEffectOption effectEnding;
	public PostEffectOption effectLevel1;
	public PostEffectOption effectLevel2;
	public PostEffectOption effectLevel3;
	public PostEffectOption effectLevel4;
	public PostEffectOption effectLevel5;
	public PostEffectOption effectLevel6;
	public PostEffectOption effectSpecialRoom;
	[HideInInspector]
	public PostEffectOption effectCustom;
	public bool useMotionBlurOnShadowWalk;

	PostEffectOption _CurrentSetting;

	bool _IOSPostEffectConfigured;

	Coroutine _VortexCo;

#endregion

	/// <summary>
	/// Returns the configured base offset unchanged; nothing is computed.
	/// </summary>
	public Vector3 GetVectorFromTarget()
	{
		return defaultInGameOffset;
	}

#region Classic Methods

	/// <summary>
	/// Creating CamShakes here lets ShakeCam and SetPosition run before Start.
	/// </summary>
	void Awake ()
	{
		DontDestroyOnLoad(this.gameObject);
		CamShakes = new List<CamShake>();
		_CamShakeOffset = new Vector3();
		this.MyCamera = this.GetComponent<Camera>();
		_DefaultInGameAngle = Quaternion.Euler(defaultInGameAngle);
	}

	void Start()
	{
		this.transform.localRotation = _DefaultInGameAngle;

		if (scr_PerformanceManager.instance.isLowPerformance)
			_BulletTimeFX = bulletTimeLowPerf;
		else
			_BulletTimeFX = bulletTimeHighPerf;

		if (!scr_PerformanceManager.instance.BehaveLikeIOS && this.noPostEffect)
			return;
	}

	private void OnApplicationQuit()
	{
		this._Quitting = true;
	}

	void OnDisable()
	{
		if(this._Quitting || (scr_GameManager.Instance && scr_GameManager.Instance.buildType == buildTypeEnum.Tester))
			return;

		Debug.Log("CameraScript is being disabled, should never happens");
		int[] crash = new int[1];
		crash[3] = 1;
	}

	void LateUpdate()
	{
		// With cheat mode on, the Insert key plays the test shake.
		if (scr_DevManager.Instance.cheatMode && Input.GetKeyDown(KeyCode.Insert))
			this.ShakeCam(shakeToTest);

		// Position is set first, then the special light's cookie size is applied with this frame's
		// accumulated intensity.
		SetPosition();
		FixSpecialLightIntensity();
	}

#endregion

	public void SetPosition()
	{
		if (this.CameraState != camStateEnum.inRoom)
			return;

		// Rebuilt from zero each frame. The look-ahead offset is updated first, then the shake and
		// the custom offset are added.
		_FinalOffset = Vector3.zero;
		CalculateBasicAttackOffset();
		_FinalOffset += _AvatarOffset;
		CalculateCamShakeOffset();
		_FinalOffset += _CamShakeOffset;
		_FinalOffset += _CustomOffset;

		if (this.FollowAvatar)
			this.TargetPos = scr_GOList.Instance.GetCurrentAvatarScript().tr.position;

		// For example, target (10,0,5) with default offset (0,12,-8) and final offset (1,0,0)
		// places the camera at (11,12,-3).
		this.transform.position = this.TargetPos + defaultInGameOffset + _FinalOffset;
		this.transform.localRotation = _DefaultInGameAngle;
	}

	void CalculateCamShakeOffset()
	{
		if (CamShakes.Count == 0)
		{
			_CamShakeOffset = new Vector3();
			return;
		}

		// Starts from the first entry. If it is expired (-1), it is removed and the method
		// recurses, so leading expired entries are dropped one at a time until a live entry is
		// found or the list is empty.
		float maxIntensity = CamShakes[0].Intensity;
		int maxIndex = 0;
		if(maxIntensity == -1f)
		{
			CamShakes.RemoveAt(0);
			this.CalculateCamShakeOffset();
			return;
		}

		// Expired entries later in the list are removed, and i is decremented so the element
		// shifted into slot i is still checked. On ties, the earliest entry wins.
		for (int i = 1; i < CamShakes.Count; i++)
		{
			float intensity = CamShakes[i].Intensity;
			if(intensity == -1f)
			{
				this.CamShakes.RemoveAt(i);
				i--;
			}
			else if (intensity > maxIntensity)
			{
				maxIndex = i;
				maxIntensity = intensity;
			}
		}

		if (CamShakes[maxIndex].Oscillate)
		{
			// A random point in the unit circle, scaled by the intensity and mapped onto X/Z, so
			// the shake is horizontal only; an intensity of 0.5 moves the camera at most 0.5
			// units.
			Vector2 shake = UnityEngine.Random.insideUnitCircle * maxIntensity;
			_CamShakeOffset = new Vector3(shake.x, 0f, shake.y);
		}
	}

	void CalculateBasicAttackOffset()
	{
		Vector3 targettedAvatarOffset;
		bool backOff = false;
		// The mouse drives the look-ahead only when iOS-like behaviour is off and followMouse is
		// set.
		bool useMouse = !scr_PerformanceManager.instance.BehaveLikeIOS && this.followMouse;
		float offsetSpeed = 1f;

		// When the camera is not following, the offset snaps to zero at once, with no easing.
		if (!this.FollowAvatar)
		{
			_AvatarOffset = Vector3.zero;
			return;
		}

		if (useMouse)
		{
			// While controls are paused or offensive input is suspended, the target offset is
			// either zero or the current offset, which holds the camera still.
			if (scr_GOList.Instance.GetCurrentAvatarScript().GetOnPauseControls() || scr_UserInput.Instance.GetOffensiveSuspend())
				targettedAvatarOffset = (this.centerCameraOnPausedControls) ? new Vector3() : _AvatarOffset;
			else
			{
				Quaternion cameraAngle = Quaternion.Euler(0f, 45f, 0f);
				// The cursor direction is normalized and its distance is measured in screen
				// heights. For example, on a screen 1080 pixels high, a cursor 270 pixels right of
				// center with a max percent of 0.5 gives a distance of 0.25, a ratio of 0.5, and
				// an offset of half of followMouseMaxOffset.
				Vector2 screenCenter = new Vector2(Screen.width, Screen.height) / 2f;
				Vector2 cursorFromCenter = scr_UserInput.Instance.cursorPosition - screenCenter;
				float cursorDist = cursorFromCenter.magnitude;
				if (cursorDist > 0f)
					cursorFromCenter /= cursorDist;
				cursorDist /= Screen.height;
				float maxPercent = Mathf.Clamp01(cursorDist / this.followMouseMaxScreenPercentDist);
				// The Vector2 becomes (x,y,0), so the next line moves y into z and rotates the
				// result 45 degrees about the vertical axis.
				targettedAvatarOffset = (Vector2)(cursorFromCenter * this.followMouseMaxOffset * maxPercent);
				targettedAvatarOffset = cameraAngle * new Vector3(targettedAvatarOffset.x, 0f, targettedAvatarOffset.y);
			}

			// The speed is proportional to the remaining distance, with followMouseMinimumSpeed as
			// a floor, so the offset moves fast when far from the target and slows as it closes
			// in.
			offsetSpeed = Mathf.Max((_AvatarOffset - targettedAvatarOffset).magnitude * this.followMouseSpeedMultiplicator, this.followMouseMinimumSpeed);
		}
		else if(scr_GOList.Instance.GetCurrentAvatarScript().isBasicAttacking || scr_GOList.Instance.GetCurrentAvatarScript().isMoving)
		{
			_BasicAttacking = true;
			// Attacking takes priority: the avatar's facing is used, and the movement direction
			// only when the avatar is not attacking.
			if (scr_GOList.Instance.GetCurrentAvatarScript().isBasicAttacking)
				targettedAvatarOffset = scr_GOList.Instance.GetCurrentAvatarScript().tr.forward * this.basicAttackMaxOffset;
			else
				targettedAvatarOffset = scr_GOList.Instance.GetCurrentAvatarScript().GetDirection() * this.basicAttackMaxOffset;
			// The ramp is scaled by the avatar's reverse time ratio, like every timer and step in
			// this method.
			if(_BasicAttackSpeedTimer < this.basicAttackSpeedupTime)
				_BasicAttackSpeedTimer = Mathf.Clamp(_BasicAttackSpeedTimer + Time.deltaTime * scr_GOList.Instance.GetCurrentAvatarScript().GetReverseTimeRatio(), 0f, this.basicAttackSpeedupTime);
		}
		else
		{
			// On the first idle frame after attacking or moving, the off timer starts once.
			if (_BasicAttacking)
			{
				_BasicAttacking = false;
				_BasicAttackOffTimer = this.basicAttackOffTime;
			}

			// The offset is held during basicAttackOffTime; after that it returns to zero and the
			// speed ramp counts back down.
			if (_BasicAttackOffTimer > 0f)
			{
				_BasicAttackOffTimer -= Time.deltaTime * scr_GOList.Instance.GetCurrentAvatarScript().GetReverseTimeRatio();
				targettedAvatarOffset = _AvatarOffset;
			}
			else
			{
				backOff = true;
				targettedAvatarOffset = Vector3.zero;
				if(_BasicAttackSpeedTimer > 0f)
					_BasicAttackSpeedTimer = Mathf.Clamp(_BasicAttackSpeedTimer - Time.deltaTime * scr_GOList.Instance.GetCurrentAvatarScript().GetReverseTimeRatio(), 0f, this.basicAttackSpeedupTime);
			}
		}

		// Returning early here also avoids normalizing a zero vector below.
		if (_AvatarOffset == targettedAvatarOffset)
			return;
		
		Vector3 avatarOffsetToAdd = targettedAvatarOffset - _AvatarOffset;
		float distToAdd = avatarOffsetToAdd.magnitude;
		if (useMouse)
		{
		}
		else
		{
			if(backOff)
				offsetSpeed = this.basicAttackOffsetReturnSpeed;
			else
			{
				// Squared ramp. For example, with a timer of 0.5 out of 1 the value is 0.25, and
				// Lerp(1,6,0.25) gives 2.25. With 0.35 remaining and a smooth distance of 0.7 this
				// halves to 1.125, which is above the minimum speed of 1.
				float percentSpeed = _BasicAttackSpeedTimer / this.basicAttackSpeedupTime;
				percentSpeed *= percentSpeed;
				float computedSpeed = Mathf.Lerp(this.basicAttackOffsetMinimumSpeed, this.basicAttackOffsetSpeed, percentSpeed);
				float distSpeedMultiplicator = (distToAdd < this.basicAttackSmoothDistance) ? (distToAdd / this.basicAttackSmoothDistance) : 1f;
				offsetSpeed = Mathf.Max((computedSpeed * distSpeedMultiplicator), basicAttackOffsetMinimumSpeed);
			}
		}

		Vector3 finalAdd = avatarOffsetToAdd.normalized * offsetSpeed * Time.deltaTime * scr_GOList.Instance.GetCurrentAvatarScript().GetReverseTimeRatio();
		// When the step would overshoot, the offset snaps exactly onto the target.
		if (distToAdd < finalAdd.magnitude)
			_AvatarOffset = targettedAvatarOffset;
		else
			_AvatarOffset += finalAdd;
	}

	/// <summary>
	/// Without an argument, the explosive preset is used.
	/// </summary>
	public void ShakeCam(bool explosive = true)
	{
		if (this.noCamShake)
			return;

		if (explosive)
			this.CamShakes.Add(new CamShake(this.explosiveShake));
		else
			this.CamShakes.Add(new CamShake(this.standardShake));
	}

	public void ShakeCam(scr_CamShake shake)
	{
		if (this.noCamShake)
			return;

		this.CamShakes.Add(new CamShake(shake));
	}

	/// <summary>
	/// Any running offset easing is replaced. The new one starts from the current custom offset, so
	/// an interrupted move continues without a jump. A rate of 1 takes about one second.
	/// </summary>
	public void SetExtraOffset(Vector2 offset)
	{
		Vector3 nextPos = new Vector3(offset.x, 0f, offset.y);

		if (_reachOffsetCoroutine != null)
			this.StopCoroutine(_reachOffsetCoroutine);

		_reachOffsetCoroutine = this.StartCoroutine(ReachOffset(1f, _CustomOffset, nextPos));
	}

	public void RemoveExtraOffset()
	{
		Vector3 nextPos = new Vector3(0f, 0f, 0f);

		if (_reachOffsetCoroutine != null)
			this.StopCoroutine(_reachOffsetCoroutine);

		// A rate of 2 returns to zero in about half a second.
		_reachOffsetCoroutine = this.StartCoroutine(ReachOffset(2f, _CustomOffset, nextPos));
	}

	private IEnumerator ReachOffset(float rate, Vector3 currPos, Vector3 nextPos)
	{
		float i = 0f;

		// i can pass 1 on the last step; Vector3.Lerp clamps, so the last frame lands exactly on
		// nextPos. Scaled deltaTime is used, so the easing stops while timeScale is 0.
		while (i < 1f)
		{
			i += Time.deltaTime * rate;
			Vector3 newPos = Vector3.Lerp(currPos, nextPos, i);
			_CustomOffset = newPos;
			yield return null;
		}
	}

#region Preset

	/// <summary>
	/// Must be called after defaultInGameAngle changes at runtime, because the cached rotation is
	/// used every frame.
	/// </summary>
	public void UpdateAngle()
	{
		_DefaultInGameAngle = Quaternion.Euler(this.defaultInGameAngle);
	}

	public void SetForTutorial()
	{
		this.SetForInGame();
		this.SetPostEffect(effectTutorial);
	}

	public void SetForLobby()
	{
		this.SetForInGame();
		 // At level index 6 the lobby keeps its current post-effect.
		 if(scr_GameManager.levelIndex != 6)
     		this.SetPostEffect(effectLobby);
	}

	public void SetForIntro()
	{
		this.SetPostEffect(effectIntro);
	}

	public void SetForEnding()
	{
       	this.SetPostEffect(effectEnding);
       	this.ResetSpecialLight();
	}

	public void SetForSpecialRoom()
	{
		this.SetForInGame();
		this.SetPostEffect(effectSpecialRoom);
	}

	public void SetForLevel()
	{
		this.SetForInGame();
		this.SetPostEffect(scr_GameManager.levelIndex);
	}

	/// <summary>
	/// Snaps the camera straight to the avatar plus the base offset, clears the dynamic offsets,
	/// starts following and enters inRoom, so SetPosition takes over from the next LateUpdate.
	/// </summary>
	public void SetForInGame()
	{
       	this._CustomOffset = new Vector3();
       	this.transform.position = scr_GOList.Instance.GetCurrentAvatarScript().tr.position + defaultInGameOffset;
       	this.transform.localRotation = _DefaultInGameAngle;
       	this._AvatarOffset = Vector3.zero;
       	this.FollowAvatar = true;
       	this.CameraState = camStateEnum.inRoom;
       	this.ResetSpecialLight();
	}

	/// <summary>
	/// Leaving inRoom stops SetPosition from moving the camera.
	/// </summary>
	public void SetForTable()
	{
		this.ResetWeather();
		this.CamShakes = new List<CamShake>();
		this.CameraState = camStateEnum.onTable;
	}

	public void SetForMenu()
	{
		this.CamShakes = new List<CamShake>();
		this.transform.localEulerAngles = Vector3.zero;
		this.transform.position = Vector3.zero;
	}
	
#endregion

#region Boss

	/// <summary>
	/// Pausing stays disabled until ReturnCameraToAvatar finishes. A pos2 equal to Vector3.zero
	/// counts as no second target, so a target at the world origin is skipped.
	/// </summary>
	public void LookAtBoss(Vector3 pos1, Vector3 pos2 = new Vector3())
	{
		scr_InGamePauseButton.canPause = false;
		if (scr_UserInput.Instance.usingController)
			cursor.SetCursor(scr_Cursor.CursorType.Hidden);
		this.StartCoroutine(LookAtBossCo(pos1, pos2));
	}

	private IEnumerator LookAtBossCo(Vector3 pos1, Vector3 pos2)
	{
		Time.timeScale = this.bossLookTimeRatio * scr_DevManager.Instance.debugTimeRatio;
		this.FollowAvatar = false;

		float firstTimer = (pos2 != Vector3.zero) ? this.doubleBossLookDuration : this.bossLookDuration;

		scr_PanelManager.Instance.cinematic.SetNewSize(this.cinematicBarsPercent, this.cinematicBarsSpawnTime, CurveType.SmoothLinear, true);
		cinematicBlack.gameObject.SetActive(true);
		this.cinematicBlack.Reset();

		// Yielding on StartCoroutine waits for each leg to finish before the next one starts.
		yield return this.StartCoroutine(LookAt(pos1, firstTimer, this.bossCameraMovement));

		if (pos2 != Vector3.zero)
			yield return this.StartCoroutine(LookAt(pos2, this.doubleBossLookDuration, this.bossCameraMovement));

		// The return is started without waiting for it.
		this.StartCoroutine(ReturnCameraToAvatar());
	}

	private IEnumerator LookAt(Vector3 pos, float delay, AnimationCurve cameraMovement)
	{
		float timer = 0f;
		float t = 0f;
		Vector3 startPos = this.TargetPos;
		// Unscaled time is used because timeScale is lowered here, and timeScale is set again
		// every frame. On the last frame t is slightly above 1 when the curve is evaluated.
		while (t <= 1f)
		{
			yield return null;
			Time.timeScale = this.bossLookTimeRatio * scr_DevManager.Instance.debugTimeRatio;
			timer += Time.unscaledDeltaTime * scr_DevManager.Instance.debugTimeRatio;
			t = timer / delay;
			this.TargetPos = Vector3.Lerp(startPos, pos, cameraMovement.Evaluate(t));
		}
	}

	private IEnumerator ReturnCameraToAvatar()
	{
		float timer = 0f;
		float t = 0f;
		Vector3 startPos = this.TargetPos;

		// The bars grow back to 1 over bossReturnDuration while the black overlay plays in
		// reverse.
		scr_PanelManager.Instance.cinematic.SetNewSize(1f, this.bossReturnDuration, CurveType.SmoothLinear, true);
		this.cinematicBlack.reverse = true;
		while (t <= 1f)
		{
			yield return null;
			timer += Time.unscaledDeltaTime * scr_DevManager.Instance.debugTimeRatio;
			t = timer / this.bossReturnDuration;
			// The end point is the avatar's current position, read each frame, so the camera
			// catches a moving avatar.
			this.TargetPos = Vector3.Lerp(startPos, scr_GOList.Instance.GetCurrentAvatarScript().tr.position, this.returnCameraMovement.Evaluate(t));
			// Time scale follows the timeReturn curve, capped at 1, and is combined with the debug
			// ratio and the time-slow power's current scale.
			Time.timeScale = System.Math.Min(this.timeReturn.Evaluate(t), 1f) * scr_DevManager.Instance.debugTimeRatio * scr_PowerInfoManager.instance.mobility.timeSlow.GetCurrentTimeScale();
		}

		scr_InGamePauseButton.canPause = true;
		this.FollowAvatar = true;
		cursor.SetCursor(scr_Cursor.CursorType.Reset);
		if(scr_UserInput.Instance.usingController)
			scr_UserInput.Instance.ResetFreeCursorPosition();

		// If the game was paused during the return, timeScale is forced to 0 after the loop's last
		// write.
		if(scr_InGamePauseButton.onPause)
			Time.timeScale = 0f;
	}

#endregion

	public void EndLevel()
	{
		this.ResetWeather();
	}

#region Special Light

	void FixSpecialLightIntensity()
	{
		// Example: SetSpecialLightIntensity(1.5) and then (2) give 3, which is clamped to 2, so
		// the cookie is twice its initial size for this frame.
		if (!_Level6Light)
			return;

		_LightIntensity = Mathf.Clamp(_LightIntensity, 0.1f, 2f);
		this._Level6Light.cookieSize = _LightIntensity * _InitialSpecialLightCookieRadius;
		_LightIntensity = 1f;
	}

	public void SetSpecialLightIntensity(float intensity)
	{
		this._LightIntensity *= intensity;
	}

	/// <summary>
	/// If a light already exists, only its cookie size is reset. Otherwise the light is spawned at
	/// the target point, which is the camera position minus the base offset, and parented to the
	/// camera so it moves along with it.
	/// </summary>
	public void SetSpecialLight(bool needLight)
	{
		if (needLight)
		{
			if (this._Level6Light)
			{
				this._Level6Light.cookieSize = this._InitialSpecialLightCookieRadius;
				return;
			}
			this.transform.localRotation = _DefaultInGameAngle;
			GameObject light = Instantiate(this.level6Light, (this.transform.position - this.defaultInGameOffset), Quaternion.identity) as GameObject;
			light.transform.parent = this.transform;
			this._Level6Light = light.GetComponentInChildren<Light>();
			this._InitialSpecialLightCookieRadius = this._Level6Light.cookieSize;
		}
		else
		{
			if (!_Level6Light)
				return;
			
			Destroy(_Level6Light.transform.parent.gameObject);
			this._Level6Light = null;
		}
	}

	public void ResetSpecialLight()
	{
		// A light is needed at level 6 anywhere except the card table, and at level 5 only in the
		// lobby.
		bool needLight = ((scr_GameManager.levelIndex == 6) && (scr_GameManager.Instance.currentGameState.currentLevelState != inGameState.CardTable)) || 
						 ((scr_GameManager.levelIndex == 5) && (scr_GameManager.Instance.currentGameState.currentLevelState == inGameState.Lobby));
		this.SetSpecialLight(needLight);
	}

#endregion

	

	public void ResetWeather()
	{
		// The field is not cleared, but a destroyed Unity object tests as false, so a repeated
		// call is harmless.
		if(_CurrentWeather)
			Destroy(_CurrentWeather);
	}

	public void SetWeather(scr_Room room)
	{
		if (scr_PerformanceManager.instance.BehaveLikeIOS || noWeather)
			return;
		
		// Level indexes 1 to 6 map to weather prefabs; any other index, or an unassigned prefab,
		// spawns nothing.
		if (room.HaveWeather(this.weatherChance))
		{
			GameObject weatherObject = null;
			switch (scr_GameManager.levelIndex)
			{
				case 1:
					weatherObject = this.weatherLevel1;
					break;
				case 2:
					weatherObject = this.weatherLevel2;
					break;
				case 3:
					weatherObject = this.weatherLevel3;
					break;
				case 4:
					weatherObject = this.weatherLevel4;
					break;
				case 5:
					weatherObject = this.weatherLevel5;
					break;
				case 6:
					weatherObject = this.weatherLevel6;
					break;
			}
			
			if (!weatherObject)
				return;
			
			// Parented to the camera so the weather moves with it.
			this._CurrentWeather = Instantiate(weatherObject, this.transform.position, Quaternion.identity) as GameObject;
			this._CurrentWeather.transform.parent = this.transform;
		}
	}

    public void ActiveHitShader(bool enable)
    {
        // The disable flags only block enabling; disabling always runs. Both gray effects are
        // turned off first, so after enabling, only the hit gray is active.
        if (scr_PerformanceManager.instance.BehaveLikeIOS || this.noGreyHit)
        {
            if (enable) // If the user tried to enable the greyshader, but noGreyHit is activated, then we don't want to enable it
                return;
        }

        hitGrayFX.SetActive(false);
        hardToKillGrayFX.SetActive(false);
        if(enable)
			hitGrayFX.SetActive(true);
	}

    public void ActiveDeathShader(bool enable)
    {
        if (scr_PerformanceManager.instance.BehaveLikeIOS || this.noGreyDeath)
        {
            if (enable) // If the user tried to enable the greyshader, but noGreyDeath is activated, then we don't want to enable it
                return;
        }
        deathGrayFX.SetActive(enable);
    }

    public void ActiveHardToKillShader( bool enable )
    {
        if (scr_PerformanceManager.instance.BehaveLikeIOS || this.noGreyHit)
        {
            if (enable) // If the user tried to enable the player have an immortality gift, but noGreyHit does not allow it, then we don't enable it
                return;
        }
        // The hard-to-kill gray replaces the hit gray rather than stacking with it.
        if (enable)
            hitGrayFX.SetActive(false);
        hardToKillGrayFX.SetActive(enable);
    }

    public void ActiveBlackShader(bool enable)
    {
        // Unlike the gray effects, this one is gated by noBlackDeath alone, not by iOS-like
        // behaviour.
        if (this.noBlackDeath && enable) // If the user tried to enable the blackShader, but noBlackDeath is activated, then we don't want enable it
            return;

        deathBlackFX.SetActive(enable);
    }

	public void ForceBlackScreen()
	{
		if (!forcedBlack)
			return;

		forcedBlack.SetActive(true);
	}

	public void ActiveBulletEffect(bool enable, bool force = false)
	{
		// Outside iOS-like behaviour, enabling needs force; disabling passes both checks.
		if (enable && !force && !scr_PerformanceManager.instance.BehaveLikeIOS)
			return;

		if (this.noBulletTime && enable)
			return;

		bulletTimeTorus.SetActive(enable);
        _BulletTimeFX.SetActive(enable);
	}

	IEnumerator StopBulletTime()
	{
		yield return new WaitForSeconds(.25f);
		Time.timeScale = 1f;
		ActiveBulletEffect(false);
	}

	public void ActiveTimeSlowEffect(bool enable)
	{
		// The pending fade is stopped before any other check, so even with noTimeSlowFX set, a
		// fade in progress is halted. The color is then restored to full before either branch
		// runs.
		if (this._TimeSlowFader != null)
			this.StopCoroutine(this._TimeSlowFader);

		if(this.noTimeSlowFX)
			return;

		timeSlowRenderer.material.SetColor(this.timeSlowColorName, this.timeSlowColor);

		if (enable)
			this.timeSlowFX.SetActive(true);
		else
			this._TimeSlowFader = this.StartCoroutine(DisableTimeSlowCo());
	}

	IEnumerator DisableTimeSlowCo()
	{
		float t = 0f;
		Color color = this.timeSlowColor;
		float baseAlpha = color.a;
		// The fade runs on unscaled time; for example, a timeSlowFadeOutDelay of 0.5 at a debug
		// ratio of 1 fades out over 0.5 seconds.
		while (t < 1f)
		{
			color.a = Mathf.Lerp(baseAlpha, 0f, this.timeSlowFadeCurve.Get(t));
			this.timeSlowRenderer.material.SetColor(this.timeSlowColorName, color);
			yield return null;
			t += Time.unscaledDeltaTime * scr_DevManager.Instance.debugTimeRatio / this.timeSlowFadeOutDelay;
		}

		this.timeSlowFX.SetActive(false);
	}

    public void StartShadowWalk()
    {
		if (scr_PerformanceManager.instance.BehaveLikeIOS || this.noPostEffect)
			return;

		if (this.useMotionBlurOnShadowWalk && scr_PerformanceManager.instance.GetPostEffectQuality() > 1)
		{}
	}

	public void EndShadowWalk()
	{
		if (scr_PerformanceManager.instance.BehaveLikeIOS || this.noPostEffect)
			return;
		
		if (this.useMotionBlurOnShadowWalk)
		{}
	}

	/// <summary>
	/// Reapplies the stored _CurrentSetting through SetPostEffect.
	/// </summary>
	public void ResetSettings()
	{
		this.SetPostEffect(this._CurrentSetting);
	}

	/// <summary>
	/// The dev override can replace the level index. Any index not matched below, including 1, uses
	/// the level 1 settings.
	/// </summary>
	public void SetPostEffect(int levelIndex)
	{
		if (scr_PerformanceManager.instance.BehaveLikeIOS || this.noPostEffect)
			return;
		
		if (scr_DevManager.Instance.useSpecificLevel)
			levelIndex = scr_DevManager.Instance.levelForTest;

		switch (levelIndex)
		{
			default:
				SetPostEffect(effectLevel1);
				break;
			case 2:
				SetPostEffect(effectLevel2);
				break;
			case 3:
				SetPostEffect(effectLevel3);
				break;
			case 4:
				SetPostEffect(effectLevel4);
				break;
			case 5:
				SetPostEffect(effectLevel5);
				break;
			case 6:
				SetPostEffect(effectLevel6);
				break;
		}
	}

	/// <summary>
	/// Stops any earlier vortex coroutine, so only the latest call runs.
	/// </summary>
	public void ActivateVortex(bool activate, float delay)
	{
		if (_VortexCo != null)
			StopCoroutine(_VortexCo);
		_VortexCo = this.StartCoroutine(ActivateVortexCo(activate, delay));
	}

    private IEnumerator ActivateVortexCo(bool activate, float delay)
	{
		yield return null;
    }

	public void SetPostEffect(PostEffectOption option)
	{
	}

	public void SetPostEffectPreset(PostEffectOption option)
	{
	}
}
