/*
 * Tracks how many permanent buffs each character has unlocked and applies them to the current
 * avatar. The persistent manager keeps buffs indexed by the int value of CharacterEnum, filled
 * from the inspector lists in the order aeon, bigMo, mukai, rasi, and unlockedPowerQtys uses the
 * same index. UnlockBuff raises a character's count up to its cap and activates the buff at
 * position count-1, so buffs unlock in list order. UnlockAll jumps to the cap and reapplies the
 * character's list, and ResetBuffs sets every count to zero. Each scr_PermanentBuff.Activate
 * switches on its type to raise avatar stats, turn on an aptitude or process an unlock.
 */
using UnityEngine;
using System.Collections.Generic;
using LoF;

public class scr_PermanentBuffManager : MonoBehaviour
{
    /// <summary>
    /// Awake pads this list with zeros up to the character count but leaves any extra entries from
    /// the inspector.
    /// </summary>
    public List<int> unlockedPowerQtys = new List<int>();

    /// <summary>
    /// Set to true for each character passed to UnlockAll; ResetBuffs does not clear it.
    /// </summary>
    private List<bool> _AllUnlockedList = new List<bool>();

    public List<List<scr_PermanentBuff>> buffs = new List<List<scr_PermanentBuff>>();
    public List<scr_PermanentBuff> aeonBuff = new List<scr_PermanentBuff>();
    public List<scr_PermanentBuff> bigMoBuff = new List<scr_PermanentBuff>();
    public List<scr_PermanentBuff> mukaiBuff = new List<scr_PermanentBuff>();
    public List<scr_PermanentBuff> rasiBuff = new List<scr_PermanentBuff>();

    /// <summary>
    /// Per-character caps on the unlock count, by character index: UnlockBuff stops at these and
    /// UnlockAll jumps straight to them. Index 3 allows 11.
    /// </summary>
    private int[] _maxPermaBuff = new int[] { 10, 10, 10, 11 };

    private static scr_PermanentBuffManager _instance;
    public static scr_PermanentBuffManager Instance
    {
        get { return _instance; }
    }

    private int _QtyCharacters;

    private CharacterEnum _CurrChar {
        get { return scr_GOList.Instance.currentCharacter; }
    }
    private int CurrCharIdx {
        get { return (int)_CurrChar; }
    }
    /// <summary>
    /// The current character comes from scr_GOList, so this changes when the player switches
    /// character.
    /// </summary>
    public int CurrUnlockPowQty {
        get { return unlockedPowerQtys[CurrCharIdx]; }
    }

    void Awake()
    {
        // A second copy destroys itself, so the first manager and its counts survive scene loads.
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);

        _QtyCharacters = scr_CharacterUtils.QtyCharacters();
        // Example: with 4 characters and a 2-entry inspector list, two zeros are appended.
        for (int i = 0; i < _QtyCharacters; i++)
        {
            if (unlockedPowerQtys.Count <= i)
            {
                unlockedPowerQtys.Add(0);
            }
            if (_AllUnlockedList.Count <= i)
            {
                _AllUnlockedList.Add(false);
            }
        }

        InitBuffsList();
    }

    public void InitBuffsList()
    {
        // The order must match the CharacterEnum int values, because every lookup does
        // buffs[(int)character]. The entries are the same list objects as the four fields.
        buffs = new List<List<scr_PermanentBuff>>()
        {
            aeonBuff, bigMoBuff, mukaiBuff, rasiBuff
        };
    }

    /// <summary>
    /// Sets the count to the character's cap. Buffs are reapplied only when in a level and the
    /// named character is the current avatar.
    /// </summary>
    public void UnlockAll(string character)
    {
        int charIdx = scr_CharacterUtils.CharIdxFromString(character);
        // The count is raised to the cap even outside a level; only reapplying the buffs to the
        // avatar is skipped.
        _AllUnlockedList[charIdx] = true;
        unlockedPowerQtys[charIdx] = _maxPermaBuff[charIdx];
        if (scr_GameManager.Instance.currentGameState.currentLevelState == inGameState.NotInLevel)
        {//they were not in a level, we're done
            return;
        }
        scr_Avatar ava = scr_GOList.Instance.GetCurrentAvatarScript();
        if (ava.currentCharacter.ToString() != character)
        {//the character is not the currently selected character
            return;
        }
        // Resetting the avatar first means the loop below starts from its reset state and does not
        // stack onto earlier activations.
        ava.ResetPermanentBuffs();
        for (int i = 0; i < buffs[charIdx].Count; i++)
        {
            buffs[charIdx][i].Activate(ava);
        }
    }

    /// <summary>
    /// Sets the counts to zero, then clears the panel's pending powers and spiral and resets the
    /// current avatar's permanent buffs.
    /// </summary>
    public void ResetBuffs()
    {
        for (int i = 0; i < _QtyCharacters; i++)
        {
            unlockedPowerQtys[i] = 0;
        }
        scr_PanelManager.Instance.ClearPowerPendingList();
        scr_PanelManager.Instance.CleanSpiral();
        scr_GOList.Instance.GetCurrentAvatarScript().ResetPermanentBuffs();
    }

    /// <summary>
    /// Returns false with no change once the count reaches the cap. Otherwise, for example, count 3
    /// with cap 10 becomes 4 and the buff at index 3 is the one used.
    /// </summary>
    public bool UnlockBuff(CharacterEnum character, bool firstTime)
    {
        scr_Avatar currAva = scr_GOList.Instance.GetCurrentAvatarScript();
        int charIdx = (int)character;
        if (unlockedPowerQtys[charIdx] >= _maxPermaBuff[charIdx])
        {
            return false;
        }
        unlockedPowerQtys[charIdx]++;
        if (firstTime)
        {
            scr_Analytic.Instance.UnlockPermanentBuff(unlockedPowerQtys[charIdx], buffs[charIdx][unlockedPowerQtys[charIdx] - 1], character);
            // Example key for character 1 reaching count 4: "PermBuff1-3FirstUnlock".
            scr_SaveManager.instance.SetBool("PermBuff" + charIdx + "-" + (unlockedPowerQtys[charIdx] - 1) + "FirstUnlock", true, false);
        }
        // The count still rises when another character is active; only the immediate activation is
        // skipped.
        if (currAva.currentCharacter == character)
            buffs[charIdx][unlockedPowerQtys[charIdx] - 1].Activate(currAva);
        return true;

    }
    public List<scr_PermanentBuff> BuffsForChar(CharacterEnum character)
    {
        return buffs[(int)character];
    }
}

[System.Serializable]
public class scr_PermanentBuff
{
    public PermanentBuffCategory category;
    public PermanentBuffType type;
    public PermanentBuffSpecialPower specialPower;
    public scr_Unlock toUnlock;

    /// <summary>
    /// healthGiven is used both as the Health bonus and as the Power bonus amount; damageIncrease
    /// is used only by AttackDamage.
    /// </summary>
    public int healthGiven = 2;
    public float damageIncrease = 2;

    /// <summary>
    /// Every type except Unlock also queues a PermanentBuff entry on the panel, named either by a
    /// fixed key or by the special power.
    /// </summary>
    public void Activate(scr_Avatar avatar)
    {
        switch (this.type) {
            case PermanentBuffType.Unlock:
                if (toUnlock)
                {
                    this.toUnlock.ProcessPermanent();
                }
                else
                {
                    Debug.LogError("ERROR 28 : Permanent Buff Unlock is NULL");
                }
                break;
            case PermanentBuffType.AttackDamage:
                avatar.permBuffBasicAttackDamage += damageIncrease;
                scr_PanelManager.Instance.PutPowerOnPending(aptitudeCategoryEnum.PermanentBuff, "DmgUp", category.ToString(), false, true);
                break;
            case PermanentBuffType.SpecialPower:
                ActivateSpecialPower(avatar);
                scr_PanelManager.Instance.PutPowerOnPending(aptitudeCategoryEnum.PermanentBuff, specialPower.ToString(), category.ToString(), false, true);
                break;
            case PermanentBuffType.Health:
                avatar.permBuffMaxHealthBonus += healthGiven;
                scr_PanelManager.Instance.PutPowerOnPending(aptitudeCategoryEnum.PermanentBuff, "HealthUp", category.ToString(), false, true);
                // Max health is reset on the current avatar from scr_GOList, not on the avatar
                // argument; the heal applies only in the Room state.
                scr_GOList.Instance.GetCurrentAvatarScript().ResetMaxHealth();
                if (scr_GameManager.Instance.currentGameState.currentLevelState == inGameState.Room)
                {
                    avatar.Heal(healthGiven);
                }
                break;
            case PermanentBuffType.Power:
                scr_PanelManager.Instance.PutPowerOnPending(aptitudeCategoryEnum.PermanentBuff, "PowerIncrease", category.ToString(), false, true);
                // The Power bonus reuses healthGiven, both on the avatar and as the resource
                // change.
                avatar.permBuffPowerBonus += healthGiven;
                scr_ResourceManager.Instance.SetResourceChanges(resourceType.Power, healthGiven);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Most cases set one aptitude's status to Active. LastWord sets a flag instead, and
    /// EnergyTransfer changes the BigMo avatar from scr_GOList, whatever avatar is passed in.
    /// </summary>
    public void ActivateSpecialPower(scr_Avatar avatar)
    {
        switch (specialPower)
        {
            case PermanentBuffSpecialPower.LastWord:
                avatar.permBuffLastCharge=true;
                break;
            case PermanentBuffSpecialPower.ShadowBind:
                avatar.mobility.dmgThroughLink.currentStatus = aptitudeStateEnum.Active;
                break;
            case PermanentBuffSpecialPower.Overload:
                avatar.attack.bigMoOverload.currentStatus = aptitudeStateEnum.Active;
                break;
            case PermanentBuffSpecialPower.EnergyTransfer:
                scr_Avatar_BigMo bigMo = (scr_Avatar_BigMo)scr_GOList.Instance.avatarScripts[CharacterEnum.BigMo];
                bigMo.energyTransfer = true;
                break;
            case PermanentBuffSpecialPower.ProjectileReflection:
                avatar.attack.mukaiReflectiveAttack.currentStatus = aptitudeStateEnum.Active;
                break;
            case PermanentBuffSpecialPower.ExplosiveShield:
                avatar.attack.mukaiExplosiveShield.currentStatus = aptitudeStateEnum.Active;
                break;
            case PermanentBuffSpecialPower.TrapVisibility:
                avatar.passive.mukaiTrapDetection.currentStatus = aptitudeStateEnum.Active;
                break;
            case PermanentBuffSpecialPower.BossRuneReveal:
                avatar.passive.mukaiExtraBossReveal.currentStatus = aptitudeStateEnum.Active;
                break;
            case PermanentBuffSpecialPower.LevelUpBonus:
                avatar.passive.rasimovLevelupBonus.currentStatus = aptitudeStateEnum.Active;
                break;
            case PermanentBuffSpecialPower.ExtraHealthDrop:
                avatar.passive.rasimovExtraHealthDrop.currentStatus = aptitudeStateEnum.Active;
                break;
            case PermanentBuffSpecialPower.HardtoKill:
                avatar.passive.rasimovHardToKill.currentStatus = aptitudeStateEnum.Active;
                break;
            case PermanentBuffSpecialPower.ExtraXPOrbDrop:
                avatar.passive.rasimovExtraXpDrop.currentStatus = aptitudeStateEnum.Active;
                break;
            case PermanentBuffSpecialPower.EasySacrifice:
                avatar.passive.rasimovEasySacrifice.currentStatus = aptitudeStateEnum.Active;
                break;
            case PermanentBuffSpecialPower.BloodKarma:
                avatar.passive.rasimovBloodKarma.currentStatus = aptitudeStateEnum.Active;
                break;
            case PermanentBuffSpecialPower.BloodierKarma:
                avatar.passive.rasimovBloodierKarma.currentStatus = aptitudeStateEnum.Active;
                break;
            default:
                // An unmatched value is logged and changes nothing.
                Debug.LogError("Unknown Permanent Buff : " + specialPower);
                break;
        }
    }
}
