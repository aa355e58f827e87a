using System.Collections;
using UnityEngine;

/// <summary>
/// The vignette panel: it flashes when the avatar is hit, then fades out.
/// </summary>
public class scr_Vigneting : MonoBehaviour
{
	public static scr_Vigneting _VI;

	public float hitFadeTime = 0.5f;

	UIPanel _Panel;

	void Awake()
	{
		_VI = this;
		_Panel = GetComponent<UIPanel>();
		_Panel.alpha = 0f;
	}

	public void StartHitVignet()
	{
		StopAllCoroutines();
		StartCoroutine(HitVignetCo());
	}

	IEnumerator HitVignetCo()
	{
		for (float t = 0f; t < hitFadeTime; t += Time.unscaledDeltaTime)
		{
			_Panel.alpha = 1f - t / hitFadeTime;
			yield return null;
		}
		_Panel.alpha = 0f;
	}
}
