#region

using System;
using LoF;

#endregion

[Serializable]
internal class scr_UnlockPermanentBuffToken : scr_Unlock
{
    public override string TypeName
    {
        get
        {
            return "PermanentToken";
        }
    }

    public override string[] Values
    {
        get
        {
            return Enum.GetNames(typeof (CharacterEnum));
        }
    }

    /// <summary>
    /// The index is cast straight to the enum, so it relies on enum values matching the order of
    /// Enum.GetNames.
    /// </summary>
    public override string SelectedValue
    {
        get
        {
            return ((CharacterEnum) selectedIndex).ToString();
        }
    }

    public override void Init(scr_Achievement achievementSource)
    {
    }

    public override void Init(CharacterEnum character, int lvl)
    {
    }

    /// <summary>
    /// firstTime is passed on so the buff manager can tell a fresh unlock from a reload.
    /// </summary>
    public override void Process(bool firstTime)
    {
        scr_PermanentBuffManager.Instance.UnlockBuff((CharacterEnum) selectedIndex, firstTime);
    }
}
