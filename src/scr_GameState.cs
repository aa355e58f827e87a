/*
 * Base for game states, each holding a name, an optional UI panel name and the global and level
 * states it reports, with overridable lifecycle hooks.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using LoF;

public abstract class scr_GameState : scr_IGameState
{
    #region VARIABLES
    public string name;
    public string UIname;
    public UIPanel uiPanel;

    public globalState currentGlobalState;
    public inGameState currentLevelState;
    #endregion

    #region METHODS
    public virtual void Start()
    {
        // A null or empty UIname skips the panel manager, so a state opens no panel.
        if (!string.IsNullOrEmpty(UIname))
        {
            scr_PanelManager.Instance.GetOrAddPanel(UIname);
        }
    }

    public virtual void Update()
    {

    }

    public virtual void End()
    {

    }

    public virtual bool UseControl()
    {
        // States do not take control unless a subclass returns true.
        return false;
    }
    #endregion
}
