using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A difficulty button of the character selection: level progression stars, the unlock condition
/// while locked, and the highlight of the chosen difficulty.
/// </summary>
public class scr_DifficultyButton : MonoBehaviour
{
	public UIButton difficultyButton;
	public GameObject icon;
	public List<UISprite> levelProgressionStars = new List<UISprite>();
	public GameObject progressionSection;
	public GameObject unlockWithSection;
	public scr_ToolTip_Zone unlockToolTipZone;
	public GameObject selectionHighlight;

	private bool _Selected;

	public void SetSelected(bool selected)
	{
		_Selected = selected;
		selectionHighlight.SetActive(selected);
	}

	public bool GetSelected()
	{
		return _Selected;
	}

	/// <summary>
	/// Hides the highlight but keeps the choice.
	/// </summary>
	public void HideSelection()
	{
		selectionHighlight.SetActive(false);
	}
}
