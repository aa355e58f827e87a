/*
 * Drives the shield HUD for Mukai by reading the avatar's CurrentShield each frame and comparing
 * it with the previous frame's value. A rise shows the shield elements and resets the vignette
 * tint to fully transparent. A drop replays the break effect, hides the elements and fades the
 * vignette alpha along a curve over vignetingLossDelay unscaled seconds before hiding it. When
 * another character is current, the component deactivates its own GameObject, which also stops its
 * Update.
 */
using System.Collections;
using LoF;
using UnityEngine;

public class scr_HudSpiritShield : MonoBehaviour
{
    public GameObject shieldElements;
    public GameObject breakShieldFX;
    public Renderer vignetingRenderer;
    public Color vignetingNormalColor;
    public AnimationCurve vignetingLossAlpha;
    public float vignetingLossDelay;
    private int _CurrShield;
    private int _CustomDisplayValue;
    private int _LastShield;

    private void Update()
    {
        ProcessVisual();
    }

    private void OnEnable()
    {
        vignetingRenderer.gameObject.SetActive(true);
    }

    private void OnDisable()
    {
        breakShieldFX.SetActive(false);
        vignetingRenderer.gameObject.SetActive(false);
    }

    #region Internal Methods

    private void ProcessVisual()
    {
        bool char_active = scr_GOList.Instance.currentCharacter == CharacterEnum.Mukai;

        if (!char_active)
        {
            gameObject.SetActive(false);
            return;
        }

        scr_Avatar_Mukai a = scr_GOList.Instance.GetCurrentAvatarScript() as scr_Avatar_Mukai;

        // The old value is saved before the new one is read, so each change is acted on once, on
        // the frame it appears.
        _LastShield = _CurrShield;
        _CurrShield = a.CurrentShield;

        if (_CurrShield > _LastShield)
        {
            ActivateShields();
        }
        else if (_CurrShield < _LastShield)
        {
            BreakShield();
            DisableShields();
        }
    }

    private void ActivateShields()
    {
        vignetingRenderer.gameObject.SetActive(true);
        vignetingRenderer.material.SetColor("_TintColor", new Color(0, 0, 0, 0));

        shieldElements.SetActive(true);
        breakShieldFX.SetActive(false);
    }

    private void DisableShields()
    {
        StartCoroutine(DisableShieldsCo());
        shieldElements.SetActive(false);
    }

    private IEnumerator DisableShieldsCo()
    {
        float startTime = Time.unscaledTime;
        float t = 0;

        while (t < 1)
        {
            // Unscaled time keeps the fade running while the game is paused or slowed; the color
            // is set before the loop test, so the last curve sample can be at a t slightly above
            // 1.
            t = (Time.unscaledTime - startTime) / vignetingLossDelay;
            Color color = vignetingNormalColor;
            color.a = vignetingLossAlpha.Evaluate(t);
            vignetingRenderer.material.SetColor("_TintColor", color);
            yield return null;
        }

        vignetingRenderer.gameObject.SetActive(false);
    }

    private void BreakShield()
    {
        // Deactivating first when it is already active forces a fresh enable, so a new break
        // retriggers the effect even while the previous one is still showing.
        if (breakShieldFX.activeSelf) breakShieldFX.SetActive(false);
        breakShieldFX.SetActive(true);
    }

    #endregion
}
