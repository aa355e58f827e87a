using UnityEngine;

/// <summary>
/// A shadow walk ends with a bubble that slows time around the avatar for duration seconds.
/// </summary>
[System.Serializable]
public class scr_MobilityTimeSlow : scr_Power
{
	public float duration;
	/// <summary>
	/// Time scale while the slow lasts.
	/// </summary>
	public float timeScale = 1f;
	public GameObject bubblePrefab;

	/// <summary>
	/// Raised by each slow, so only the reset of the latest one ends it.
	/// </summary>
	public int slowID { get; set; }
	public GameObject bubble { get; set; }

	public float GetDuration()
	{
		return duration;
	}

	public float GetTimeScale()
	{
		return timeScale;
	}

	/// <summary>
	/// The slow's time scale while it lasts, else 1.
	/// </summary>
	public float GetCurrentTimeScale()
	{
		return scr_PowerInfoManager.instance.mobility.onTimeSlow ? timeScale : 1f;
	}
}
