using System.Collections.Generic;
using System.Linq;
using LoF;
using UnityEngine;
using System.Collections;

public class scr_PanelManager : MonoBehaviour
{
    public static scr_PanelManager Instance { get { return _instance; } }

    private static scr_PanelManager _instance;
    public List<UIPanel> panels = new List<UIPanel>();
    public List<GameObject> kit3D = new List<GameObject>();
    public List<GameObject> exitUI = new List<GameObject>();


    #region Variables_1 : Vignette and Helper -------------------------
    public bool debugBlackScreen;
    public GameObject buttonHelp;
    public UIPanel vignetingPanel;
    public Texture2D vignet_01;
    public Texture2D vignet_02;
    #endregion

    public GameObject container2d;
    public GameObject container3d;
    public GameObject hudPanelPrefab;
    public ExitButton_Parameters exitButtonParameters;

    public scr_Panel_BlackSlider blackSlider;

    #region Variables_SceneTransition - Drap Noirs ( black%white screen )
    public scr_Panel_Cinematic cinematic;
    public scr_Panel_Cinematic sidebars;

	private Vector2 screenSize;

    //Encore des variables un peu cryptique mais apparement on peu activer/desactiver le panel transition avec des coefs dans les variables.

    public UIPanel superBlackScreenPanel;
    public float superBlackScreenFadeInRate;
    public float superBlackScreenFadeOutRate;

    // Alpha du Black screen avec dddes difs dans les variables
    public UIPanel blackScreenPanel;
    public float blackScreenFadeInRate;
    public float blackScreenFadeOutRate;

    // WTF is that ? Le panel Black Filter
    public UIPanel blackFilterPanel;
    public float blackFilterFadeInRate;
    public float blackFilterFadeOutRate;

    public scr_PanelToolTip toolTipPanel;

    public UIPanel moviePlayer;
    #endregion

    public float lockButtonTime;
    public float toolTipIosDelay = 2f;
    public float lockButtonTimePC = 0.05f;

    private bool _ButtonLock;


    #region Variables_3 : pendings :: Chacun pour leur fin ;)
    private List<PendingPower> _PendingPowerList = new List<PendingPower>();
    private List<PendingPower> _PendingPowerDeleteList = new List<PendingPower>();
    #endregion



    public int menuOpened { get; set; }
    public bool forcedNonWidescreenState { get; set; }

    public bool isWidescreen { get; set; }
    public bool isWidescreenHUD { get; set; }


    public bool _ImInTalentTree { get; private set; }

    #region Access & Get Panel
    private scr_PanelCard m_CardPanel;

    private UIPanel _PanelLevel;
    private scr_PanelLevel _PanelLevelScript;

    private UIPanel _PanelTuto;
    #endregion

    #region HUD That SHOULD BE in scr_PanelLevel! -- Fade/Unhide panel aka: "Hey des yeux, VOTRE ÉCRAN." ¯\_(ツ)_/¯
    private Coroutine _GamePlayUIFader;
    private float _GamePlayUIGoal;
    #endregion



    #region Partie Scene Transition - Aka: "Hey des highlights, Vous redescendez." ¯\_(ツ)_/¯
    private Coroutine _BlackScreenCoroutine;
    private bool _ResetBlackScreenColor;
    private Coroutine _SuperBlackScreenCoroutine;
    private bool _ResetSuperBlackScreenColor;

    // Doesn't seems to ALWAYS be used but we do reset correctly the var.
    private Coroutine _BlackFilter;
    #endregion
    #region Partie Gamepad Navigation
    public bool imInTalentTree { get { return _ImInTalentTree; } set { _ImInTalentTree = value; } }
    public bool inBossRunePanel { get; set; }
    public bool waitForEquipFX { get; set; }
    public bool onCardTranslation { get; set; }
    public bool OnCameraEvent { get; set; }
    public bool onEnteringTable { get; set; }
    public bool tableMusicIsOn { get; set; }
    public bool inMetaAltar { get; set; }
    public bool triedPopQuickCastIntro { get; set; }

    public List<GameObject> focusStack = new List<GameObject>();
    public Dictionary<string, string> pageLastSelection = new Dictionary<string, string>(); // Allow page to pop up in the middle without everything being FUCKED UP!

    private List<UIPanel> _HiddenPanels = new List<UIPanel>();

    private Coroutine _ToolTipCloser;

    private bool _pauseQueued = false;
    #endregion

    void Awake()
    {
        if (_instance != null)
        {
            GameObject.Destroy(gameObject);
            return;
        }

        RefreshScreenSize();

        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        RefreshWidescreen();
    }

    public void HideThisPanel(string name)
    {
        StartCoroutine(HideThisPanelCo(name));
    }

    public void UnhidePanel(string name)
    {
        StartCoroutine(UnhidePanelCo(name));
    }

    public void HideAllPanels()
    {
        StartCoroutine(HideAllPanelsCo(true));
    }

    /// <summary>
    /// Waits for the end of the frame so that panels opened earlier in the same frame are already
    /// in the list and get hidden too.
    /// </summary>
    private IEnumerator HideAllPanelsCo(bool dontHidePause)
    {
        yield return new WaitForEndOfFrame();

        for (int j = 0; j < panels.Count; j++)
        {
            // Pause and last-hit help stay visible through a hide-all, whatever the dontHidePause
            // argument says, and they are never added to _HiddenPanels, so UnHideAllPanels never
            // touches them.
            if (panels[j].name == "Panel_Pause") // fuck you pause
                continue;
            if (panels[j].name == "Panel_LastHitHelp") // fuck you help
                continue;

            if (panels[j].gameObject.activeSelf)
            {
                if (scr_UserInput.Instance.usingController)
                {
                    if (HasMenuWrapper(panels[j].gameObject))
                    {
                        // Only the page on top of the focus stack records its selection here, so a
                        // page buried under a popup keeps the choice it saved when it lost focus.
                        if (PageHaveFocus(panels[j].GetComponentInChildren<scr_Panel_MenuWrapper>()))
                        {
                            // Panel names carry a six-character "Panel_" prefix; stripping it
                            // gives the page key that SaveMemory and LoadMemory use, so
                            // "Panel_Options" is stored under "Options".
                            var panelName = panels[j].name.Remove(0, 6);
                            SaveMemory(panelName);
                        }
                    }
                }

                panels[j].gameObject.SetActive(false);
                _HiddenPanels.Add(panels[j]);
            }
        }

        // The hidden pages all lost focus at once, so the stack is emptied rather than popped;
        // restoring the panels later does not push them back on.
        focusStack.Clear();
    }

    public void UnHideAllPanels()
    {
        StartCoroutine(UnHideAllPanelsCo());
    }

    private IEnumerator UnHideAllPanelsCo()
    {
        // One frame plus end of frame lets any hide that was queued in the same frame finish
        // first; otherwise it could switch these panels straight back off.
        yield return null;
        yield return new WaitForEndOfFrame();

        for (int i = 0; i < _HiddenPanels.Count; ++i)
        {
            // Entries may have been destroyed while hidden, and a panel that was already reopened
            // is left as it is.
            if (_HiddenPanels[i] != null && !_HiddenPanels[i].gameObject.activeSelf)
            {
                _HiddenPanels[i].gameObject.SetActive(true);
            }
        }
        _HiddenPanels.Clear();
    }

    private IEnumerator HideThisPanelCo(string name)
    {
        if (name == "Vigneting")
        {
            vignetingPanel.gameObject.
                SetActive(false);
            yield break;
        }

        for (int i = 0; i < panels.Count; i++)
        {
            // Every panel with a matching name is handled, so duplicates are all hidden, and the
            // matching "_3DKit" object below goes with them.
            if (panels[i].name == "Panel_" + name)
            {
                if (HasMenuWrapper(panels[i].gameObject))
                {
                    // The selection is saved as the page leaves focus, so the same entry can be
                    // restored by UnhidePanelCo or by AddPanel.
                    RemoveFocus(panels[i].gameObject);
                    SaveMemory(name);
                }
                panels[i].gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < kit3D.Count; i++)
        {
            if (kit3D[i].name == name + "_3DKit")
            {
                kit3D[i].SetActive(false);
            }
        }

        yield return new WaitForEndOfFrame();
    }

    public IEnumerator UnhidePanelCo(string name)
    {
        if (name == "Vigneting")
        {
            vignetingPanel.gameObject.SetActive(true);
            yield break;
        }

        for (int i = 0; i < panels.Count; i++)
        {
            if (panels[i].name == "Panel_" + name)
            {
                panels[i].gameObject.SetActive(true);

                if (HasMenuWrapper(panels[i].gameObject))
                {
                    // Focus is pushed before the memory is loaded so that the reopened page
                    // becomes the top of the stack when its startsSelected flags are rewritten.
                    AddFocus(panels[i].gameObject);
                    LoadMemory(name, panels[i].gameObject);
                }
            }
        }
        yield return new WaitForEndOfFrame();
    }

    public void HideGamePlayUIPanel(bool instant = false)
    {
        // Stops any fade in progress first; two faders moving in opposite directions would each
        // keep writing alpha every frame.
        StopGamePlayUIFader();

        if (_PanelLevel == null)
            return;

        if (instant)
        {
            _PanelLevel.alpha = 0;
            _PanelLevel.gameObject.SetActive(false);
        }
        else
        {
            FadeGamePlayUI(0f);
        }
    }

    public void UnhideGamePlayUIPanel(bool instant = false)
    {
        StopGamePlayUIFader();
        StartCoroutine(UnhideGamePlayUIPanelCo(instant));
    }

    private IEnumerator UnhideGamePlayUIPanelCo(bool instant)
    {
        // AddPanel calls this right after instantiating Panel_Level; one frame lets
        // scr_PanelLevel.Awake run before OnEnableHudComponents uses it.
        yield return null; // Wait for scr_PanelLevel.Awake to be executed.
        _PanelLevel.gameObject.SetActive(true);
        _PanelLevelScript.OnEnableHudComponents();

        if (instant)
        {
            _PanelLevel.alpha = 1f;
        }
        else
        {
            FadeGamePlayUI(1f);
        }
    }

    private void StopGamePlayUIFader()
    {
        if (_GamePlayUIFader != null)
            StopCoroutine(_GamePlayUIFader);
    }

    private void FadeGamePlayUI(float goal)
    {
        _GamePlayUIFader = StartCoroutine(GamePlayUIFaderCo(goal));
    }

    private IEnumerator GamePlayUIFaderCo(float goal)
    {
        float currentLevel = _PanelLevel.alpha;

        if (currentLevel == goal)
            yield break;

        bool upward = (goal - currentLevel) > 0f;

        while (currentLevel != goal)
        {
            yield return null;

            // Real time is used so the fade still runs while the game is paused; at 4 per second a
            // full fade from 0 to 1 takes 0.25 s.
            float diff = Time.unscaledDeltaTime * 4f;

            if (upward)
            {
                currentLevel += diff;
                // Clamped to the goal so the exit test `currentLevel != goal` can be met exactly
                // instead of overshooting forever.
                if (currentLevel > goal)
                    currentLevel = goal;
            }
            else
            {
                currentLevel -= diff;
                if (currentLevel < goal)
                    currentLevel = goal;
            }

            _PanelLevel.alpha = currentLevel;
        }

        // The panel is deactivated only after fading out, so a fade-in leaves it enabled.
        if (!upward) _PanelLevel.gameObject.SetActive(false);
    }

    public void HideUIElementForTable()
    {
        StartCoroutine(HideUIElementForTableCo());
    }

    public void UnhideUIElementForTable()
    {
        StartCoroutine(UnhideUIElementForTableCo());
    }

    private IEnumerator HideUIElementForTableCo()
    {
        yield return new WaitForEndOfFrame();
        GetPanelLevel().ActivateCardListObject(false);
        HideExitUI();
        // Bon je sais pas trop pourquoi mais voilou voilout ><
        yield return new WaitForSeconds(scr_PowerInfoManager.instance.passive.lowHealthHeal.fxDelay);
        scr_PowerInfoManager.instance.passive.lowHealthHeal.Trigger();
    }

    private IEnumerator UnhideUIElementForTableCo()
    {
        yield return new WaitForEndOfFrame();
        _PanelLevelScript.ActivateCardListObject(true);
        // The aggro info is hidden unless the level is still running inside a combat room; a
        // missing room counts as not combat and also hides it.
        if (scr_GameManager.Instance.currentGameState.currentLevelState == LoF.inGameState.VictoryScreen || scr_GOList.Instance.GetCurrentRoom() == null || scr_GOList.Instance.GetCurrentRoomScript().myConfig.roomType != LoF.roomTypeEnum.Combat)
        {
            yield return new WaitForEndOfFrame();
            _PanelLevel.gameObject.GetComponent<scr_AggroPanel>().HideAggroInfo();
        }
    }

    public void HideTable()
    {
        StartCoroutine(HideTableCo());
    }

    private IEnumerator HideTableCo()
    {
        if (buttonHelp)
            buttonHelp.SetActive(false);

        // In the cards tutorial the table kit has a different name, so both the hide and the
        // unhide paths must use the same ternary.
        string nameToFind = scr_GameManager.Instance.inTutorial == InTutorialEnum.CardsTutorial ? "TowerTutorial_3DKit" : "Tower_3DKit";

        for (int i = 0; i < kit3D.Count; i++)
        {
            if (kit3D[i].name == nameToFind)
            {
                kit3D[i].SetActive(false);
                break;
            }
        }

        yield return null;
    }

    public void UnhideTable()
    {
        StartCoroutine(UnhideTableCo());
    }

    private IEnumerator UnhideTableCo()
    {
        if (buttonHelp)
            buttonHelp.SetActive(true);

        string nameToFind = scr_GameManager.Instance.inTutorial == InTutorialEnum.CardsTutorial ? "TowerTutorial_3DKit" : "Tower_3DKit";

        for (int i = 0; i < kit3D.Count; i++)
        {
            if (kit3D[i].name == nameToFind)
            {
                kit3D[i].SetActive(true);
                // The table is moved back to the container origin every time it is shown, which
                // drops any offset it was given while hidden.
                kit3D[i].transform.localPosition = new Vector3(0, 0, 0);
                break;
            }
        }

        yield return new WaitForEndOfFrame();
    }

    public void HideExitUI(bool onContainer = false)
    {
        if (onContainer)
        {
            GetPanelLevel().ActiveExitContainer(false);
            return;
        }
        GetPanelLevel().DesactiveAllFXs();
        // Called with true when hiding and with false in UnhideExitUI, so the flag tracks the
        // opposite of the buttons' visibility.
        GetPanelLevel().SetExitUIActivation(true);
        // GetExitUI returns null for a button that is absent or destroyed; the SetActive wrapper
        // skips those.
        SetActive(GetExitUI("leftExitButton"), false);
        SetActive(GetExitUI("rightExitButton"), false);
        SetActive(GetExitUI("bothExitButton"), false);
        SetActive(GetExitUI("exitTutorial"), false);
    }

    private void SetActive(GameObject obj, bool activate)
    {
        if (obj)
            obj.SetActive(activate);
    }

    public void UnhideExitUI(bool onContainer = false)
    {
        if (onContainer)
        {
            GetPanelLevel().ActiveExitContainer(true);
            return;
        }
        SetActive(GetExitUI("leftExitButton"), true);
        SetActive(GetExitUI("rightExitButton"), true);
        SetActive(GetExitUI("bothExitButton"), true);

        GetPanelLevel().SetExitUIActivation(false);

        if (scr_GameManager.Instance.inTutorial == InTutorialEnum.CardsTutorial && !scr_GOList.Instance.GetPlayerScript().dontShowExitTutorial)
        {
            scr_TutorialManager.Instance.ShowExitTutorial();
        }
    }

    #region Deletes ( UNBURN THE BOATS, NOW.. ( for posterity.. logic.. meaning.. whatever) )

    public void DeletePanel(string name, bool unloadAsset = true)
    {
        // While the game is quitting, no coroutine is started, because objects may already be torn
        // down.
        if (scr_GameManager.gameQuitting)
            return;

        StartCoroutine(DeletePanelCo(name, unloadAsset));
    }

    /// <summary>
    /// Removes every panel whose parent is the given panel, so nested panels from the tutorial drop
    /// out of the list before it is destroyed.
    /// </summary>
    public void PurgePanel(UIPanel panelToPURGE)
    {
        if (panelToPURGE == null)
            return;

        for (int i = 0; i < panels.Count; i++)
        {
            if (panels[i].transform.parent == panelToPURGE.transform)
            {
                panels.RemoveAt(i);
                // Steps back one index after RemoveAt so the element that shifted into slot i is
                // not skipped.
                i = i - 1;
            }
        }
    }

    public IEnumerator DeletePanelCo(string name, bool unloadAsset)
    {

        if (name == "Level")
        {
            // The cached Level references are cleared before the destroy, so GetPanelLevel returns
            // null from now on.
            _PanelLevel = null;
            _PanelLevelScript = null;
        }
        else if (name == "Tuto")
        {
            // The two frames give the purge time to settle before the reference is cleared and the
            // panel itself is destroyed below.
            PurgePanel(_PanelTuto);
            yield return null;
            yield return null;
            _PanelTuto = null;
        }

        for (int i = 0; i < panels.Count; i++)
        {
            if (panels[i].name == "Panel_" + name)
            {

                GameObject pnl = panels[i].gameObject;
                // Steps back one index after the removal so the element that shifted into slot i
                // is not skipped.
                panels.Remove(panels[i]);
                i--;
                if (HasMenuWrapper(pnl))
                {
                    RemoveFocus(pnl);
                    // The selection is saved before Destroy; Destroy takes effect at the end of
                    // the frame, so UICamera.selectedObject is still valid here.
                    SaveMemory(name);
                }
                GameObject.Destroy(pnl);
            }
        }
        for (int i = 0; i < kit3D.Count; i++)
        {
            if (kit3D[i].name == name + "_3DKit")
            {
                GameObject go = kit3D[i];
                kit3D.Remove(kit3D[i]);
                i--;
                // The kit is destroyed immediately, so a kit with the same name can be added in
                // this same frame without Get3DKit finding the old one.
                GameObject.DestroyImmediate(go);
            }
        }

        if (unloadAsset)
        {
        }
    }

    public void DeleteTable()
    {
        StartCoroutine(DeleteTableCo());
    }

    public IEnumerator DeleteTableCo()
    {
        // Unhide 3D Object aka: Table
        GameObject toDel = null;

        for (int i = 0; i < kit3D.Count; i++)
        {
            // Only the first kit whose name starts with "Tower" is removed; that prefix already
            // covers "TowerTutorial". If none is found, Destroy receives null.
            if (kit3D[i].name.StartsWith("Tower") || kit3D[i].name.StartsWith("TowerTutorial"))
            {
                toDel = kit3D[i];
                kit3D.Remove(toDel);
                break;
            }
        }

        GameObject.Destroy(toDel);

        // Unhide UI
        if (buttonHelp == null)
            yield break;
        GameObject help = this.buttonHelp;
        // The field is cleared before waiting so other code stops using the help button while it
        // waits to be destroyed.
        this.buttonHelp = null;

        yield return new WaitForEndOfFrame();
        NGUITools.DestroyImmediate(help);
    }

    private IEnumerator DeleteBlackScreen()
    {
        yield return new WaitForEndOfFrame();
        for (int i = 0; i < panels.Count; i++)
        {
            if (panels[i].name == "Panel_BlackScreen")
            {
                panels[i].gameObject.SetActive(false);
            }
        }
    }

    public void Delete3DKitFromList(GameObject kit)
    {
        kit3D.Remove(kit);
    }

    //To delete every panel when we reset the game
    public void DeleteAllPanel(bool ignoreLoading = true, bool ignoreBackground = false)
    {
        // Loading, Background when asked for, and the tester title screen survive the reset; every
        // other panel and every kit is destroyed.
        List<UIPanel> tmpList = new List<UIPanel>();
        for (int i = 0; i < exitUI.Count; i++)
        {
            GameObject.Destroy(exitUI[i].gameObject);
        }
        for (int i = 0; i < panels.Count; i++)
        {
            // Destroyed panels can still sit in the list as null entries and are dropped here.
            if (panels[i] == null)
                continue;

            if (ignoreLoading && panels[i].name == "Panel_Loading")
            {
                tmpList.Add(panels[i]);
            }
            else if (ignoreBackground && panels[i].name == "Panel_Background")
            {
                tmpList.Add(panels[i]);
            }
            else if (panels[i].name == "Panel_TesterTitleScreen") //  To add in Xcode
            {
                tmpList.Add(panels[i]);
            }
            else
            {
                NGUITools.Destroy(panels[i].gameObject);
            }
        }
        for (int i = 0; i < kit3D.Count; i++)
        {
            NGUITools.Destroy(kit3D[i].gameObject);
        }
        panels = tmpList;
        kit3D = new List<GameObject>();

        exitUI = new List<GameObject>();

        focusStack.Clear();

        _PanelLevelScript = null;
        _PanelLevel = null;
        _PanelTuto = null;
    }

    #endregion
    public void CreateLifebar(scr_LifebarManager lifebarScript)
    {
        // Cleanup.
        if (lifebarScript.lifebarPartList == null || lifebarScript.lifebarPartList.Count > 0)
        {
            if (lifebarScript.lifebarPartList != null)
            {
                for (int i = 0; i < lifebarScript.lifebarPartList.Count; i++)
                {
                    GameObject.Destroy(lifebarScript.lifebarPartList[i]);
                }
            }
            lifebarScript.lifebarPartList = new List<GameObject>();
        }


        // The gaps sit between segments. Example: max life 4, length 100, space 4 gives 3 gaps, 88
        // px to share and 22 px per part, placed at x = 0, 26, 52 and 78.
        int spaceNumber = (lifebarScript.currentMaxLife - 1);
        float barPartSpace = lifebarScript.barLength - spaceNumber * lifebarScript.spaceBetweenPart;
        float partLength = barPartSpace / lifebarScript.currentMaxLife;

        for (int i = 0; i < lifebarScript.currentMaxLife; i++)
        {
            GameObject go = (GameObject)GameObject.Instantiate(lifebarScript.lifebarPartPrefab);
            go.transform.parent = lifebarScript.transform;
            UITexture UITex = go.GetComponent<UITexture>();
            UITex.pivot = UIWidget.Pivot.Left;

            if (i == 0)
            {
                // Use the default value for the first bar.
                go.transform.localPosition = Vector3.zero;
            }
            else
            {
                go.transform.localPosition = new Vector3(i * (partLength + lifebarScript.spaceBetweenPart), 0, 0);
            }
            go.transform.localScale = Vector3.one;
            // The width is truncated to an int, so up to one pixel is lost per segment and the bar
            // can end slightly short of barLength.
            UITex.width = (int)partLength;
            go.GetComponent<scr_SelfResetTextureAfterTween>().Init();
            go.name = "Lifebar Part #" + i;
            lifebarScript.lifebarPartList.Add(go);
        }
    }
    #region Partie Transition ( Cum-ODE ?! ).. ')
    public void EnableMoviePlayer(bool enable)
    {
        moviePlayer.gameObject.SetActive(enable);
    }

    public void RefreshScreenSize()
    {
        StartCoroutine(RefreshScreenSizeCo());
    }

    IEnumerator RefreshScreenSizeCo()
    {
        // Waits for the end of the frame so the panel's view size reflects the current resolution.
        yield return new WaitForEndOfFrame();
        screenSize = sidebars.GetComponent<UIPanel>().GetViewSize();
        // The aspect ratio is clamped between the sidebar minimum and maximum; for example
        // 1920x1080 gives 1.78 before clamping.
        sidebars.currScreenSize = Mathf.Max(Mathf.Min(screenSize.x / screenSize.y, sidebars.maxSize), sidebars.minSize);
        sidebars.SetNewSize(sidebars.currScreenSize, 0, CurveType.SmoothLinear, true);

        RefreshWidescreen(true); // check if the game is switching to ultrawidescreen format
    }

    private void RefreshWidescreen(bool force = false)
    {
        if (forcedNonWidescreenState)
            return;

        // On iOS-like devices the sizes are reapplied every frame and widescreen is always on.
        if (scr_PerformanceManager.instance.BehaveLikeIOS) force = true;

        // Widescreen follows whether any menu is open, and the sidebars tween only when that state
        // flips, unless forced.
        if (((menuOpened > 0) != isWidescreen) || force)
        {
            isWidescreen = (menuOpened > 0) || scr_PerformanceManager.instance.BehaveLikeIOS;
            sidebars.SetNewSize(isWidescreen ? sidebars.currScreenSize : sidebars.minSize, sidebars.currentDuration, CurveType.SmoothLinear, true);
            if (_PanelLevelScript != null && isWidescreen != isWidescreenHUD)
            {
                isWidescreenHUD = isWidescreen;
                _PanelLevelScript.widescreenManager.SetNewSize(isWidescreen ? sidebars.currScreenSize : sidebars.minSize, sidebars.currentDuration, CurveType.SmoothLinear, true);
                _PanelLevelScript.mukaiShieldDummy.SetNewSize(isWidescreen ? sidebars.currScreenSize : sidebars.minSize, sidebars.currentDuration, CurveType.SmoothLinear, true);
            }
        }
        // The HUD is checked separately and snapped with zero duration, so it catches up even when
        // Panel_Level appears after the flip.
        if (_PanelLevelScript != null)
        {
            if (((menuOpened > 0) != isWidescreenHUD) || force)
            {
                isWidescreenHUD = (menuOpened > 0);
                _PanelLevelScript.widescreenManager.SetNewSize(isWidescreen ? sidebars.currScreenSize : sidebars.minSize, 0, CurveType.SmoothLinear, true);
                _PanelLevelScript.mukaiShieldDummy.SetNewSize(isWidescreen ? sidebars.currScreenSize : sidebars.minSize, 0, CurveType.SmoothLinear, true);
            }
        }
    }

    public void ForceNonWidescreenState(bool widescreen, float duration = -1)
    {
        forcedNonWidescreenState = widescreen;
        // The parameter is named widescreen, but true forces the minimum, non-widescreen size. A
        // duration of -1 means the sidebars' default.
        sidebars.SetNewSize(forcedNonWidescreenState ? sidebars.minSize : sidebars.currScreenSize, duration == -1 ? sidebars.defaultDuration : duration, CurveType.SmoothLinear, true);
        if (_PanelLevelScript != null)
        {
            _PanelLevelScript.widescreenManager.SetNewSize(forcedNonWidescreenState ? sidebars.minSize : sidebars.currScreenSize, duration == -1 ? sidebars.defaultDuration : duration, CurveType.SmoothLinear, true);
            _PanelLevelScript.mukaiShieldDummy.SetNewSize(forcedNonWidescreenState ? sidebars.minSize : sidebars.currScreenSize, duration == -1 ? sidebars.defaultDuration : duration, CurveType.SmoothLinear, true);
        }
    }

    #endregion
    #region Les GETTERS
    public scr_PanelLevel GetPanelLevel()
    {
        return _PanelLevelScript;
    }

    public UIPanel GetPanel(string name)
    {
        // Level and Tuto come from cached fields and are not reactivated, unlike the lookup below.
        if (name == "Level")
            return _PanelLevel;
        if (name == "Tuto")
            return _PanelTuto;

        for (int i = 0; i < panels.Count; i++)
        {
            if (panels[i].name == "Panel_" + name)
            {
                // Looking up a panel also reactivates it and its matching 3D kit, so GetPanel is
                // not a read-only query.
                if (NGUITools.GetActive(panels[i].gameObject) == false)
                {
                    panels[i].gameObject.SetActive(true);
                }
                for (int j = 0; j < kit3D.Count; j++)
                {
                    if (kit3D[j].name == name + "_3DKit")
                    {
                        if (NGUITools.GetActive(kit3D[j].gameObject) == false)
                        {
                            kit3D[j].gameObject.SetActive(true);
                        }
                        break;
                    }
                }
                return panels[i];
            }
        }
        return null;
    }

    public UIPanel GetOrAddPanel(string name)
    {
        var pan = GetPanel(name);
        if (pan != null)
            return pan;

        return AddPanel(name);
    }

    public GameObject Get3DKit(string name)
    {
        for (int i = 0; i < kit3D.Count; i++)
        {
            if (kit3D[i].name == name + "_3DKit")
            {
                return kit3D[i];
            }
        }
        return null;
    }

    public GameObject GetExitUI(string name)
    {
        for (int i = 0; i < exitUI.Count; i++)
        {
            if (exitUI[i] == null)
            {
                // Destroyed exit buttons are pruned while searching; the i-- keeps the next
                // element from being skipped.
                exitUI.RemoveAt(i);
                i--;
            }
            else if (exitUI[i].name == name)
            {
                return exitUI[i];
            }
        }
        return null;
    }

    public scr_PanelCard GetPanelCard()
    {
        return m_CardPanel;
    }
    #endregion

    public void AddPanelAndHideOther(string name)
    {
        StartCoroutine(AddPanelAndHideOtherCo(name));
    }

    IEnumerator AddPanelAndHideOtherCo(string name)
    {
        yield return StartCoroutine(HideAllPanelsCo(false));
        AddPanel(name);
    }

    public UIPanel AddPanel(string panelName, bool AddToList = true)
    {
        // The AddToList argument is ignored; every panel added goes into the panel list.
        return AddPanel(panelName, container2d);
    }

    public void AddSecretPopUp(float delay, string panelName, bool AddToList = true)
    {
        StartCoroutine(AddSecretPopUpCo(delay, panelName, AddToList));
    }

    IEnumerator AddSecretPopUpCo(float delay, string panelName, bool AddToList = true)
    {
        yield return new WaitForSeconds(delay);
        this.AddPanel(panelName);
    }

    public UIPanel AddPanel(string panelName, GameObject container, bool AddToList = true)
    {
        // Only these two pages come with a 3D kit; Add3DKit reuses a kit that already exists.
        if (panelName == "Tower" || panelName == "TalentTree")
            Add3DKit(panelName);

        GameObject go = NGUITools.AddChild(container, scr_ResourceManager.Instance.GetPanelFromRes("Panel_" + panelName));
        go.transform.localPosition = Vector3.zero;
        go.transform.localEulerAngles = Vector3.zero;
        go.transform.localScale = Vector3.one;
        go.name = "Panel_" + panelName;

        if (HasMenuWrapper(go))
        {
            AddFocus(go);
            LoadMemory(panelName, go);
        }

        UIPanel pnl = go.GetComponent<UIPanel>();
        // The panel is registered after focus and memory are set up, so GetPanel cannot find it
        // until this line.
        panels.Add(pnl);

        if (panelName == "Level")
        {
            _PanelLevel = pnl;
            _PanelLevelScript = _PanelLevel.GetComponent<scr_PanelLevel>();
            // Panel_Level starts invisible; the unhide below waits a frame and then fades it to 1.
            _PanelLevel.alpha = 0;

            // Note -- this is so that the hides get activated after scr_PanelLevel.awake has been executed.
            UnhideGamePlayUIPanel();
        }
        else if (panelName == "Tuto")
        {
            _PanelTuto = pnl;
        }

        return pnl;
    }

    public bool HasMenuWrapper(GameObject toTest)
    {
        var mW = toTest.GetComponentInChildren<scr_Panel_MenuWrapper>();
        // Pages marked alwaysHaveFocus are left out of the focus stack and selection memory.
        return (mW != null && !mW.alwaysHaveFocus);
    }

    public GameObject Add3DKit(string kitName, bool offsetIt = false)
    {
        // if only one of this kit should exist:
        if (Get3DKit(kitName))
        {
            // Kit names are unique: a second request returns the existing kit, even when offsetIt
            // is set.
            return Get3DKit(kitName);
        }

        // else 
        var res = scr_ResourceManager.Instance.GetPanelFromRes(kitName + "_3DKit");
        GameObject go = NGUITools.AddChild(container3d, res);
        go.transform.localPosition = offsetIt ? new Vector3(0, 0, 460f) : Vector3.zero;
        go.transform.localEulerAngles = Vector3.zero;
        go.transform.localScale = Vector3.one;
        go.name = kitName + "_3DKit";
        kit3D.Add(go);

        return go;
    }

    public GameObject AddTable(bool forTutorial = false)
    {
        Add3DKit("Tower" + (forTutorial ? "Tutorial" : string.Empty));

        if (m_CardPanel != null)
        {
            // The old card panel is destroyed immediately so that two Panel_Card objects never
            // exist together.
            NGUITools.DestroyImmediate(m_CardPanel.gameObject);
        }

        var temp = NGUITools.AddChild(container2d, scr_ResourceManager.Instance.GetPanelFromRes("Panel_Card"));

        m_CardPanel = temp.GetComponent<scr_PanelCard>();
        // return nothing if not findable.
        if (!m_CardPanel)
            return null;

        m_CardPanel.transform.localPosition = Vector3.zero;
        m_CardPanel.transform.localEulerAngles = Vector3.zero;
        m_CardPanel.transform.localScale = Vector3.one;
        m_CardPanel.name = "Panel_Card";

        // The card panel also acts as the help button that HideTable and DeleteTable toggle.
        buttonHelp = m_CardPanel.gameObject;

        return buttonHelp;
    }

    private IEnumerator OpenPanelCo(string panelName, bool hideOther = true)
    {
        if (hideOther)
        {
            // Waits until hiding has fully finished, so the panel opened next is not hidden along
            // with the others.
            yield return StartCoroutine(HideAllPanelsCo(false));
        }

        // GetPanel reactivates an existing panel; UnhidePanel then pushes its focus and restores
        // its selection.
        if (GetPanel(panelName))
        {
            UnhidePanel(panelName);
        }
        else
        {
            AddPanel(panelName);
        }
    }

    public void OpenPanel(string panelName, bool hideOthers = true)
    {
        StartCoroutine(OpenPanelCo(panelName, hideOthers));
    }

    #region Coroutine Scene Transition
    public void SetBlackScreenColor(Color color)
    {
        blackScreenPanel.GetComponentInChildren<UISprite>().color = color;
        _ResetBlackScreenColor = true;
    }

    private void StopBlackCoroutine()
    {
        if (_BlackScreenCoroutine != null)
        {
            StopCoroutine(_BlackScreenCoroutine);
            _BlackScreenCoroutine = null;
        }
    }

    public Coroutine EnableBlackScreen(bool enable, bool immediate = false)
    {
        if (debugBlackScreen)
            Debug.Log((immediate ? "Immediate " : "") + (enable ? "Enabling" : "Disabling") + " of black screen");

        StopBlackCoroutine();
        if (immediate)
        {
            blackScreenPanel.alpha = enable ? 1 : 0;
        }
        else
        {
            _BlackScreenCoroutine = StartCoroutine(enable ? ShowBlackScreen(blackScreenFadeInRate) : HideBlackScreen(blackScreenFadeOutRate));
        }

        // An immediate change returns null because no coroutine runs; callers yielding on it
        // continue at once.
        return _BlackScreenCoroutine;
    }

    public Coroutine EnableBlackScreen(bool enable, float fadeRate)
    {
        // The logged time is 1/fadeRate seconds, rounded to one decimal; a rate of 2 logs 0.5
        // seconds.
        if (debugBlackScreen)
            Debug.Log((enable ? "Enabling" : "Disabling") + " of black screen in " + (Mathf.Round(1f / fadeRate * 10) / 10f) + "seconds");

        StopBlackCoroutine();
        _BlackScreenCoroutine = StartCoroutine(enable ? ShowBlackScreen(fadeRate) : HideBlackScreen(fadeRate));
        return _BlackScreenCoroutine;
    }

    private IEnumerator ShowBlackScreen(float fadeRate)
    {
        while (blackScreenPanel.alpha < 1f)
        {
            // Alpha can overshoot 1 by one step; the loop only checks the bound.
            blackScreenPanel.alpha += Time.unscaledDeltaTime * fadeRate;
            yield return null;
        }

        yield return null;
        // Clearing the field signals completion, which releases CheckLock and LockButtons.
        _BlackScreenCoroutine = null;
    }

    private IEnumerator HideBlackScreen(float fadeRate)
    {
        while (blackScreenPanel.alpha > 0f)
        {
            blackScreenPanel.alpha -= Time.unscaledDeltaTime * fadeRate;
            yield return null;
        }

        yield return null;

        // A colour set through SetBlackScreenColor is restored to black only after a fade-out
        // completes, and SetBlackScreenColor itself sets the flag again.
        if (_ResetBlackScreenColor)
        {
            SetBlackScreenColor(Color.black);
        }

        _BlackScreenCoroutine = null;
    }

    public void SetSuperBlackScreenColor(Color color)
    {
        superBlackScreenPanel.GetComponentInChildren<UISprite>().color = color;
        _ResetSuperBlackScreenColor = true;
    }

    private void StopSuperBlackCoroutine()
    {
        if (_SuperBlackScreenCoroutine != null)
        {
            StopCoroutine(_SuperBlackScreenCoroutine);
            _SuperBlackScreenCoroutine = null;
        }
    }

    public Coroutine EnableSuperBlackScreen(bool enable, bool immediate = false)
    {
        if (debugBlackScreen)
            Debug.Log((immediate ? "Immediate " : "") + (enable ? "Enabling" : "Disabling") + " of Super black screen");

        StopSuperBlackCoroutine();
        if (immediate)
        {
            superBlackScreenPanel.alpha = enable ? 1 : 0;
        }
        else
        {
            _SuperBlackScreenCoroutine = StartCoroutine(enable ? ShowSuperBlackScreen(superBlackScreenFadeInRate) : HideSuperBlackScreen(superBlackScreenFadeOutRate));
        }

        return _SuperBlackScreenCoroutine;
    }

    public Coroutine EnableSuperBlackScreen(bool enable, float fadeRate)
    {
        if (debugBlackScreen)
            Debug.Log((enable ? "Enabling" : "Disabling") + " of Super black screen in " + (Mathf.Round(1f / fadeRate * 10) / 10f) + "seconds");

        StopSuperBlackCoroutine();
        _SuperBlackScreenCoroutine = StartCoroutine(enable ? ShowSuperBlackScreen(fadeRate) : HideSuperBlackScreen(fadeRate));
        return _SuperBlackScreenCoroutine;
    }

    private IEnumerator ShowSuperBlackScreen(float fadeRate)
    {
        while (superBlackScreenPanel.alpha < 1f)
        {
            superBlackScreenPanel.alpha += Time.unscaledDeltaTime * fadeRate;
            yield return null;
        }

        _SuperBlackScreenCoroutine = null;
    }

    private IEnumerator HideSuperBlackScreen(float fadeRate)
    {
        while (superBlackScreenPanel.alpha > 0f)
        {
            superBlackScreenPanel.alpha -= Time.unscaledDeltaTime * fadeRate;
            yield return null;
        }

        // As for the black screen, a frame passes before the field is cleared: a screen already
        // hidden would otherwise end here before EnableSuperBlackScreen keeps the handle, which
        // would then lock the buttons for good.
        yield return null;

        if (_ResetSuperBlackScreenColor)
        {
            SetSuperBlackScreenColor(Color.black);
        }

        _SuperBlackScreenCoroutine = null;
    }

    public void EnableBlackFilter(bool enable, bool immediate = true)
    {
        if (immediate)
        {
            blackFilterPanel.alpha = enable ? 1 : 0;
        }
        else
        {
            // Only the fading path stops a running filter coroutine; an immediate change while a
            // fade runs gets overwritten by that fade.
            if (_BlackFilter != null)
                StopCoroutine(_BlackFilter);
            _BlackFilter = StartCoroutine(enable ? ShowBlackFilter(blackFilterFadeInRate) : HideBlackFilter(blackFilterFadeOutRate));
        }
    }

    public void EnableBlackFilter(bool enable, float fadeRate)
    {
        if (_BlackFilter != null)
            StopCoroutine(_BlackFilter);
        _BlackFilter = StartCoroutine(enable ? ShowBlackFilter(fadeRate) : HideBlackFilter(fadeRate));
    }

    private IEnumerator ShowBlackFilter(float fadeRate)
    {
        while (blackFilterPanel.alpha < 1f)
        {
            // NGUI's RealTime is used, so the filter fades independently of the time scale.
            blackFilterPanel.alpha += RealTime.deltaTime * fadeRate;
            yield return null;
        }
    }

    private IEnumerator HideBlackFilter(float fadeRate)
    {
        while (blackFilterPanel.alpha > 0f)
        {
            blackFilterPanel.alpha -= RealTime.deltaTime * fadeRate;
            yield return null;
        }
    }
    #endregion
    #region QUIT TOOLTIP HP LEFT
    public void OpenToolTip(string loc, Vector3 pos, float delayOverride, bool alreadyLocalized, bool resizeFreely)
    {

        // On iOS-like devices tooltips appear with no delay, and a pending timed close is
        // cancelled so the new tooltip stays open.
        if (scr_PerformanceManager.instance.BehaveLikeIOS)
        {
            if (_ToolTipCloser != null)
            {
                StopCoroutine(_ToolTipCloser);
                _ToolTipCloser = null;
            }
            delayOverride = 0;
        }

        toolTipPanel.SetResizeMode(resizeFreely);
        toolTipPanel.SetControllerPosition(pos);
        if (alreadyLocalized)
        {
            toolTipPanel.SetText(loc);
        }
        else
        {
            toolTipPanel.SetTextWithKey(loc);
        }

        toolTipPanel.OpenTooltip(delayOverride);
    }

    public void CloseToolTip(float delay)
    {
        if (_ToolTipCloser != null)
        {
            StopCoroutine(_ToolTipCloser);
        }
        _ToolTipCloser = StartCoroutine(CloseToolTipIn(delay));
    }

    IEnumerator CloseToolTipIn(float delay)
    {
        if (delay > 0f)
            yield return LoF.Utils.WaitForSecondsUnscaled(delay);
        _ToolTipCloser = null;
        CloseToolTip();
    }

    public void CloseToolTip()
    {
        // On iOS-like devices this close does nothing, so a tooltip stays up until something else
        // replaces it.
        if (scr_PerformanceManager.instance.BehaveLikeIOS)
            return;

        ReallyCloseToolTip();
    }

    private void ReallyCloseToolTip()
    {
        toolTipPanel.ResetText();
        toolTipPanel.CloseTooltip();

        if (_ToolTipCloser != null)
        {
            StopCoroutine(_ToolTipCloser);
            _ToolTipCloser = null;
        }
    }

    #endregion



    public void SaveMemory(string panelName)
    {
        // These pages never save a selection, so they always open on their default button.
        if (panelName == "TitleScreen")
            return;
        if (panelName == "BossRuneFound")
            return;

        if (scr_UserInput.Instance.usingController)
        {
            Debug.Log("Panel:" + panelName + " SelectedObject:" + (UICamera.selectedObject == null ? "null" : UICamera.selectedObject.name));

            if (pageLastSelection.ContainsKey(panelName))
            {
                // A missing selection is stored as the string "null", which LoadMemory treats as
                // nothing saved.
                pageLastSelection[panelName] = UICamera.selectedObject == null ? "null" : UICamera.selectedObject.name;
            }
            else
            {
                pageLastSelection.Add(panelName, UICamera.selectedObject == null ? "null" : UICamera.selectedObject.name);
            }
        }
    }

    public void LoadMemory(string panelName, GameObject panelObject)
    {
        if (scr_UserInput.Instance.usingController && pageLastSelection.ContainsKey(panelName) && pageLastSelection[panelName] != "null")
        {
            bool hasSelect = false;
            UIKeyNavigation kn = null;
            UIKeyNavigation[] i = panelObject.GetComponentsInChildren<UIKeyNavigation>();
            for (int k = 0; k < i.Length; k++)
            {
                // Only the saved object starts selected; all the others are cleared.
                bool s = i[k].gameObject.name == pageLastSelection[panelName];
                if (s)
                    hasSelect = true;

                if (i[k].startsSelected)
                    kn = i[k];

                i[k].startsSelected = s;
            }

            // If the saved name no longer exists, the page's original default selection is
            // restored.
            if (!hasSelect && kn != null)
                kn.startsSelected = true;
        }
    }

    public bool PageHaveFocus(scr_Panel_MenuWrapper page)
    {
        if (page == null)
        {
            Debug.Log("Page is null");
            // A null page counts as focused, so callers go on as if the page had focus.
            return true;
        }

        // A page has focus when it is active and either always focused or at index 0 of the stack.
        return (page.gameObject.activeInHierarchy && (page.alwaysHaveFocus || (focusStack.Count > 0 && focusStack[0] == page.gameObject)));
    }

    public void RemoveFocus(GameObject toRemove)
    {
        focusStack.Remove(toRemove);
    }

    public GameObject buttonFromLastPage { get; set; }


    public void AddFocus(GameObject toAdd)
    {
        // The button selected on the previous page is recorded before the new page goes on top.
        buttonFromLastPage = UICamera.selectedObject;


        focusStack.Insert(0, toAdd);
    }

    public void PutPowerOnPending(aptitudeCategoryEnum uptype, string powerName, string powerCategory, bool fromBossGift = false, bool fromPermBuff = false)
    {
        // A value cannot equal both enum members, so this condition is always true and every
        // category is queued.
        if (uptype != aptitudeCategoryEnum.Default || uptype != aptitudeCategoryEnum.Relic)
        {
            if (powerName == "TimeSlow") print("PutPowerOnPending: "+fromPermBuff);
            PendingPower tempPower = new PendingPower(uptype, powerName, powerCategory, fromBossGift, fromPermBuff);
            _PendingPowerList.Add(tempPower);
        }
    }

    public void PutPowerOnPendingDelete(aptitudeCategoryEnum uptype, string powerName, string powerCategory)
    {
        if (uptype != aptitudeCategoryEnum.Default || uptype != aptitudeCategoryEnum.Relic)
        {
            PendingPower tempPower = new PendingPower(uptype, powerName, powerCategory, false, false);
            _PendingPowerDeleteList.Add(tempPower);
        }
    }

    public bool CheckIfPowerIsPending()
    {
        if (_PendingPowerList.Count > 0)
            return true;

        return false;
    }

    public bool CheckIfPowerDeleteIsPending()
    {
        if (_PendingPowerDeleteList.Count > 0)
            return true;

        return false;
    }

    /// <summary>
    /// The queue is first in, first out: the oldest pending power is taken first; an empty queue
    /// gives null.
    /// </summary>
    public PendingPower GetPowerOnPending()
    {
        PendingPower temp;
        if (_PendingPowerList.Count > 0)
        {
            temp = _PendingPowerList[0];
            _PendingPowerList.Remove(_PendingPowerList[0]);
            return temp;
        }
        else
            return null;

    }

    public PendingPower GetPowerOnPendingDelete()
    {
        PendingPower temp;
        if (_PendingPowerDeleteList.Count > 0)
        {
            temp = _PendingPowerDeleteList[0];
            _PendingPowerDeleteList.Remove(_PendingPowerDeleteList[0]);
            return temp;
        }
        else
            return null;

    }



    public void ClearPowerPendingList()
    {
        _PendingPowerList.Clear();
    }

    public bool DisplayRateMeIfAvailable(System.Action ratingDoneCallback)
    {
        if (!scr_PerformanceManager.instance.BehaveLikeIOS)
            return false;

        // if we pressed the rate button, we remove the popup forever
        if (scr_SaveManager.instance.GetBool("RateDontShow", false, false))
            return false;

        // for characters we don't know
        if (scr_GOList.Instance.currentCharacter == CharacterEnum.All)
            return false;

        // A playthrough count of 1 means the first playthrough with this character.
        int stat = scr_StatsManager.Instance.GetStat("Playthrough", achievementPeriod.Global, scr_GOList.Instance.currentCharacter);

        // only for first boss ( 1 is first playthrough )
        if (stat == 1)
        {
            UIPanel pan = scr_PanelManager.Instance.GetOrAddPanel("WindowRate");
            // The window is raised to depth 99 so it draws above the other panels.
            pan.depth = 99;
            UIConfirmWindow win = pan.GetComponent<UIConfirmWindow>();
            win.AddCallback(ratingDoneCallback);
            return true;
        }
        return false;
    }

    public bool CheckLock()
    {
        if (_ButtonLock) return true;
        // Input counts as locked during the short button lock, black-screen fades and slider
        // motion.
        if (_BlackScreenCoroutine != null) return true;
        if (_SuperBlackScreenCoroutine != null) return true;
        if (blackSlider.IsWorking()) return true;

        return false;
    }

    /// <summary>
    /// Returns false without starting a lock while any lock source is active, so callers can ignore
    /// that press.
    /// </summary>
    public bool LockButtons()
    {
        if (_ButtonLock) return false;

        if (_BlackScreenCoroutine != null) return false;
        if (_SuperBlackScreenCoroutine != null) return false;
        if (blackSlider.IsWorking()) return false;

        _ButtonLock = true;
        StartCoroutine(UnlockAfterTime(scr_PerformanceManager.instance.BehaveLikeIOS ? lockButtonTime : lockButtonTimePC));
        return true;
    }

    private IEnumerator UnlockAfterTime(float time)
    {
        // Unscaled time is used so the lock still expires while the game is paused.
        float targetTime = Time.unscaledTime + time;
        while (Time.unscaledTime < targetTime)
        {
            yield return null;
        }

        _ButtonLock = false;
    }

    public IEnumerator QueuePause(scr_InGamePauseButton pauseButton)
    {
        // Only one pause can be waiting; further requests while it waits are dropped.
        if (_pauseQueued)
            yield break;

        _pauseQueued = true;

        // The pause is delayed until the card translation has finished.
        while (onCardTranslation)
            yield return null;

        pauseButton.Pause();

        _pauseQueued = false;
    }

    public System.Action CleanSpiral = () => { };


}
