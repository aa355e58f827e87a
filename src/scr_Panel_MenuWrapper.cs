using UnityEngine;

/// <summary>
/// Marks an NGUI page as a menu. While it is enabled the panel manager counts one more open menu,
/// which puts the screen in widescreen; ForceExit stops counting it before it is disabled. A page
/// with alwaysHaveFocus takes controller input whatever the focus stack says.
/// </summary>
public class scr_Panel_MenuWrapper : MonoBehaviour
{
	public bool alwaysHaveFocus;

	private bool _Counted;

	void OnEnable()
	{
		if (_Counted || scr_PanelManager.Instance == null)
			return;

		_Counted = true;
		scr_PanelManager.Instance.menuOpened++;
	}

	void OnDisable()
	{
		ForceExit();
	}

	public void ForceExit()
	{
		if (!_Counted || scr_PanelManager.Instance == null)
			return;

		_Counted = false;
		scr_PanelManager.Instance.menuOpened--;
	}
}
