#region

using System;

#endregion

[Serializable]
internal class scr_UnlockKarma : scr_Unlock
{
    public override string TypeName
    {
        get
        {
            return "Karma";
        }
    }

    /// <summary>
    /// Karma is granted only the first time the unlock is processed, so reloading a completed
    /// achievement does not add it again.
    /// </summary>
    public override void Process(bool firstTime)
    {
        if (firstTime)
        {
            scr_GOList.Instance.GetPlayerScript().karma.SetKarmaChange(Convert.ToInt32(customValue), true);
        }
    }
}
