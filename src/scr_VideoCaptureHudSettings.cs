/*
 * Cheat-mode capture tool with three keys: F1 hides the UI cameras, F2 hides the indicators,
 * vignetting, cursor and level panel, and F3 splits the screen with a cinematic camera whose size
 * the keypad adjusts. Separate hide properties for indicators, vignetting, cursor and HUD are
 * applied only when some element's state differs from its property. Force-hidden flags record what
 * this component hid, so it shows only those elements again. Update handles keys, camera layout,
 * the card table case and F2 before the per-element refresh.
 */
using UnityEngine;

public class scr_VideoCaptureHudSettings : MonoBehaviour {

    public bool hideAll;
    public bool hideAllButMenusAndShops;
    public bool cinematicCamera;

    /// <summary>
    /// The hideAll value last applied to the UI cameras. A mismatch makes Update call
    /// RefreshCameras.
    /// </summary>
    bool _AllAreHidden;
    /// <summary>
    /// These four flags record that this component hid the element, so it restores only what it
    /// hid.
    /// </summary>
    bool _IsIndicatorsForceHidden;
    bool _IsVignetingForceHidden;
    bool _IsControlsForceHidden;
    bool _IsHudForceHidden;

    /// <summary>
    /// Fraction of the screen the cinematic view takes, kept between 0 and 1. The speed is per
    /// unscaled second, so a full sweep takes about 6.7 seconds.
    /// </summary>
    float _CamSize = 0.66f;
    float _CamSizeSpeed = 0.15f;

    public bool hideIndicators { get; set; }
    public bool hideVigneting { get; set; }
    public bool hideControls { get; set; }
    public bool hideHud { get; set; }

    public bool isInCardTable { get; set; }
    public bool allAreHiddenForMenu { get; set; }

    #region Main

    void Update () {
        if (!scr_DevManager.Instance.cheatMode)
            return;

        if (!scr_GOList.Instance)
            return;

        #region SwitchHide

        if (Input.GetKeyDown(KeyCode.F1))
        {
            // F1 and F2 exclude each other: turning one on turns the other off, and the cursor
            // stays shown while the active mode is on.
            hideAll = !hideAll;
            hideAllButMenusAndShops = false;
            scr_GOList.Instance.GetCameraScript().cursor.AlwaysShowCursor = hideAll;
        }
        if (Input.GetKeyDown(KeyCode.F2))
        {
            hideAllButMenusAndShops = !hideAllButMenusAndShops;
            hideAll = false;
            scr_GOList.Instance.GetCameraScript().cursor.AlwaysShowCursor = hideAllButMenusAndShops;
        }

        if (Input.GetKeyDown(KeyCode.F3)) {
            cinematicCamera = !cinematicCamera;
        }

        float var = 0;
        if (Input.GetKey(KeyCode.Keypad1)) {
            // At 60 frames per second, one frame moves the size by about 0.0025.
            var = -_CamSizeSpeed * Time.unscaledDeltaTime;
        }
        else if (Input.GetKey(KeyCode.Keypad7)) {
            var = _CamSizeSpeed * Time.unscaledDeltaTime;
        }
        _CamSize += var;
        _CamSize = Mathf.Clamp01(_CamSize);

        if(scr_GameManager.Instance.currentGameState is scr_Level || scr_GameManager.Instance.currentGameState is scr_Lobby) {
            bool cinematic = cinematicCamera;
            float size = cinematicCamera ? _CamSize : 1f;
            scr_GOList.Instance.cinematicCamera.SetActive(cinematic);
            Camera cam = scr_GOList.Instance.cameraScript.MyCamera;
            if (cinematic) {
                // With size 0.66, the main camera draws in the bottom-left 0.34 by 0.34 square,
                // and the cinematic camera covers the 0.66 square in the top-right corner.
                cam.rect = new Rect(0, 0, 1f - size, 1f - size);
                scr_GOList.Instance.cinematicCamera.GetComponentInChildren<Camera>().rect = new Rect(1f - size, 1f - size, size, size);
            }
            else {
                cam.rect = new Rect(0, 0, 1f, 1f);
            }
        }

        #endregion

        if (IsCamerasNeedRefresh()) {
            RefreshCameras();
        }

        // On reaching the card table in F1 mode, the UI cameras come back on and the HUD is
        // hidden. isInCardTable keeps this from repeating, and the avatar's next room arrival
        // undoes it.
        if(hideAll && scr_GameManager.Instance.currentGameState.currentLevelState == LoF.inGameState.CardTable && !isInCardTable) {
            SetCameraForTable(true);
            isInCardTable = true;
            scr_GOList.Instance.GetCurrentAvatarScript().onRoomArrival += DesactiveCameras;
        }
        if (isInCardTable){
            ForceHideEverything(true);
        }

        // allAreHiddenForMenu remembers that F2 hid things, so switching F2 off restores them
        // once.
        if (hideAllButMenusAndShops) {
            ForceHideEverything(true);
            allAreHiddenForMenu = true;
        } else if (allAreHiddenForMenu) {
            ForceHideEverything(false);
            allAreHiddenForMenu = false;
        }

        // The four refreshes run only when some element differs from its hide property.
        if (!IsAnyoneNeedRefresh())
            return;
        
        //Refresh des autres élements
        IndicatorsRefresh();
        VignetingRefresh();
        ControlsRefresh();
        HudRefresh();
    }
    #endregion

    #region CameraControl
    public void DesactiveCameras() {
        // Unsubscribing first makes this run once per card table visit.
        scr_GOList.Instance.GetCurrentAvatarScript().onRoomArrival -= DesactiveCameras;
        SetCameraForTable(false);
        isInCardTable = false;
    }

    public bool IsCamerasNeedRefresh()
    {
        return !(hideAll == _AllAreHidden);
    }
    
    public void RefreshCameras()
    {
        scr_GOList.Instance.uiCamera2d.SetActive(!hideAll);
        scr_GOList.Instance.uiCamera3d.SetActive(!hideAll);
        scr_GOList.Instance.uiCamera3dFX.SetActive(!hideAll);
        _AllAreHidden = hideAll;
    }

    /// <summary>
    /// Passing true turns the UI cameras on and hides the HUD elements; passing false turns the
    /// cameras off and restores those elements.
    /// </summary>
    public void SetCameraForTable(bool inTable)
    {
        scr_GOList.Instance.uiCamera2d.SetActive(inTable);
        scr_GOList.Instance.uiCamera3d.SetActive(inTable);
        scr_GOList.Instance.uiCamera3dFX.SetActive(inTable);
        ForceHideEverything(inTable);
    }

    /// <summary>
    /// Changes each element only when its state differs from the request, and does not touch the
    /// force-hidden flags. The indicator manager is only ever hidden here, never shown again.
    /// </summary>
    public void ForceHideEverything(bool hide)
    {
        bool needChange;
        needChange = scr_OffScreen_Indicator_Manager.Instance.gameObject.activeInHierarchy;
        if (needChange && hide)
            scr_OffScreen_Indicator_Manager.Instance.gameObject.SetActive(false);

        needChange = scr_PanelManager.Instance.vignetingPanel.gameObject.activeInHierarchy;
        if (needChange && hide)
            scr_PanelManager.Instance.HideThisPanel("Vigneting");
        else if (!needChange && !hide)
            scr_PanelManager.Instance.UnhidePanel("Vigneting");

        // The cursor's enabled state stands for whether controls are shown.
        needChange = scr_GOList.Instance.GetCameraScript().cursor.cursor.enabled;
        if (needChange && hide)
            scr_GOList.Instance.GetCameraScript().cursor.SetCursor(scr_Cursor.CursorType.Hidden);
        else if (!needChange && !hide)
            scr_GOList.Instance.GetCameraScript().cursor.SetCursor(scr_Cursor.CursorType.Reset);

        // Without a level panel, the HUD part is skipped.
        if (scr_PanelManager.Instance.GetPanelLevel() == null)
            return;

        needChange = scr_PanelManager.Instance.GetPanelLevel().gameObject.activeInHierarchy;
        if (needChange && hide)
            scr_PanelManager.Instance.GetPanelLevel().gameObject.SetActive(false);
        else if (!needChange && !hide)
            scr_PanelManager.Instance.GetPanelLevel().gameObject.SetActive(true);
    }
    #endregion

    #region HUD_DATA

    /// <summary>
    /// Mirrors the conditions of the four refresh methods and returns true when any of them would
    /// act.
    /// </summary>
    public bool IsAnyoneNeedRefresh() {
        bool needChange;
        needChange = scr_OffScreen_Indicator_Manager.Instance.gameObject.activeInHierarchy;
        if (hideIndicators && needChange)
            return true;
        if (_IsIndicatorsForceHidden && !hideIndicators && !needChange)
            return true;

        needChange = scr_PanelManager.Instance.vignetingPanel.gameObject.activeInHierarchy;
        if (hideVigneting && needChange)
            return true;
        if (_IsVignetingForceHidden && !hideVigneting && !needChange)
            return true;

        needChange = scr_GOList.Instance.GetCameraScript().cursor.cursor.enabled;
        if (hideControls && needChange)
            return true;
        if (_IsControlsForceHidden && !hideControls && !needChange)
            return true;

        if (scr_PanelManager.Instance.GetPanelLevel() == null)
            return false;
        needChange = scr_PanelManager.Instance.GetPanelLevel().gameObject.activeInHierarchy;
        if (hideHud && needChange)
            return true;
        if (_IsHudForceHidden && !hideHud && !needChange)
            return true;

        return false;
    }

    #endregion

    #region HUD_REFRESH
    /// <summary>
    /// Hides the indicators while hideIndicators is set. It shows them again only if this method
    /// hid them, the property is cleared and they are still hidden.
    /// </summary>
    public void IndicatorsRefresh() {
        bool needChange;
        needChange = scr_OffScreen_Indicator_Manager.Instance.gameObject.activeInHierarchy;
        if (hideIndicators && needChange) {
            scr_OffScreen_Indicator_Manager.Instance.gameObject.SetActive(false);
            _IsIndicatorsForceHidden = true;
        }
        else if (_IsIndicatorsForceHidden && !hideIndicators && !needChange) {
            scr_OffScreen_Indicator_Manager.Instance.gameObject.SetActive(true);
            _IsIndicatorsForceHidden = false;
        }
    }

    /// <summary>
    /// Same pattern for the vignetting panel, through the panel manager's hide and unhide calls.
    /// </summary>
    public void VignetingRefresh() {
        bool needChange;
        needChange = scr_PanelManager.Instance.vignetingPanel.gameObject.activeInHierarchy;
        if (hideVigneting && needChange) {
            scr_PanelManager.Instance.HideThisPanel("Vigneting");
            _IsVignetingForceHidden = true;
        }
        else if (_IsVignetingForceHidden && !hideVigneting && !needChange) {
            scr_PanelManager.Instance.UnhidePanel("Vigneting");
            _IsVignetingForceHidden = false;
        }
    }

    /// <summary>
    /// Same pattern for the cursor, hidden or reset through its cursor type.
    /// </summary>
    public void ControlsRefresh() {
        bool needChange;
        needChange = scr_GOList.Instance.GetCameraScript().cursor.cursor.enabled;
        if (hideControls && needChange) {
            scr_GOList.Instance.GetCameraScript().cursor.SetCursor(scr_Cursor.CursorType.Hidden);
            _IsControlsForceHidden = true;
        }
        else if (_IsControlsForceHidden && !hideControls && !needChange) {
            scr_GOList.Instance.GetCameraScript().cursor.SetCursor(scr_Cursor.CursorType.Reset);
            _IsControlsForceHidden = false;
        }
    }

    /// <summary>
    /// Same pattern for the level panel, skipped when none exists.
    /// </summary>
    public void HudRefresh() {
        if (scr_PanelManager.Instance.GetPanelLevel() == null)
            return;

        bool needChange;
        needChange = scr_PanelManager.Instance.GetPanelLevel().gameObject.activeInHierarchy;
        if (hideHud && needChange) {
            scr_PanelManager.Instance.GetPanelLevel().gameObject.SetActive(false);
            _IsHudForceHidden = true;
        }
        else if (_IsHudForceHidden && !hideHud && !needChange) {
            scr_PanelManager.Instance.GetPanelLevel().gameObject.SetActive(true);
            _IsHudForceHidden = false;
        }
    }
    #endregion
}
