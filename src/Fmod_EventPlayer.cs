/*
 * Plays an FMOD Studio event from a game object, started by the trigger chosen in callBy: on
 * awake, on trigger or collision entry, or from UI click or press callbacks. Start creates the
 * event instance, records its parameters and enables occlusion only when a listener and an
 * "Occlusion" parameter both exist. Every frame, Update eases the occlusion parameter according to
 * a physics line cast toward the listener, then copies the object's placement into the event's 3D
 * attributes. The play, stop and state methods recreate the instance when it is null or invalid.
 */
using UnityEngine;
using System.Collections;

public class Fmod_EventPlayer : MonoBehaviour
{
	public CallByEnum callBy;
	public FMODAsset asset;
	public string path = string.Empty;
	/// <summary>
	/// When false, a request that arrives while the event is PLAYING is ignored; when true, the
	/// instance is started again.
	/// </summary>
	public bool canPlayMultipleTimes = false;
	public string tagToCheck;
	public bool useDelay = false;
	public float delay = 0f;
	public bool useOcclusion = false;
	public float occlusionSpeed = 4;
	public float occlusionIntensity = 0.15f;
	public Transform fmodListener;

	/// <summary>
	/// CacheEventParameters overwrites this with one "name [min-max]" entry per event parameter.
	/// </summary>
	public string[] eventParameters;

	private Transform _Tr;
	private bool _HasStarted = false;
	private bool _AlreadyTriggered = false;

	//Occlusion
	private float _Occlusion_CurrentTimer;
	/// <summary>
	/// Remembers the last line-cast result, so Occlude and DontOcclude run only when it changes.
	/// </summary>
	private bool _Occlusion_Flag = false;
	private bool _OcclusionPossible = false;
	private FMOD.Studio.EventInstance _Event;
	private FMOD.Studio.ParameterInstance _OcclusionParam;
	private FMOD.Studio.ParameterInstance[] _SoundEventParams;
	private FMOD.Studio.PARAMETER_DESCRIPTION _Description;

	void Awake()
	{
		_Tr = transform;
		
		if (callBy == CallByEnum.OnAwake)
		{
			StartEvent();
		}
	}

	// Use this for initialization
	void Start ()
	{
		CacheEventInstances ();
		CacheEventParameters ();
		CheckIfOcclusionPossible();
	}
	
	void CacheEventInstances()
	{
		// The asset takes priority over the path; with neither set, the instance stays null and
		// later play calls log instead of playing.
		if (asset != null)
		{
			this._Event = FMODUnity.RuntimeManager.CreateInstance (asset.id);
		}	
		else if (!string.IsNullOrEmpty (path))
		{
			this._Event = FMODUnity.RuntimeManager.CreateInstance (path);
		}
		else
		{
			Debug.LogError ("No asset or path specified for Room Sound");
		}	
	}

	void CacheEventParameters()
	{
		if (this._Event == null)
		{
			return;
		}
		int paramCount;
		// With zero parameters, both arrays are empty and occlusion stays unavailable.
		this._Event.getParameterCount (out paramCount);
		this._SoundEventParams = new FMOD.Studio.ParameterInstance[paramCount];
		this.eventParameters = new string[paramCount];
		for (int i=0; i< this._SoundEventParams.Length; i++)
		{
			_Event.getParameterByIndex(i, out this._SoundEventParams[i]);
			this._SoundEventParams[i].getDescription(out this._Description);
			this.eventParameters[i] = this._Description.name + " [" + this._Description.minimum + "-" + this._Description.maximum + "]";

			if (_Description.name == "Occlusion")
			{
				this._OcclusionPossible = true;
			}
		}	
	}

	void StartEvent()
	{
		this.StartCoroutine(StartEventCo());
	}
	
	IEnumerator StartEventCo()
	{
		// Even with useDelay off, this yields once, so the start happens after Awake returns.
		yield return new WaitForSeconds (useDelay? this.delay:0f);

		if (this._Event == null || !this._Event.isValid())
		{
			CacheEventInstances();
		}
		
		if (_Event != null && this._Event.isValid())
		{
			ERRCHECK(this._Event.start());
		}
		else
		{
			Debug.LogError ("Event retrieval failed: " + this.path);
		}
		// This is set even when the start failed; HasFinished then reports true because the
		// instance is missing.
		this._HasStarted = true;
	}

	public void PlayEvent()
	{
		if (this._Event == null || !this._Event.isValid())
		{
			CacheEventInstances();
		}
		
		if (_Event != null)
		{
			ERRCHECK(this._Event.start());
		}		
		else
		{
			Debug.Log ("Tried to play event without a valid instance: " + this.path); 
		}
	}
	
	public void DelayedPlayEvent()
	{
		this.StartCoroutine(DelayedPlayEventCo());
	}
	
	IEnumerator DelayedPlayEventCo()
	{
		// The playing check runs before the delay, so it uses the state at call time.
		if (IsPlaying () && !canPlayMultipleTimes)
		{
			yield break;	
		}
		yield return new WaitForSeconds (useDelay? this.delay:0f);
		
		if (this._Event == null || !this._Event.isValid())
		{
			CacheEventInstances();
		}
		
		if (_Event != null)
		{
			ERRCHECK(this._Event.start());
		}	
		else
		{
			Debug.Log ("Tried to play event without a valid instance: " + this.path); 
			yield break;
		}
	}
	
	public void StopEvent()
	{
		if (this._Event == null || !this._Event.isValid())
		{
			CacheEventInstances();
		}
		if (_Event != null)
		{
			ERRCHECK(this._Event.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT));
		}
	}

	/// <summary>
	/// The flag is static, so it is shared by every player: once the application quits, OnDestroy
	/// skips stopping and releasing on all of them.
	/// </summary>
	private static bool isShuttingDown=false;

	void OnApplicationQuit()
	{
		isShuttingDown=true;
	}
	
	void OnDestroy()
	{
		if (isShuttingDown)
		{
			return;
		}

		Debug.Log ("Destroy called");
		if (this._Event != null && this._Event.isValid())
		{
			// Stopping immediately before release means no sound outlives the destroyed object.
			if (GetPlaybackState() != FMOD.Studio.PLAYBACK_STATE.STOPPED)
			{
				Debug.Log ("Release evt: " + this.path);
				ERRCHECK(this._Event.stop(FMOD.Studio.STOP_MODE.IMMEDIATE));
			}
			ERRCHECK(this._Event.release());
			this._Event = null;
		}
	}
	
	void OnDisable()
	{
		if (this._Event == null)
		{
			return;
		}
		this._Event.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		this._Event.release();
	}
	
	public bool HasFinished()
	{
		// Only StartEventCo sets _HasStarted, so events started through PlayEvent report false
		// here.
		if (!_HasStarted)
		{
			return false;
		}
		
		if (this._Event == null || !this._Event.isValid())
		{
			return true;
		}
		
		return GetPlaybackState() == FMOD.Studio.PLAYBACK_STATE.STOPPED;
	}

	
	void CheckIfOcclusionPossible()
	{
		if (useOcclusion)
		{
			if (this.fmodListener.gameObject.GetComponent<FMOD_Listener>() != null)
			{
				if (this._OcclusionPossible)
				{
					this._Event.getParameter("Occlusion", out this._OcclusionParam);
				}
				else
				{
					Debug.LogWarning("FMOD Event needs to have have a Parameter called Occlusion - Disabling Occlusion");
					this.useOcclusion = false;
				}
			}
			else
			{
				Debug.LogWarning("Drag the Transform that holds the FMOD_Listener Component into the Inspector for Occlusion to Work - Disabling Occlusion");
				this.useOcclusion = false;
			}
		}
	}

	void Occlude()
	{
		// The parameter's current value is read as the tween's starting point, so the easing
		// continues instead of jumping.
		_OcclusionParam.getValue(out _Occlusion_CurrentTimer);
	}

	void DontOcclude()
	{
		_OcclusionParam.getValue (out _Occlusion_CurrentTimer);
	}
	
	void HandleOcclusion()
	{
		if (useOcclusion && this._OcclusionParam != null)
		{
			// Any collider between this object and the listener counts as occluding; the value
			// then eases toward occlusionIntensity (0.15 by default) at occlusionSpeed, and back
			// to 0 once the line is clear.
			if (Physics.Linecast(_Tr.position, fmodListener.position))
			{
				if (_Occlusion_Flag != true)
				{
					_Occlusion_Flag = true;
					Occlude();
				}
				_Occlusion_CurrentTimer = iTween.FloatUpdate(_Occlusion_CurrentTimer,occlusionIntensity,occlusionSpeed);
				_OcclusionParam.setValue(_Occlusion_CurrentTimer);
			}
			else
			{
				if (_Occlusion_Flag != false)
				{
					_Occlusion_Flag = false;
					DontOcclude();
				}
				_Occlusion_CurrentTimer = iTween.FloatUpdate(_Occlusion_CurrentTimer,0,occlusionSpeed);
				_OcclusionParam.setValue(_Occlusion_CurrentTimer);
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		HandleOcclusion();

		// An invalid instance is dropped here, so the next play call recreates it.
		if (_Event != null && this._Event.isValid())
		{
			FMOD.ATTRIBUTES_3D attributes = FMODUnity.RuntimeUtils.To3DAttributes(gameObject,null);
			ERRCHECK (_Event.set3DAttributes (attributes));
		}
		else
		{
			_Event = null;
		}
	}
	
	void OnTriggerEnter(Collider hit)
	{
		if (callBy == CallByEnum.Trigger)
		{
			// Every callback uses the same gate: play when idle, or play again while playing only
			// if canPlayMultipleTimes is set.
			if (!IsPlaying ())
			{
				PlayEvent ();
			}
			else
			{
				if (canPlayMultipleTimes == true)
				{
					PlayEvent ();
				}
			}

		}
	}
	
	void OnCollisionEnter(Collision hit)
	{
		if (callBy == CallByEnum.Collision)
		{	
			if (!IsPlaying ())
			{
				PlayEvent ();
			}
			else
			{
				if (canPlayMultipleTimes == true)
				{
					PlayEvent ();
				}
			}
		}
	}

		
	public void OnClick()
	{
		if (callBy == CallByEnum.UI_OnClick)
		{	
			if (!IsPlaying ())
			{
				PlayEvent ();
			}
			else
			{
				if (canPlayMultipleTimes == true)
				{
					PlayEvent ();
				}
			}
		}		
	}
	
	public void  OnPress (bool pressed)
	{	
		// A release routes to UI_OnPressOff and a press routes to UI_OnPressOn.
		if (pressed == false)
		{
			if (callBy == CallByEnum.UI_OnPressOff)
			{	
				if (!IsPlaying ())
				{
					PlayEvent ();
				}
				else
				{
					if (canPlayMultipleTimes == true)
					{
						PlayEvent ();
					}
				}
			}
		}
		else
		{
			if (callBy == CallByEnum.UI_OnPressOn)
			{	
				if (!IsPlaying ())
				{
					PlayEvent ();
				}
				else
				{
					if (canPlayMultipleTimes == true)
					{
						PlayEvent ();
					}
				}
			}
		}
	}
	

	FMOD.Studio.ParameterInstance GetParameter (string name)
	{
		FMOD.Studio.ParameterInstance parameter = null;
		ERRCHECK (_Event.getParameter (name, out parameter));
				
		return parameter;
	}
	
	FMOD.Studio.PLAYBACK_STATE GetPlaybackState()
	{
		if (_Event == null || !this._Event.isValid())
		{
			// A missing instance and a failed state query both read as STOPPED.
			return FMOD.Studio.PLAYBACK_STATE.STOPPED;
		}
		
		FMOD.Studio.PLAYBACK_STATE state;
		if (ERRCHECK(_Event.getPlaybackState(out state)) == FMOD.RESULT.OK)
		{
			return state;
		}
		
		return FMOD.Studio.PLAYBACK_STATE.STOPPED;
	}

	bool IsPlaying ()
	{
		// Only PLAYING counts, so an event that is starting or stopping can be started again.
		return GetPlaybackState () == FMOD.Studio.PLAYBACK_STATE.PLAYING;
	}
	
	FMOD.RESULT ERRCHECK(FMOD.RESULT result)
	{
		// The code is returned unchanged so callers such as GetPlaybackState can still test it.
		LoF_AudioUtilities.ERRCHECK (result);
		return result;
	}
}
