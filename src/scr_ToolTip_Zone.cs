using UnityEngine;

/// <summary>
/// An NGUI zone that shows the panel manager's tooltip while it is hovered or selected. The text
/// is a localization key or a text already localized. Disabling the component turns it off.
/// </summary>
public class scr_ToolTip_Zone : MonoBehaviour
{
	public string toolTip_LocKey;
	/// <summary>Negative: the tooltip's own delay.</summary>
	public float delay = -1f;
	public bool resizeFreely;

	private bool _Open;

	void OnHover(bool isOver)
	{
		Show(isOver);
	}

	void OnSelect(bool selected)
	{
		Show(selected);
	}

	void OnDisable()
	{
		Show(false);
	}

	private void Show(bool show)
	{
		show &= enabled && !string.IsNullOrEmpty(toolTip_LocKey);
		if (show == _Open || scr_PanelManager.Instance == null)
			return;

		_Open = show;
		if (show)
			scr_PanelManager.Instance.OpenToolTip(toolTip_LocKey, transform.position, delay, false, resizeFreely);
		else
			scr_PanelManager.Instance.CloseToolTip();
	}
}
