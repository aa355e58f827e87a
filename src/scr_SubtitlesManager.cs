using UnityEngine;
using System.Collections;

/// <summary>
/// Subtitle line of the "NPCSubs" panel.
/// </summary>
public class scr_SubtitlesManager : MonoBehaviour
{
	public UILabel subtitleLabel;

	/// <summary>
	/// Shows the localized line (a line without a key shows as written) for duration seconds. A new
	/// line replaces the one shown.
	/// </summary>
	public void StartSingleLine(string line, float duration)
	{
		StopAllCoroutines();
		StartCoroutine(SingleLineCo(line, duration));
	}

	IEnumerator SingleLineCo(string line, float duration)
	{
		subtitleLabel.text = Localization.Get(line);
		yield return new WaitForSeconds(duration);
		subtitleLabel.text = string.Empty;
	}
}
