using System;
using UnityEngine;

/// <summary>
/// The page to pick the side bar art: each art button is named after its art. Picking one, or
/// going back (no art), closes the page and gives the choice to the callback.
/// </summary>
public class scr_PanelSideArtSelection : MonoBehaviour
{
	public UIButton[] artButtons;
	public UIButton backButton;

	private Action<string> _Callback;

	public void SetCallback(Action<string> callback)
	{
		_Callback = callback;
	}

	void Start()
	{
		foreach (UIButton button in artButtons)
		{
			string artName = button.name;
			EventDelegate.Add(button.onClick, () => Close(artName));
		}
		EventDelegate.Add(backButton.onClick, () => Close(null));
	}

	private void Close(string artName)
	{
		if (!scr_PanelManager.Instance.LockButtons())
			return;

		LoF_AudioUtilities.PlaySFX(artName == null ? LoF_AudioManager.Instance.uiSFX.menuBack : LoF_AudioManager.Instance.uiSFX.menuButton, false);
		scr_PanelManager.Instance.DeletePanel("SideArtSelection", true);
		if (_Callback != null)
			_Callback(artName);
	}
}
