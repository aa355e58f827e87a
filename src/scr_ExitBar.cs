using UnityEngine;

/// <summary>
/// The bar filling while both exit buttons are held; the panel calls Progress every frame of the
/// hold and ResetTimer when it is released.
/// </summary>
public class scr_ExitBar : MonoBehaviour
{
	public UISprite bar;
	public float fillTime = 1f;

	float _Timer;

	public void Progress()
	{
		_Timer += Time.deltaTime;
		float fill = Mathf.Clamp01(_Timer / fillTime);
		bar.fillAmount = fill;
		scr_ExitButton bothExitButton = scr_PanelManager.Instance.GetPanelLevel().endRoomComponents.bothExitButton;
		bothExitButton.fillSprite.fillAmount = fill;
		bothExitButton.startGlow.SetActive(true);
	}

	public void ResetTimer()
	{
		_Timer = 0;
		bar.fillAmount = 0;
	}
}
