/*
 * Tester title-screen state that removes its panel on Start and then lets the base Start get or
 * add it again.
 */
using UnityEngine;

public class scr_TesterState : scr_GameState
{
    public scr_TesterState()
    {
        name = "Tester";
        UIname = "TesterTitleScreen";

        currentGlobalState = LoF.globalState.SplashScreen;
        currentLevelState = LoF.inGameState.NotInLevel;
    }

    public override void Start()
    {
        // Runs before base.Start so the panel lookup happens after the deletion.
        scr_PanelManager.Instance.DeletePanel(UIname, true);
        base.Start();
    }

    public override void Update()
    {
        base.Update();
    }
}
