/*
 * Keeps a catalog of powers that a subclass supplies through GetAllPower, and tracks which of them
 * are unlocked and active for the current avatar. PreInit disables the running powers, marks every
 * power Unlocked and restores random ids from a loading save; LoadState and SaveState then move
 * status, tier and prices between the powers and a dictionary keyed by internalName. RefreshStatus
 * rebuilds UnlockedPowers and ActivePowers from each power's currentStatus, after which Init
 * initializes the active powers and Update calls Process on them. SetActive and SetInactive check
 * the power against PowerDict before the private Activate and Desactivate keep ActivePowers, the
 * power's status and the panel manager in step. DisableAll moves the active powers into
 * OldActivePowers so that ReactiveOldList can turn them back on.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public abstract class scr_PowerManager
{
    public scr_Avatar av { get; set; }
    /// <summary>
    /// Filled from GetAllPower on the first GetPower call and reused from then on.
    /// </summary>
    private List<scr_Power> _InternalAllPower;
    /// <summary>
    /// Built lazily by PowerDict, keyed by each power's internalName.
    /// </summary>
    protected Dictionary<string, scr_Power> _PowerDict;

    protected List<scr_Power> UnlockedPowers { get; set; }
    /// <summary>
    /// Stays null until RefreshStatus runs, so Init, Update and Activate need RefreshStatus to have
    /// run first; only ResetAll and DisableAll check for null.
    /// </summary>
    protected List<scr_Power> ActivePowers { get; set; }
    protected List<scr_Power> OldActivePowers { get; set; }
    /// <summary>
    /// Returns a new list, so callers can reorder or trim it without touching ActivePowers.
    /// </summary>
    public List<scr_Power> GetActivePower() { return new List<scr_Power>(ActivePowers); }


    public scr_Power GetPower(int id)
    {
        if(_InternalAllPower == null)
        {
            _InternalAllPower = GetAllPower();
        }

        // Only the upper bound is adjusted: with 12 powers, id 15 becomes 11 and returns the last
        // power.
        if(id >= _InternalAllPower.Count)
        {
            id = _InternalAllPower.Count - 1;
        }

        return _InternalAllPower[id];
    }


    public Dictionary<string, scr_Power> PowerDict
    {
        get
        {
            if(_PowerDict == null)
            {
                List<scr_Power> powers = GetAllPower();
                _PowerDict = new Dictionary<string, scr_Power>();

                for(int i = 0; i < powers.Count; i++)
                {
                    // Dictionary.Add throws on a repeated key, so every power needs a distinct
                    // internalName.
                    _PowerDict.Add(powers[i].internalName, powers[i]);
                }
            }

            return _PowerDict;
        }
    }

    public abstract List<scr_Power> GetAllPower();

    public virtual void PreInit()
    {
        // Runs first so the powers active until now are unactivated and kept in OldActivePowers
        // before their statuses are overwritten below.
        this.DisableAll();
        this.av = scr_GOList.Instance.GetCurrentAvatarScript();
        List<scr_Power> powers = this.GetAllPower();

        scr_SaveState save = scr_SaveManager.instance.saveStateLoading;
        Dictionary<string, scr_SaveState.SavedPower> savedPowers = new Dictionary<string, scr_SaveState.SavedPower>();
        // With no save loading, savedPowers stays empty and every power gets a fresh random id
        // through ResetRandom.
        if (save)
        {
            savedPowers = save.GetPower(this.GetPowerType());
        }

        for (int i = powers.Count - 1; i >= 0; i--)
        {
            // Every power starts as Unlocked here; LoadState can then overwrite the status with
            // the saved one.
            powers[i].currentStatus = LoF.aptitudeStateEnum.Unlocked;
            if (save && savedPowers.ContainsKey(powers[i].internalName))
            {
                powers[i].RandomId = savedPowers[powers[i].internalName].randomID;
            }
            else
            {
                powers[i].ResetRandom();
            }
        }
    }

    public void LoadState(Dictionary<string, scr_SaveState.SavedPower> savedPowers)
    {
        List<scr_Power> powers = this.GetAllPower();

        for (int i = powers.Count - 1; i >= 0; i--)
        {
            if (savedPowers.ContainsKey(powers[i].internalName))
            {
                powers[i].currentStatus = savedPowers[powers[i].internalName].currentState;
                powers[i].tier = savedPowers[powers[i].internalName].tier;
                powers[i].SetPriceFromLoad(savedPowers[powers[i].internalName].price, savedPowers[powers[i].internalName].nonDiscountedPrice);
                // Matched entries are removed from the caller's dictionary, so afterwards it holds
                // only saved names with no matching power.
                savedPowers.Remove(powers[i].internalName);
            }
        }
    }

    public void SaveState(ref Dictionary<string, scr_SaveState.SavedPower> save)
    {
        // Replaces the caller's dictionary instead of filling it, which is why the parameter is
        // passed by ref.
        save = new Dictionary<string, scr_SaveState.SavedPower>();
        List<scr_Power> powers = this.GetAllPower();

        for (int i = powers.Count - 1; i >= 0; i--)
        {
            save.Add(powers[i].internalName, new scr_SaveState.SavedPower() { randomID = powers[i].RandomId, currentState = powers[i].currentStatus, price = powers[i].GetPrice(), nonDiscountedPrice = powers[i].GetNonDiscountedPrice(), tier = powers[i].tier });
        }
    }

    public virtual LoF.aptitudeCategoryEnum GetPowerType()
    {
        return LoF.aptitudeCategoryEnum.Default;
    }

    public void RefreshStatus(bool random = false)
    {
        this.ActivePowers = new List<scr_Power>();
        this.UnlockedPowers = new List<scr_Power>();

        // Reading PowerDict builds it from GetAllPower on first use.
        foreach (scr_Power currentPower in this.PowerDict.Values)
        {
            // The debug override applies only outside the tutorial and never to a power that is
            // already Unavailable.
            if (scr_DevManager.Instance.powerDebug
                && (int)(scr_GameManager.Instance.inTutorial) == 0
                && currentPower.currentStatus != LoF.aptitudeStateEnum.Unavailable)
            {
                if(currentPower.debugStartingStatus == LoF.aptitudeStateEnum.Unavailable || currentPower.debugStartingStatus == LoF.aptitudeStateEnum.Locked)
                {
                    currentPower.currentStatus = currentPower.debugStartingStatus;
                }
                else
                {
                    // Otherwise the larger enum value wins, so the debug status can only raise the
                    // current one: debug 2 against current 3 keeps 3.
                    currentPower.currentStatus = (LoF.aptitudeStateEnum)Mathf.Max((int)currentPower.debugStartingStatus, (int)currentPower.currentStatus);
                }
            }

            // Every status other than Locked and Unavailable counts as unlocked, so Active powers
            // end up in both lists.
            if (currentPower.currentStatus != LoF.aptitudeStateEnum.Locked && currentPower.currentStatus != LoF.aptitudeStateEnum.Unavailable)
            {
                this.UnlockedPowers.Add(currentPower);
            }

            if (currentPower.currentStatus == LoF.aptitudeStateEnum.Active)
            {
                this.ActivePowers.Add(currentPower);
                scr_PanelManager.Instance.PutPowerOnPending(this.GetPowerType(), currentPower.internalName, string.Empty, false, currentPower.fromPermBuff);
            }
        }

        // The base GetRandomStartingPower returns null, so this branch needs a subclass that
        // overrides it.
        if ( (int)(scr_GameManager.Instance.inTutorial) == 0 && scr_DevManager.Instance.powerDebug && random)
        {
            scr_Power skill = this.GetRandomStartingPower();
            // The Contains checks below keep the skill from being listed twice when it was already
            // unlocked or active.
            skill.currentStatus = LoF.aptitudeStateEnum.Active;
            if (UnlockedPowers.Contains(skill) == false)
            {
                this.UnlockedPowers.Add(skill);
            }
            if (ActivePowers.Contains(skill) == false)
            {
                this.ActivePowers.Add(skill);
            }
            scr_DevManager.Instance.cheatedPowerNames.Add(skill.GetLocalizedName(LoF.CharacterEnum.All));
        }
    }

    public virtual scr_Power GetRandomStartingPower()
    {
        return null;
    }

    public void RandomizeTier()
    {
        List<scr_Power> powers = GetAllPower();

        // Offset 0 reassigns powers whose tier is 4 or 3, offset 2 those whose tier is 6 or 5.
        RandomizeBranch(powers, 0);
        RandomizeBranch(powers, 2);

        foreach (scr_Power power in powers)
        {
            power.ResetPrice();
        }
    }

    private void RandomizeBranch(List<scr_Power> powers, int offset)
    {
        // With 24 powers, nbPowers is (24 - 4) / 2 = 10, tier1 is 0, tier2 is 3 and tier3 is 7, so
        // remaining indexed by new tier is {0, 0, 7, 3}.
        int nbPowers = (powers.Count - 4) / 2;

        int tier1 = nbPowers >= 10 ? 0 : 0;
        int tier2 = 3;
        int tier3 = nbPowers - tier1 - tier2;
        int[] remaining = { 0, tier1, tier3, tier2 };

        for (int i = 0; i < powers.Count; i++)
        {
            if (powers[i].tier == 4 + offset)
            {
                // The int overload of Random.Range excludes its maximum, so this picks 2 or 3; if
                // that quota is used up it switches once to the other tier.
                int newTier = UnityEngine.Random.Range(2, 4);
                if (remaining[newTier] <= 0)
                {
                    newTier = newTier == 2 ? 3 : 2;
                }
                powers[i].tier = newTier;
                remaining[newTier]--;
            }
        }

        for (int i = 0; i < powers.Count; i++)
        {
            if (powers[i].tier == 3 + offset)
            {
                // Picks from 1 to 3 and retries up to 10 times while the chosen quota is empty,
                // then keeps the last pick.
                int newTier = UnityEngine.Random.Range(1, 4);
                for (int k = 0; remaining[newTier] <= 0 && k < 10; newTier = UnityEngine.Random.Range(1, 4), k++) ;
                powers[i].tier = newTier;
                remaining[newTier]--;
            }
        }
    }

    public void DebugTierAndPrice(string name)
    {
        List<int> nbPowers = new List<int>();

        // tier
        for (int i = 0; i < 3; i++)
        {
            nbPowers.Add(0);
        }

        // Counts the unlocked powers that are not active, per tier; a tier outside 1 to 3 would
        // index past the list and throw.
        for (int i = 0; i < UnlockedPowers.Count; i++)
        {
            if (UnlockedPowers[i].IsActive)
                continue;

            nbPowers[UnlockedPowers[i].tier - 1] += 1;
        }

        Debug.Log("-------------------------------------------------------");
        Debug.Log("Tier and price verification for : " + name);

        // The value logged is the number of unlocked powers minus the number in ActivePowers.
        Debug.Log("Number of active power : " + (UnlockedPowers.Count - ActivePowers.Count));
        Debug.Log("Tier 1 : " + nbPowers[0]);
        Debug.Log("Tier 2 : " + nbPowers[1]);
        Debug.Log("Tier 3 : " + nbPowers[2]);
        bool anyError = false;

        foreach (scr_Power unlockedPower in UnlockedPowers)
        {
            // Each power whose VerifyPrice fails prints its own details through DebugPrice.
            if (unlockedPower.VerifyPrice() == false)
            {
                anyError = true;
                unlockedPower.DebugPrice();
            }
        }

        if (anyError == false)
            Debug.Log("All price are in their respective range");
    }

    // ANCHOR - Public duty
    public void Init()
    {
        // Relies on RefreshStatus having filled ActivePowers.
        for (int i = 0; i < this.ActivePowers.Count; i++)
        {
            this.ActivePowers[i].Initialize(this.av);
        }
    }

    // ANCHOR - debug
    public void ResetStartingStatus()
    {
        List<scr_Power> powers = this.GetAllPower();
        foreach (scr_Power currentPower in powers)
        {
            currentPower.debugStartingStatus = LoF.aptitudeStateEnum.Unlocked;
            currentPower.alwaysCloseToTreeBase = false;
        }
    }

    // ANCHOR - Activate all power trought debug menu
    public void ActivateAllPower()
    {
        List<scr_Power> powers = this.GetAllPower();
        foreach (scr_Power currentPower in powers)
        {
            currentPower.debugStartingStatus = LoF.aptitudeStateEnum.Active;
        }
    }
    public void ResetStartingStatusForTutorial()
    {
        List<scr_Power> powers = this.GetAllPower();

        for(int i = 0; i < powers.Count; i++)
        {
            powers[i].currentStatus = LoF.aptitudeStateEnum.Locked;
        }

        // After locking every power only this one is unlocked; the indexer throws
        // KeyNotFoundException if the subclass has no power by that name.
        this.UnlockPower("DmgThrough");
    }

    public void SetPowerRequirement(string internalName, scr_Achievement source)
    {
        scr_Power power = PowerDict[internalName];
        // The description key is built from the achievement's uniqueID, as achi_ followed by the
        // id and _description.
        power.unlockByDescKey = "achi_" + source.uniqueID + "_description";
    }

    public void SetPowerRequirement(string internalName, LoF.CharacterEnum character, int lvl)
    {
        scr_Power power = PowerDict[internalName];
        power.unlockedBy = new LoF.CharLevel() { character = character, level = lvl };
        // Builds the key from the enum name and the level, so level 5 gives mission_, the
        // character name, then 5_description.
        power.unlockByDescKey = "mission_" + character.ToString() + lvl + "_description";
    }

    public void LockPower(string internalName)
    {
        scr_Power power = this.PowerDict[internalName];
        power.currentStatus = LoF.aptitudeStateEnum.Locked;
    }

    public void UnlockPower(string internalName)
    {
        scr_Power power = this.PowerDict[internalName];
        power.currentStatus = LoF.aptitudeStateEnum.Unlocked;
    }

    public void SetActive(string internalName)
    {
        scr_Power power = this.PowerDict[internalName];
        this.SetActive(power);
    }

    public void SetActive(scr_Power power, bool fromBossGift = false, bool isInitialSkill = false)
    {
        // Membership is checked by internalName, so a power object that is not the one stored
        // under that name still passes.
        if (power == null || !this.PowerDict.ContainsKey(power.internalName))
        {
            if (power == null || power.Equals(null))
                Debug.LogError("Trying to activate a NULL power!!");
            else
                Debug.LogWarning("Trying to activate a locked or inexistant power : " + power.internalName);
            return;
        }
        this.Activate(power, fromBossGift, isInitialSkill);
    }

    public void SetInactive(scr_Power power)
    {
        if (power == null || power.Equals(null))
        {
            Debug.LogError("Trying to desactivate a NULL power!!");
            return;
        }

        if (!this.PowerDict.ContainsKey(power.internalName))
        {
            Debug.LogWarning("Trying to desactivate a locked or inexistant power : " + power.internalName);
            return;
        }
        this.Desactivate(power);
    }

    public void AddToActiveOnStart(string internalName)
    {
        scr_Power power = this.PowerDict[internalName];
        power.currentStatus = LoF.aptitudeStateEnum.Active;
        // Only the status and flag change here; the power joins ActivePowers at the next
        // RefreshStatus, which forwards fromPermBuff to the panel manager.
        power.fromPermBuff = true;
    }

    public virtual void Update()
    {
        for (int i = 0; i < this.ActivePowers.Count; i++)
        {
            this.ActivePowers[i].Process(av);
        }
    }

    public void ResetAll()
    {
        if (this.ActivePowers == null || this.ActivePowers.Equals(null)) return;

        for (int i = 0; i < this.ActivePowers.Count; i++)
        {
            this.ActivePowers[i].Reset(av);
        }
    }

    public void DisableAll()
    {
        this.OldActivePowers = new List<scr_Power>();

        if (this.ActivePowers == null || this.ActivePowers.Equals(null)) return;

        // Takes powers from the front one at a time so OldActivePowers keeps their original order
        // while each is unactivated.
        while (this.ActivePowers.Count > 0)
        {
            this.OldActivePowers.Add(ActivePowers[0]);
            this.ActivePowers[0].Unactivate(av);
            this.ActivePowers.RemoveAt(0);
        }
        scr_PowerInfoManager.instance.SendSkillCountStat();
    }

    public void ReactiveOldList()
    {
        if (this.OldActivePowers == null || this.OldActivePowers.Equals(null)) return;

        while (this.OldActivePowers.Count > 0)
        {
            // Each power goes back through SetActive, so it is initialized and posted to the panel
            // again, and one whose name is no longer in PowerDict is logged and dropped.
            this.SetActive(this.OldActivePowers[0]);
            OldActivePowers.RemoveAt(0);
        }
    }

    private void Activate(scr_Power power, bool fromBossGift = false, bool isInitialSkill = false)
    {
        power.currentStatus = LoF.aptitudeStateEnum.Active;
        // The status is set to Active even when the power is already listed; a repeat activation
        // only logs a warning and skips initialization.
        if (!this.ActivePowers.Contains(power))
        {
            this.ActivePowers.Add(power);
            power.Initialize(this.av);
            bool fromPermA = power.fromPermBuff || isInitialSkill;
            scr_PanelManager.Instance.PutPowerOnPending(this.GetPowerType(), power.internalName, string.Empty, fromBossGift, fromPermA);
        }
        else
        {
            Debug.LogWarning("Trying to active an already active power : " + power.internalName);
        }
        scr_PowerInfoManager.instance.SendSkillCountStat();
    }

    private void Desactivate(scr_Power power)
    {
        // The CurrentUpgradeCount stat is set to 0 on every call, including when the power was not
        // active.
        scr_StatsManager.Instance.SetStat("CurrentUpgradeCount", 0, StatOverride.KeepNew);
        power.currentStatus = LoF.aptitudeStateEnum.Unlocked;
        if (this.ActivePowers.Contains(power))
        {
            this.ActivePowers.Remove(power);
            power.Unactivate(this.av);
            scr_PanelManager.Instance.PutPowerOnPendingDelete(this.GetPowerType(), power.internalName, string.Empty);
        }
        else
        {
            Debug.LogWarning("Trying to desactive an inactive power : " + power.internalName);
        }
        scr_PowerInfoManager.instance.SendSkillCountStat();
    }

    public bool GetActiveStatus(scr_Power power)
    {
        // A power counts as active if it is listed or its status is Active, so one marked Active
        // that RefreshStatus has not yet listed is included.
        return this.ActivePowers.Contains(power) || power.currentStatus == LoF.aptitudeStateEnum.Active;
    }

    public void DebugActivePowers()
    {
        Debug.Log("Active " + GetPowerType() + " power : " + ActivePowers.Count);

        bool any = false;

        List<scr_Power> all = GetAllPower();

        for (int i = 0; i < all.Count; i++)
        {
            // Checks IsActive across all powers, so the names printed can differ from the
            // ActivePowers count logged above.
            if (all[i].IsActive)
            {
                any = true;
                Debug.Log(all[i].internalName + " is active");
            }
        }

        if (any == false)
            Debug.Log("None");
    }
}
