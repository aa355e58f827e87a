/*
 * Drives a charge bar's two scale tweens. Playing either one raises the texture depth to 2015 and
 * centers its pivot, while ResetIdle drops the depth to 2010.
 */
using UnityEngine;

public class scr_UIChargeBarTween : MonoBehaviour {

    public TweenScale idleTween, usingTween;
    public UITexture texture;

    public void ResetAllTweens() {
        idleTween.ResetToBeginning();
        idleTween.enabled = false;
        usingTween.ResetToBeginning();
        usingTween.enabled = false;
    }

    public void ResetIdle() {
        texture.depth = 2010;
        // Restores the Once style that PlayIdle replaced with Loop.
        idleTween.style = UITweener.Style.Once;
        idleTween.ResetToBeginning();
        idleTween.enabled = false;
    }

    public void PlayIdle() {
        texture.depth = 2015;
        texture.pivot = UIWidget.Pivot.Center;
        idleTween.style = UITweener.Style.Loop;
        idleTween.enabled = true;
        // The tween is enabled, rewound, then played forward, so each call starts from the
        // beginning.
        idleTween.ResetToBeginning();
        idleTween.PlayForward();
    }

    public void PlayUsing() {
        texture.depth = 2015;
        texture.pivot = UIWidget.Pivot.Center;
        usingTween.enabled = true;
        usingTween.ResetToBeginning();
        usingTween.PlayForward();
    }
}
