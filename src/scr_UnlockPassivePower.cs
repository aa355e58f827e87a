#region

using System;
using System.Collections.Generic;

#endregion

[Serializable]
internal class scr_UnlockPassivePower : scr_Unlock
{
    public override string TypeName
    {
        get
        {
            return "Passive";
        }
    }

    public override string[] Values
    {
        get
        {
            List<scr_Power> cards = scr_PowerInfoManager.instance.passive.GetAllPower();
            string[] values = new string[cards.Count];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = cards[i].internalName;
            }
            return values;
        }
    }

    /// <summary>
    /// Resolved by index on every read, so reordering the passive power list changes which power an
    /// old selection points to.
    /// </summary>
    public override string SelectedValue
    {
        get
        {
            return scr_PowerInfoManager.instance.passive.GetPower(selectedIndex).internalName;
        }
    }

    /// <summary>
    /// Locks the power and records this achievement as its requirement, so the power stays locked
    /// until Process runs.
    /// </summary>
    public override void Init(scr_Achievement achievementSource)
    {
        scr_GOList.Instance.GetCurrentAvatarScript().passive.LockPower(SelectedValue);
        scr_GOList.Instance.GetCurrentAvatarScript().passive.SetPowerRequirement(SelectedValue, achievementSource);
    }

    public override void Init(LoF.CharacterEnum character, int level)
    {
        scr_GOList.Instance.GetCurrentAvatarScript().passive.LockPower(SelectedValue);
        scr_GOList.Instance.GetCurrentAvatarScript().passive.SetPowerRequirement(SelectedValue, character, level);
    }

    /// <summary>
    /// Runs on every processing, not only the first, so the upgrade count rises each time unlocks
    /// are reprocessed.
    /// </summary>
    public override void Process(bool firstTime)
    {
        scr_StatsManager.Instance.AddUnlockedUpgrade();
        scr_GOList.Instance.GetCurrentAvatarScript().passive.UnlockPower(SelectedValue);
    }

    public override void ProcessPermanent()
    {
        scr_GOList.Instance.GetCurrentAvatarScript().passive.AddToActiveOnStart(SelectedValue);
    }
}
