using UnityEngine;

/// <summary>
/// A running camera shake. Its intensity fades from the settings' value to 0 over their duration,
/// then reads -1 to mark it finished.
/// </summary>
public class CamShake
{
	scr_CamShake _Settings;
	float _StartTime;

	public CamShake(scr_CamShake settings)
	{
		_Settings = settings;
		_StartTime = Time.time;
	}

	public float Intensity
	{
		get
		{
			float progress = (Time.time - _StartTime) / _Settings.duration;
			return progress >= 1f ? -1f : _Settings.intensity * (1f - progress);
		}
	}

	public bool Oscillate
	{
		get { return _Settings.oscillate; }
	}
}
