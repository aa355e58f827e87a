using System.Collections;
using UnityEngine;

/// <summary>
/// The black sheet that slides over the screen between scenes. Show covers the screen and Hide
/// uncovers it, at once or sliding over slideDuration (unscaled time).
/// </summary>
public class scr_Panel_BlackSlider : MonoBehaviour
{
	public Transform slider;
	public Vector3 shownPosition;
	public Vector3 hiddenPosition;
	public float slideDuration = 0.5f;

	private Coroutine _Slide;

	public bool IsWorking()
	{
		return _Slide != null;
	}

	public void ShowSlider(bool instant = false)
	{
		Slide(shownPosition, instant);
	}

	public void HideSlider(bool instant = false)
	{
		Slide(hiddenPosition, instant);
	}

	/// <summary>
	/// Yielding on the result goes on once the screen is covered.
	/// </summary>
	public Coroutine ShowAndWait()
	{
		ShowSlider();
		return _Slide;
	}

	public Coroutine HideAndWait()
	{
		HideSlider();
		return _Slide;
	}

	private void Slide(Vector3 target, bool instant)
	{
		if (_Slide != null)
		{
			StopCoroutine(_Slide);
			_Slide = null;
		}

		if (instant)
			slider.localPosition = target;
		else
			_Slide = StartCoroutine(SlideCo(target));
	}

	private IEnumerator SlideCo(Vector3 target)
	{
		Vector3 start = slider.localPosition;
		for (float t = 0f; t < 1f; )
		{
			yield return null;
			t += Time.unscaledDeltaTime / slideDuration;
			slider.localPosition = Vector3.Lerp(start, target, Mathf.Clamp01(t));
		}
		_Slide = null;
	}
}
