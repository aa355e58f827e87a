/*
 * Switches the tutorial hints over the HUD on and off, and animates three of them in Update: the
 * glyph and mobility squares blink while their flags are set, and the window mask fades toward the
 * target that FadeMaskWindows sets. All of this animation runs on unscaled time, so it keeps going
 * while Time.timeScale is 0.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The "Tuto" panel: the helping hand and the hints drawn over the HUD during the tutorials.
/// </summary>
public class scr_PanelTutorial : MonoBehaviour
{
	public GameObject myHand;
	public UIRect maskWindows;
	public GameObject helpButton;
	public List<GameObject> handsFX = new List<GameObject>();
	public List<GameObject> glyphFX = new List<GameObject>();
	public GameObject basicAttackFX;
	public GameObject keyFX;
	public GameObject boomerangImage;
	public GameObject adjustControlsButton;
	public UIWidget glyphsSquare;
	public UIWidget mobilitySquare;
	public float blinkSpeed = 2f;
	public float maskFadeSpeed = 3f;

	bool _GlyphsSquareBlink;
	bool _MobilitySquareBlink;
	/// <summary>
	/// A negative value means no fade has been asked for, so Update leaves the mask alpha alone.
	/// </summary>
	float _MaskTarget = -1f;

	void Update()
	{
		// PingPong runs the alpha from 0 to 1 and back. With blinkSpeed 2 at unscaledTime 0.75,
		// the input is 1.5, which folds to 0.5, giving one full blink per second.
		if (_GlyphsSquareBlink)
			glyphsSquare.alpha = Mathf.PingPong(Time.unscaledTime * blinkSpeed, 1f);
		if (_MobilitySquareBlink)
			mobilitySquare.alpha = Mathf.PingPong(Time.unscaledTime * blinkSpeed, 1f);
		if (_MaskTarget >= 0f)
			maskWindows.alpha = Mathf.MoveTowards(maskWindows.alpha, _MaskTarget, maskFadeSpeed * Time.unscaledDeltaTime);
	}

	public void CreateBasAttFX()
	{
		basicAttackFX.SetActive(true);
	}

	public void DeleteBasAttFX()
	{
		basicAttackFX.SetActive(false);
	}

	public void DeleteAllGlyphFX()
	{
		for (int i = 0; i < glyphFX.Count; i++)
			glyphFX[i].SetActive(false);
	}

	public void CreateKeyFX()
	{
		keyFX.SetActive(true);
	}

	public void DeleteKeyFX()
	{
		keyFX.SetActive(false);
	}

	public void EnableBoomerangImage(bool enable)
	{
		boomerangImage.SetActive(enable);
	}

	public void ShowAdjustControlsButton(bool show)
	{
		adjustControlsButton.SetActive(show);
	}

	/// <summary>
	/// Fades the mask in (to 1) or out (to 0), in unscaled time.
	/// </summary>
	public void FadeMaskWindows(bool fadeIn)
	{
		_MaskTarget = fadeIn ? 1f : 0f;
	}

	public void SetCanBlink_GlyphsSquare(bool canBlink)
	{
		_GlyphsSquareBlink = canBlink;
		// Full alpha leaves the square plainly visible when blinking stops, instead of frozen
		// mid-blink.
		glyphsSquare.alpha = 1f;
	}

	public void SetCanBlink_MobilitySquare(bool canBlink)
	{
		_MobilitySquareBlink = canBlink;
		mobilitySquare.alpha = 1f;
	}
}
