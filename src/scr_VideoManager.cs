using System;
using UnityEngine;

/// <summary>
/// Plays the game's videos by index: the intro, the characters' backgrounds and the fates. A
/// video plays until its duration has passed, or until a key is pressed if it can be skipped;
/// then the end actions are called.
/// </summary>
public class scr_VideoManager : MonoBehaviour
{
	private static scr_VideoManager _instance;
	public static scr_VideoManager Instance { get { return _instance; } }

	public string[] videoPaths = new string[0];
	/// <summary>
	/// Seconds per video index; an index past the end lasts defaultDuration.
	/// </summary>
	public float[] videoDurations = new float[0];
	public float defaultDuration = 5f;
	public scr_VideoPlayerWindows videoPlayer;
	public GameObject blackScreen;

	public bool isPlaying { get; private set; }
	public bool HasBeenSkipped { get; private set; }

	Action _EndVideo;
	bool _Skippable;
	float _Duration;
	float _Time;

	void Awake()
	{
		if (_instance != null)
		{
			Destroy(gameObject);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void PlayVideoByindex(bool skippable, int index)
	{
		_Skippable = skippable;
		_Duration = index < videoDurations.Length ? videoDurations[index] : defaultDuration;
		_Time = 0f;
		HasBeenSkipped = false;
		isPlaying = true;
		if (videoPlayer != null)
			videoPlayer.MovieInstance = new scr_VideoPlayerWindows.Movie { path = index < videoPaths.Length ? videoPaths[index] : "" };
		Debug.Log("VideoManager: playing video " + index + " for " + _Duration + " s");
	}

	void Update()
	{
		if (!isPlaying)
			return;

		_Time += Time.unscaledDeltaTime;
		if (_Skippable && Input.anyKeyDown)
		{
			HasBeenSkipped = true;
			EndVideo();
		}
		else if (_Time >= _Duration)
		{
			EndVideo();
		}
	}

	void EndVideo()
	{
		isPlaying = false;
		if (videoPlayer != null)
			videoPlayer.MovieInstance = null;
		Debug.Log("VideoManager: video " + (HasBeenSkipped ? "skipped" : "ended"));
		if (_EndVideo != null)
			_EndVideo();
	}

	public void EnableBlackScreen(bool enable)
	{
		if (blackScreen != null)
			blackScreen.SetActive(enable);
	}

	public void Add_EndVideo_DelegateAction(Action action)
	{
		_EndVideo += action;
	}

	public void Remove_EndVideo_DelegateAction(Action action)
	{
		_EndVideo -= action;
	}
}
