/*
 * Shows a help panel while its button is held during the last-hit tutorial. The tutorial clock is
 * paused while the panel is open and the hand is always driven by the "Glyph" animation bool.
 * Start caches the hand Animator from the "Tuto" panel. Update forces that Animator back to speed
 * 1 whenever the panel is open. CheckForDesactivate is a separate public step that snaps the panel
 * to its tween start or end and shows or hides the hand.
 */
using UnityEngine;
using System.Collections;


public class scr_Button_HelpMe_LastHitTuto : MonoBehaviour
{
    public GameObject myPanel;

    private bool m_IsHoverActive = false;
    private bool _AlreadyOpen;
    private bool m_OnWaitForClick = false;
    private Animator _handAnimator;

    void Start()
    {
        scr_PanelTutorial tuto = scr_PanelManager.Instance.GetOrAddPanel("Tuto").GetComponent<scr_PanelTutorial>();
        _handAnimator = tuto.myHand.GetComponent<Animator>();
    }

    void Update()
    {
        // While the panel is open, a hand Animator frozen at speed 0 is restarted on the next
        // frame.
        if (_AlreadyOpen && _handAnimator.speed == 0)
        {
            _handAnimator.speed = 1;
            float v = _handAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;
        }
    }

    void OnDisable()
    {
        if (m_IsHoverActive)
        {
            m_IsHoverActive = false;
            scr_UserInput.Instance.SetOffensiveSuspend(false);
        }
        m_OnWaitForClick = false;
    }

    void OnHover(bool isOver)
    {
        m_IsHoverActive = isOver;
        scr_UserInput.Instance.SetOffensiveSuspend(isOver);
    }

    void OnPress(bool clicked)
    {
        // Only presses are blocked during the Clicking wait; a release can still close the panel.
        if (clicked && m_OnWaitForClick)
            return;

        StartHelpPanelTween(clicked);
    }

    public void StartHelpPanelTween(bool enable)
    {
        // A matching state returns before the hand effects are reset. The ActiveHandsFX(0) call
        // below runs on every real open or close.
        if (enable == _AlreadyOpen)
            return;

        scr_PanelTutorial tuto = scr_PanelManager.Instance.GetOrAddPanel("Tuto").GetComponent<scr_PanelTutorial>();
        scr_TutorialManager.Instance.ActiveHandsFX(0);

        string animationBool = "Glyph";

        if (!enable)
        {
            // Closing resumes tutorial time, hides the hand and its glyph effects if the hand is
            // showing, and clears the mask.
            scr_TutorialManager.Instance.PauseTheTime(false);
            if (tuto.myHand.activeInHierarchy)
            {
                tuto.myHand.GetComponent<Animator>().SetBool(animationBool, false);
                tuto.myHand.SetActive(false);
                tuto.DeleteAllGlyphFX();
            }

            if (tuto.maskWindows.alpha > 0)
                tuto.maskWindows.alpha = 0;
        }
        else
        {
            scr_TutorialManager.Instance.PauseTheTime(true);
            tuto.maskWindows.alpha = 0;
        }

        if (enable)
        {
            // The panel must be active before its tweens play forward. Play(false) plays them back
            // toward the start.
            myPanel.SetActive(true);
        }
        myPanel.GetComponent<TweenPosition>().Play(enable);
        myPanel.GetComponent<TweenScale>().Play(enable);
        _AlreadyOpen = enable;
    }

    public void CheckForDesactivate()
    {
        // Closed: hide the panel, turn off glyph hand effects, stop the LastHitHelp panel
        // coroutines, reset the hand steps, and put the panel back at its tween start values.
        if (!_AlreadyOpen)
        {
            myPanel.SetActive(false);
            scr_TutorialManager.Instance.HelpingHands_GlyphFXActivation(false);

            scr_PanelManager.Instance.GetOrAddPanel("LastHitHelp").GetComponent<scr_Panel_LastHitHelp>().StopAllCoroutines();

            scr_PanelTutorial tuto = scr_PanelManager.Instance.GetOrAddPanel("Tuto").GetComponent<scr_PanelTutorial>();
            tuto.myHand.GetComponent<scr_HandHelper_Wrapper>().ResetAllStep();

            myPanel.transform.localPosition = myPanel.GetComponent<TweenPosition>().from;
            myPanel.transform.localScale = myPanel.GetComponent<TweenScale>().from;
        }
        else
        {
            // Open: show the hand playing Glyph at normal speed and put the panel at its tween end
            // values.
            string animationBool = "Glyph";

            scr_PanelTutorial tuto = scr_PanelManager.Instance.GetOrAddPanel("Tuto").GetComponent<scr_PanelTutorial>();

            tuto.myHand.SetActive(true);
            var animator = tuto.myHand.GetComponent<Animator>();
            animator.speed = 1;
            animator.SetBool(animationBool, true);

            myPanel.transform.localPosition = myPanel.GetComponent<TweenPosition>().to;
            myPanel.transform.localScale = myPanel.GetComponent<TweenScale>().to;
        }
    }

    /// <summary>
    /// Sets m_OnWaitForClick for 0.5 seconds, during which OnPress ignores presses.
    /// </summary>
    IEnumerator Clicking()
    {
        m_OnWaitForClick = true;
        yield return new WaitForSeconds(0.5f);
        m_OnWaitForClick = false;
    }
}
