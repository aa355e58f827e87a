#region

#endregion

public class scr_UnlockSpecialCards : scr_Unlock
{
    public override string TypeName
    {
        get
        {
            return "SpecialCards";
        }
    }

    /// <summary>
    /// Gold, trap and other cards stay off until the unlock is processed.
    /// </summary>
    public override void Init(scr_Achievement achievementSource)
    {
        scr_GoldCardManager.Instance.activated = false;
        scr_TrapCardManager.Instance.activated = false;
        scr_OtherCardManager.Instance.activated = false;
    }

    public override void Process(bool firstTime)
    {
        scr_GoldCardManager.Instance.activated = true;
        scr_TrapCardManager.Instance.activated = true;
        scr_OtherCardManager.Instance.activated = true;
    }
}
