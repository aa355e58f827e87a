using System.Collections;
using UnityEngine;

/// <summary>
/// The tooltip of the panel manager: its text shows after a delay, at the mouse, or with a
/// controller at the position of the selected zone.
/// </summary>
public class scr_PanelToolTip : MonoBehaviour
{
	public GameObject content;
	public UILabel label;
	/// <summary>Used when OpenTooltip is given a negative delay.</summary>
	public float defaultDelay = 0.5f;

	private Vector3 _ControllerPosition;
	private Coroutine _Opening;

	public void SetResizeMode(bool resizeFreely)
	{
		label.overflowMethod = resizeFreely ? UILabel.Overflow.ResizeFreely : UILabel.Overflow.ResizeHeight;
	}

	public void SetControllerPosition(Vector3 position)
	{
		_ControllerPosition = position;
	}

	public void SetText(string text)
	{
		label.text = text;
	}

	public void SetTextWithKey(string key)
	{
		label.text = Localization.Get(key);
	}

	public void ResetText()
	{
		label.text = string.Empty;
	}

	public void OpenTooltip(float delay)
	{
		CloseTooltip();
		_Opening = StartCoroutine(OpenCo(delay < 0f ? defaultDelay : delay));
	}

	public void CloseTooltip()
	{
		if (_Opening != null)
		{
			StopCoroutine(_Opening);
			_Opening = null;
		}
		content.SetActive(false);
	}

	private IEnumerator OpenCo(float delay)
	{
		if (delay > 0f)
			yield return LoF.Utils.WaitForSecondsUnscaled(delay);

		content.transform.position = scr_UserInput.Instance.usingController ? _ControllerPosition
			: scr_GOList.Instance.uiCamera2d.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
		content.SetActive(true);
		_Opening = null;
	}
}
