#region

using LoF;

#endregion

public class scr_UnlockFreePlay : scr_Unlock
{
    public override string TypeName
    {
        get
        {
            return "FreePlay";
        }
    }

    public override string[] Values
    {
        get
        {
            return System.Enum.GetNames(typeof (CharacterEnum));
        }
    }

    /// <summary>
    /// Init locks the reward back to its default state before any save is loaded; Process then
    /// grants it. Characters outside the three listed cases are left untouched.
    /// </summary>
    public override void Init(scr_Achievement achievementSource)
    {
        switch (scr_CharacterUtils.CharacterFromString(SelectedValue))
        {
            case CharacterEnum.BigMo:
                scr_GOList.Instance.GetPlayerScript().karma.freeBigMo = false;
                break;
            case CharacterEnum.Mukai:
                scr_GOList.Instance.GetPlayerScript().karma.freeMukai = false;
                break;
            case CharacterEnum.Rasimov:
                scr_GOList.Instance.GetPlayerScript().karma.freeRasimov = false;
                break;
        }
    }

    public override void Process(bool firstTime)
    {
        // Guards against an index past the character count, so a stale selection grants nothing.
        if (selectedIndex >= scr_CharacterUtils.QtyCharacters())
        {
            return;
        }

        switch (scr_CharacterUtils.CharacterFromString(SelectedValue))
        {
            case CharacterEnum.BigMo:
                scr_GOList.Instance.GetPlayerScript().karma.freeBigMo = true;
                break;
            case CharacterEnum.Mukai:
                scr_GOList.Instance.GetPlayerScript().karma.freeMukai = true;
                break;
            case CharacterEnum.Rasimov:
                scr_GOList.Instance.GetPlayerScript().karma.freeRasimov = true;
                break;
        }
    }
}
