#region

using System;
using System.Collections.Generic;

#endregion

[Serializable]
internal class scr_UnlockRelic : scr_Unlock
{
    public override string TypeName
    {
        get
        {
            return "Start Relic";
        }
    }

    public override string[] Values
    {
        get
        {
            List<scr_Relic> cards = scr_PowerInfoManager.instance.relics.GetAllPower();
            string[] values = new string[cards.Count];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = cards[i].internalName;
            }
            return values;
        }
    }

    /// <summary>
    /// Indexes the full relic list directly; an index past its end throws.
    /// </summary>
    public override string SelectedValue
    {
        get
        {
            return scr_PowerInfoManager.instance.relics.GetAllPower()[selectedIndex].internalName;
        }
    }

    /// <summary>
    /// Both paths add the same relic to the start set.
    /// </summary>
    public override void Process(bool firstTime)
    {
        scr_PowerInfoManager.instance.relics.AddToActiveOnStart(SelectedValue);
    }

    public override void ProcessPermanent()
    {
        scr_PowerInfoManager.instance.relics.AddToActiveOnStart(SelectedValue);
    }
}
