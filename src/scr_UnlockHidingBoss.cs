#region

#endregion

public class scr_UnlockHidingBoss : scr_Unlock
{
    public override string TypeName
    {
        get
        {
            return "HidingBoss";
        }
    }

    /// <summary>
    /// Init and Process are mirror images: Init hides the boss card until the unlock is processed.
    /// </summary>
    public override void Init(scr_Achievement achievementSource)
    {
        scr_GameManager.showBossCard = true;
    }

    public override void Process(bool firstTime)
    {
        scr_GameManager.showBossCard = false;
    }
}
