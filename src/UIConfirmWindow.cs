/*
 * Rating prompt. OnRate opens the platform's store page for the app, saves a flag so the prompt is
 * not shown again, removes the window panel and runs the registered callbacks. OnCancel only
 * removes the panel and runs them.
 */
using UnityEngine;

public class UIConfirmWindow : MonoBehaviour {
	
	public UISprite background;
	
	public UILabel label;
	
	public UIButtonExtended buttonOk;
	public UIButtonExtended buttonCancel;
	
	/// <summary>
	/// Starts as a no-op so callback() can be invoked even if AddCallback was never called; each
	/// added action runs after it.
	/// </summary>
	private System.Action callback = () => {
		return;
	};

	public void AddCallback(System.Action callback)
	{
		this.callback						+= callback;
	}
	
	public void OnRate()
	{
		if (SystemInfoUtil.IOSVersion == 7f)
		    Application.OpenURL("itms-apps://itunes.apple.com/app/id" + scr_GameManager.Instance.appleAppId);
		else if (SystemInfoUtil.IOSVersion >= 8f)
			Application.OpenURL("itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id="
			                    + scr_GameManager.Instance.appleAppId
			                    + "&onlyLatestVersion=true&pageNumber=0&sortOrdering=1&type=Purple+Software");
		else if(UnityEngine.Application.platform == RuntimePlatform.Android)
		 	Application.OpenURL("market://details?id=com.example.game");

		scr_SaveManager.instance.SetBool("RateDontShow", true, false);
		scr_PanelManager.Instance.DeletePanel("WindowRate");
		callback();

	}
	
	public void OnCancel()
	{
		scr_PanelManager.Instance.DeletePanel("WindowRate");
		callback();
	}
}
