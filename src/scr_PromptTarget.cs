/*
 * Shows a localized prompt label and animates it with position, rotation and scale tweens
 * described by a PromptData. ShowPrompt takes the message key from the mobile or PC list and
 * styles the label. It starts each enabled tween from the stored original values and can hide or
 * re-run the prompt after tweenDuration seconds. EndPrompt only hides the label.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class scr_PromptTarget : MonoBehaviour
{
    public UILabel tapToTargetLabel;
    public List<String> promptMessageList = new List<string>(); 
    public List<String> promptMessageListPC = new List<string>(); 
    public TweenPosition positionTweener;
    public TweenRotation rotationTweener;
    public TweenScale scalingTweener;
    public Vector3 originalPosition;
    public Vector3 originalRotation;
    public Vector3 originalScale;
    public GameObject fxWrongTargetPrefab;
    public Transform fxWrongTargetSocket;

    private bool _CanScale;

    void Awake()
    {
        // The label starts hidden, holding the default prompt text, until ShowPrompt runs.
        tapToTargetLabel.gameObject.SetActive(false);
        tapToTargetLabel.text = Localization.Get("DefaultPrompt");
    }

    public void EndPrompt()
    {
        tapToTargetLabel.gameObject.SetActive(false);
    }

    public void ShowPrompt(PromptData promptData)
    {
        tapToTargetLabel.gameObject.SetActive(true);
        // Both lists are read at the same promptMessageIndex, so each needs an entry there; the
        // chosen string is a localization key, not display text.
        tapToTargetLabel.text = Localization.Get(scr_PerformanceManager.instance.BehaveLikeIOS ? promptMessageList[promptData.promptMessageIndex] : promptMessageListPC[promptData.promptMessageIndex]);
        tapToTargetLabel.color = promptData.promptMessageColor;
        tapToTargetLabel.fontSize = promptData.promptMessageFontSize;
        // MarkAsChanged comes after the text, colour and size changes so the label is rebuilt with
        // all of them.
        tapToTargetLabel.MarkAsChanged();

        if (promptData.moving)
        {
            // Each tween restarts from the stored original value rather than the current one, so
            // repeated prompts replay the same motion.
            positionTweener.from = originalPosition;
            positionTweener.to = promptData.movingDestination;
            positionTweener.duration = promptData.tweenDuration;
            positionTweener.style = promptData.movingStyle;
            positionTweener.SendMessage("Play", SendMessageOptions.DontRequireReceiver);
            
        }

        if (promptData.rotating)
        {
            rotationTweener.from = originalRotation;
            rotationTweener.to = promptData.rotatingDestination;
            rotationTweener.duration = promptData.tweenDuration;
            rotationTweener.style = promptData.rotatingStyle;
            rotationTweener.SendMessage("Play", SendMessageOptions.DontRequireReceiver);
        }

        if (promptData.scaling)
        {
            scalingTweener.from = originalScale;
            scalingTweener.to = promptData.scalingDestination;
            scalingTweener.duration = promptData.tweenDuration;
            scalingTweener.style = promptData.scalingStyle;
            scalingTweener.SendMessage("Play", SendMessageOptions.DontRequireReceiver);
        }

        if (promptData.repeatPromptAtEnd)
        {
            if (promptData.canSetForRepeat)
                promptData.canSetForRepeat = false;

            // RepeatPrompt calls ShowPrompt again with the same data after tweenDuration, and that
            // call schedules another repeat, so the prompt keeps cycling while repeatPromptAtEnd
            // stays true.
            StartCoroutine(RepeatPrompt(promptData));
        }

        if (promptData.endPromptAtTweenEnd)
        {
            // Hides the label tweenDuration seconds later; nothing here stops the coroutine, so a
            // hide scheduled by an earlier call still fires.
            StartCoroutine(EndPromptCo(promptData));
        }
    }

    /// <summary>
    /// Waits delayBeforeStart seconds of scaled time, then starts the given tweener with a Play
    /// message.
    /// </summary>
    IEnumerator StartTweenerWithDelay(UITweener tweenerToStart, float delayBeforeStart)
    {
        yield return new WaitForSeconds(delayBeforeStart);
        tweenerToStart.SendMessage("Play", SendMessageOptions.DontRequireReceiver);
    }

    IEnumerator RepeatPrompt(PromptData pData)
    {
        yield return new WaitForSeconds(pData.tweenDuration);
        ShowPrompt(pData);
    }

    IEnumerator EndPromptCo(PromptData pData)
    {
        yield return new WaitForSeconds(pData.tweenDuration);
        EndPrompt();
    }
}

/// <summary>
/// Describes one prompt for ShowPrompt: which message, how it looks, which tweens run toward which
/// targets and styles, their shared duration, and whether the prompt hides or repeats afterwards.
/// By default the text is white at size 50 and the scale target is one.
/// </summary>
public class PromptData
{
    public int promptMessageIndex;
    public int promptMessageFontSize = 50;
    public Color promptMessageColor = Color.white;

    public bool moving;
    public bool rotating;
    public bool scaling;

    public Vector3 movingDestination = Vector3.zero;
    public Vector3 rotatingDestination = Vector3.zero;
    public Vector3 scalingDestination = Vector3.one;

    public UITweener.Style movingStyle;
    public UITweener.Style rotatingStyle;
    public UITweener.Style scalingStyle;
    public float tweenDuration;

    public bool endPromptAtTweenEnd;

    public bool repeatPromptAtEnd;
    public int repeatAmount;
    public bool canSetForRepeat;
}
