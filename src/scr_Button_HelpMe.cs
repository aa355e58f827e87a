/*
 * Shows a help tooltip while its button is held during a tutorial phase: a press opens the tooltip
 * and a release closes it. Opening pauses the current tutorial phase, turns on the black filter
 * and plays the hand animation for that phase. Closing resumes the phase and removes the hand and
 * its effects. Update keeps the button's panel behind the pause menu while the game is paused, and
 * on iOS it lifts the suspension of offensive input after a long hover. StartHelpPanelTween always
 * ends in CheckForDesactivate, which snaps the tooltip to its tween start or end and shows or
 * hides it.
 */
using UnityEngine;
using System.Collections;

public class scr_Button_HelpMe : MonoBehaviour 
{
    public GameObject tooltipsPanel;
    public GameObject popUpPanel;
    public GameObject glowFX;
    public static bool _Desactivated;

    public bool isTutorial = true;
    public bool useTweener = true;

    /// <summary>
    /// Selects the hand animation bool (1 Move, 2 Shoot, 0 or 4 Glyph, anything else none). Any
    /// phase other than 0 also makes the open and close paths pause or resume phases[currentPhase -
    /// 1], so currentPhase must be at least 1 then.
    /// </summary>
    public int phase;

    /// <summary>
    /// Tracks whether the tooltip is open, so repeated open or close requests are ignored.
    /// </summary>
    public bool _AlreadyOpen { get; set; }

    /// <summary>
    /// When true, presses never reach the tween, and an open state hides the tooltip panel instead
    /// of placing it.
    /// </summary>
    public bool _Forced { get; set; }

    private bool m_IsHoverActive = false;
    private bool m_OnWaitForClick = false;
    private UIPanel _parent;
    /// <summary>
    /// Parent panel depth cached at Start, restored by Update when the game leaves pause.
    /// </summary>
    private int _initialDepth;


    private void Start()
    {
        _parent = transform.parent.GetComponent<UIPanel>();
        _initialDepth = _parent.depth;
    }

    private void OnDisable()
    {
        if (m_IsHoverActive)
        {
            m_IsHoverActive = false;
            scr_UserInput.Instance.SetOffensiveSuspend(false);
        }

        m_OnWaitForClick = false;

        // In tutorial phase 4, disabling the button also deletes the "Phase 4" panel.
        if (scr_TutorialManager.Instance.currentPhase == 4)
        {
            scr_PanelManager.Instance.DeletePanel("Phase 4");
        }
        
    }

    private float _hoverTimer;
    private bool _isHover;

    void Update()
    {
        // On iOS a hover that has lasted at least 1 unscaled second re-enables offensive input on
        // every later frame while the hover goes on, even though OnHover suspended it. The timer
        // goes back to 0 as soon as the hover ends.
        if (scr_PerformanceManager.instance.isIOS)
        {
            if (_isHover)
            {
                _hoverTimer += Time.unscaledDeltaTime;
            }
            else
            {
                _hoverTimer = 0;
            }

            if (_hoverTimer >= 1)
            {
                scr_UserInput.Instance.SetOffensiveSuspend(false);
            }
        }

        if (isTutorial)
        {
            if (scr_InGamePauseButton.onPause)
            {
                // While paused, the panel drops to depth 0 and its collider is disabled so the
                // pause menu sits on top. The depth checks make Invalidate run only on the frame
                // the state changes.
                if (_parent.depth != 0)
                {
                    _parent.depth = 0;
                    _parent.Invalidate(true);
                    GetComponent<Collider>().enabled = false;
                }
            }
            else
            {
                if (_parent.depth != _initialDepth)
                {
                    _parent.depth = _initialDepth;
                    _parent.Invalidate(true);
                    GetComponent<Collider>().enabled = true;
                }
            } 
        }
    }

    void OnHover(bool isOver)
    {
        m_IsHoverActive = isOver;
        scr_UserInput.Instance.SetOffensiveSuspend(isOver);
        _isHover = isOver;
    }

    void OnPress(bool clicked)
    {
        // Presses are ignored while paused in a tutorial, during the Clicking wait, or while the
        // tutorial popup is showing. Releases pass the first two checks, so a tooltip opened
        // before the wait can still close.
        if (clicked && isTutorial && scr_InGamePauseButton.onPause)
            return;

        if (clicked && m_OnWaitForClick)
            return;
        if (isTutorial && popUpPanel != null && popUpPanel.activeSelf)
            return;

        if (!_Forced)
        {
            StartHelpPanelTween(clicked);
        }
    }

    public void StartHelpPanelTween(bool enable)
    {
        // Leaves the tweens untouched when the requested state matches the current one, so a
        // release without an earlier open does nothing.
        if (enable == _AlreadyOpen)
            return;

        scr_PanelTutorial tuto = scr_PanelManager.Instance.GetOrAddPanel("Tuto").GetComponent<scr_PanelTutorial>();

        if (isTutorial)
        {
            string animationBool = string.Empty;
            switch (phase)
            {
                case 1: animationBool = "Move"; break;
                case 2: animationBool = "Shoot"; break;
                case 0: case 4: animationBool = "Glyph"; break;
            }

            // Closing path: resume the phase, hide the hand and glyph effects, remove the basic
            // attack effect in phase 2, fade out the mask if it is visible, and turn off the black
            // filter.
            if (!enable)
            {
                if (phase != 0)
                {
                    scr_TutorialManager.Instance.phases[scr_TutorialManager.Instance.currentPhase - 1].ResumePhase();
                }

                if (animationBool != string.Empty && tuto.myHand.activeInHierarchy)
                {
                    tuto.myHand.GetComponent<Animator>().SetBool(animationBool, false);
                    tuto.myHand.SetActive(false);
                    tuto.DeleteAllGlyphFX();
                }

                if (phase == 2)
                {
                    tuto.DeleteBasAttFX();
                }

                if (tuto.maskWindows.alpha > 0)
                    tuto.FadeMaskWindows(false);
                scr_PanelManager.Instance.EnableBlackFilter(false);
            }
            else
            {
                if (phase != 0)
                {
                    scr_TutorialManager.Instance.phases[scr_TutorialManager.Instance.currentPhase - 1].PausePhase();
                }

                if (animationBool != string.Empty)
                    tuto.maskWindows.alpha = 0;

                if (phase == 2)
                {
                    tuto.CreateBasAttFX();
                }
                scr_PanelManager.Instance.EnableBlackFilter(true);
            }
        }

        // The panel is activated before the tweens play on open. Play(false) runs them backwards
        // toward their start.
        if (enable)
        {
            tooltipsPanel.SetActive(enable);
        }
        _AlreadyOpen = enable;
        tooltipsPanel.GetComponent<TweenPosition>().Play(enable);
        tooltipsPanel.GetComponent<TweenScale>().Play(enable);
        CheckForDesactivate();
    }

    public void CheckForDesactivate()
    {
        // Closed state: hide the tooltip at once. In phase 0 or 4, also turn off the glyph hand
        // effects, stop the Phase 4 panel coroutines (phase 4 only) and reset the hand steps. Then
        // put position and scale back to the tween start values so the next open begins from
        // there.
        if (!_AlreadyOpen)
        {
            tooltipsPanel.SetActive(false);

            if (scr_TutorialManager.Instance.currentPhase == 4 || scr_TutorialManager.Instance.currentPhase == 0)
            {
                scr_TutorialManager.Instance.HelpingHands_GlyphFXActivation(false);
                if(scr_TutorialManager.Instance.currentPhase == 4)
                    scr_PanelManager.Instance.GetOrAddPanel("Phase 4").GetComponent<scr_PanelPhase_Phase4>().StopAllCoroutines();
                scr_PanelTutorial tuto = scr_PanelManager.Instance.GetOrAddPanel("Tuto").GetComponent<scr_PanelTutorial>();
                tuto.myHand.GetComponent<scr_HandHelper_Wrapper>().ResetAllStep();
            }

            var tweenPos = tooltipsPanel.GetComponent<TweenPosition>();
            tooltipsPanel.transform.localPosition = tweenPos.from;
            tweenPos.ResetToBeginning();

            var tweenScale = tooltipsPanel.GetComponent<TweenScale>();
            tooltipsPanel.transform.localScale = tweenScale.from;
            tweenScale.ResetToBeginning();

        }
        else
        {
            string animationBool = string.Empty;
            switch (phase)
            {
                case 1: animationBool = "Move"; break;
                case 2: animationBool = "Shoot"; break;
                case 0: case 4: animationBool = "Glyph"; break;
            }


            // Open state: show the hand with the phase's animation bool at normal speed, then jump
            // the tooltip to the tween end values. When forced, the tooltip panel is hidden
            // instead.
            scr_PanelTutorial tuto = scr_PanelManager.Instance.GetOrAddPanel("Tuto").GetComponent<scr_PanelTutorial>();

            tuto.myHand.SetActive(true);
            var animator = tuto.myHand.GetComponent<Animator>();
            animator.SetBool(animationBool, true);
            animator.speed = 1;

            if (!_Forced)
            {
                tooltipsPanel.transform.localPosition = tooltipsPanel.GetComponent<TweenPosition>().to;
                tooltipsPanel.transform.localScale = tooltipsPanel.GetComponent<TweenScale>().to;

            }
            else
            {
                tooltipsPanel.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Blocks new presses for 0.5 seconds through m_OnWaitForClick while it runs.
    /// </summary>
    IEnumerator Clicking()
    {
        m_OnWaitForClick = true;
        yield return new WaitForSeconds(0.5f);
        m_OnWaitForClick = false;
    }
}
