#region

#endregion

public class scr_UnlockMiniBoss : scr_Unlock
{
    public override string TypeName
    {
        get
        {
            return "MiniBoss";
        }
    }

    /// <summary>
    /// Minibosses stay limited to elites until this unlock is processed.
    /// </summary>
    public override void Init(scr_Achievement achievementSource)
    {
        scr_MiscellaneousManager.Instance.LimitMinibossToElites = true;
    }

    public override void Process(bool firstTime)
    {
        scr_MiscellaneousManager.Instance.LimitMinibossToElites = false;
    }
}
