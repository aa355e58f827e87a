/*
 * Defines unlockable rewards as ScriptableObject subclasses, plus extension methods that turn an
 * unlock into display text and a sprite name. Each subclass names its kind through TypeName, may
 * list its choices in Values, and picks one through selectedIndex. Init registers the lock and its
 * requirement with the matching manager, and Process later grants the reward. The extension
 * methods read SelectedValue when Values has entries and customValue otherwise, then build a
 * localization key from TypeName and that value.
 */
using System;
using LoF;

public static class UnlockUtils
{
	public static string UnlockType (this scr_Unlock unlock)
	{
		return Localization.Get ("Achi_reward_unlock");
	}
    
	/// <summary>
	/// Name keys depend on the type. Difficulty adds the value and, for hardcore, the character:
	/// value HardcoreMode for character C gives Unlock_Difficulty_HardcoreMode_C_Name. Character
	/// adds the value, and other types use TypeName alone. The value is also passed to
	/// string.Format as argument {0}.
	/// </summary>
	public static string Name (this scr_Unlock unlock)
	{
        var value = unlock.Values.Length > 0 ? unlock.SelectedValue : unlock.customValue;
	    string uniqueName;
        if (unlock.TypeName == "Difficulty")
        {
            var isHardCore = value == Difficulty.HardcoreMode.ToString();
            var isMastered = ((scr_UnlockDifficulty) unlock).character.ToString();
            uniqueName = string.Format("Unlock_{0}_Name", unlock.TypeName + "_" + value + (isHardCore ? ("_" + isMastered) : string.Empty));
        }
        else if(unlock.TypeName == "Character")
        {
            uniqueName = string.Format("Unlock_{0}_Name", unlock.TypeName + "_" + value);
        }
        else
	    {
	        uniqueName = string.Format("Unlock_{0}_Name", unlock.TypeName);
        }

        // Power unlocks ignore the key built above and take the localized name from the power
        // found by its internal name.
        if (unlock is scr_UnlockAttackPower || unlock is scr_UnlockPassivePower || unlock is scr_UnlockMobilityPower)
        {
            scr_Power thisPower = scr_PowerInfoManager.instance.FindPowerByName(value);
            return thisPower.GetLocalizedName(CharacterEnum.All);
        }

        return string.Format(Localization.Get(uniqueName), value);
	}

	public static string Description (this scr_Unlock unlock)
	{
        // Only Difficulty descriptions are split by value; Character and the other types share one
        // key per TypeName.
        var value = unlock.Values.Length > 0 ? unlock.SelectedValue : unlock.customValue;
        string uniqueName;
        if (unlock.TypeName == "Difficulty")
        {
            uniqueName = string.Format("Unlock_{0}_Description", unlock.TypeName + "_" + value);
        }
        else
        {
            uniqueName = string.Format("Unlock_{0}_Description", unlock.TypeName);
        }
        if (unlock is scr_UnlockAttackPower || unlock is scr_UnlockPassivePower || unlock is scr_UnlockMobilityPower)
        {
            scr_Power thisPower = scr_PowerInfoManager.instance.FindPowerByName(value);
            return thisPower.GetLocalizedDescription(CharacterEnum.All);
        }
        return string.Format(Localization.Get(uniqueName), value);
	}

	/// <summary>
	/// Fate and permanent buff tokens use fixed icons. Difficulties map HardcoreMode to Hard and
	/// NormalMode to Normal before the suffix is added, so HardcoreMode gives HardDifficulty while
	/// any other difficulty name is kept. Power unlocks put the power's internal name after a
	/// shared prefix, and everything else falls back to Tex_Empty.
	/// </summary>
	public static string SpriteName (this scr_Unlock unlock)
	{
		var value = unlock.Values.Length > 0 ? unlock.SelectedValue : unlock.customValue;
		if (unlock is scr_UnlockFate)
		{
			return "HUD_FateToken";
		}
		else if (unlock is scr_UnlockPermanentBuffToken)
		{
			return "HUD_UpgradeToken";
		}
		else if (unlock is scr_UnlockDifficulty)
		{
			if (value == Difficulty.HardcoreMode.ToString())
			{
				value = "Hard";
			}
			if (value == Difficulty.NormalMode.ToString())
			{
				value = "Normal";
			}
			return value + "Difficulty";
		}
        else if (unlock is scr_UnlockAttackPower)
        {
            return "HUD_Meta_PermaUpgrades_" + value;
        }
        else if (unlock is scr_UnlockPassivePower)
        {
            return "HUD_Meta_PermaUpgrades_" + value;
        }
        else if (unlock is scr_UnlockMobilityPower)
        {
            return "HUD_Meta_PermaUpgrades_" + value;
        }
        return "Tex_Empty";
	}
}

/// <summary>
/// Unlocker types. As it's a script obejct, each one contain a sub type
/// and they inherit this object.
/// </summary>
[Serializable]
public abstract class scr_Unlock : UnityEngine.ScriptableObject
{
	public int selectedIndex = 0;
    /// <summary>
    /// Used as the value by the extension methods when Values is empty.
    /// </summary>
    public string customValue;

	public abstract string TypeName{ get; }
	
	public abstract void Process ( bool firstTime);
    /// <summary>
    /// Empty by default, in which case the extension methods use customValue instead of
    /// SelectedValue.
    /// </summary>
    public virtual string[] Values
    {
        get { return new string[0]; }
    }
    public virtual string SelectedValue
    {
        get { return Values[selectedIndex]; }
    }
    public virtual void Init(scr_Achievement achievementSource)
	{
	}
    public virtual void Init(CharacterEnum character, int lvl)
    { 
    }
    /// <summary>
    /// By default this re-runs Process with firstTime false, so one-time side effects such as
    /// analytics and first-unlock save flags are skipped. scr_UnlockAttackPower replaces this
    /// behaviour.
    /// </summary>
    public virtual void ProcessPermanent()
	{
        Process(false);
	}
}

public class scr_UnlockAllFates : scr_Unlock
{
	public override string TypeName { get { return "AllFates"; } }

    /// <summary>
    /// Lists character names, but Process unlocks every fate whatever selectedIndex is.
    /// </summary>
    public override string[] Values
    {
        get { return Enum.GetNames(typeof (CharacterEnum)); }
    }

    public override void Process(bool firstTime)
	{
		FateManager.Instance.UnlockAllFates();
	}

    public void ProcessForAll()
    {
        Process(true);
    }
}

public class scr_UnlockAllPermanentBuff : scr_Unlock
{
	public override string TypeName { get { return "AllPermanentBuffs"; } }

    public override string[] Values
    {
        get { return Enum.GetNames(typeof(CharacterEnum)); }
    }

    public override void Process(bool firstTime)
	{
        // SelectedValue here is a CharacterEnum name, so the buffs unlocked are those of the
        // character chosen by selectedIndex.
        scr_PermanentBuffManager.Instance.UnlockAll(SelectedValue);  
	}
}

public class scr_UnlockAllSkills : scr_Unlock
{
	public override string TypeName { get { return "AllSkills"; } }
    public override string[] Values
    {
        get { return Enum.GetNames(typeof(CharacterEnum)); }
    }

    public override void Process(bool firstTime)
	{
	}
}

[Serializable]
class scr_UnlockAttackPower : scr_Unlock
{
	public override string TypeName { get { return "Attack"; } }
    public override string[] Values
    {
        // Builds the choice list from the internal names of all attack powers, in the order
        // GetAllPower returns them.
        get { var attK = scr_PowerInfoManager.instance.attack.GetAllPower(); string[] str = new string[attK.Count]; for (int i = 0; i < str.Length; i++) {str[i] = attK[i].internalName; }; return str; }
    }
    public override string SelectedValue { get { return scr_PowerInfoManager.instance.attack.GetPower(selectedIndex).internalName; } }

    /// <summary>
    /// Both Init overloads lock the selected attack on the current avatar and attach the condition
    /// that will unlock it: an achievement here, and a character and level in the other overload.
    /// </summary>
    public override void Init(scr_Achievement achievementSource)
	{
		scr_GOList.Instance.GetCurrentAvatarScript().attack.LockPower (SelectedValue);
        scr_GOList.Instance.GetCurrentAvatarScript().attack.SetPowerRequirement (SelectedValue, achievementSource);
	}

    public override void Init(CharacterEnum character, int level)
    {
        scr_GOList.Instance.GetCurrentAvatarScript().attack.LockPower(SelectedValue);
        scr_GOList.Instance.GetCurrentAvatarScript().attack.SetPowerRequirement(SelectedValue, character, level);
    }

	public override void Process ( bool firstTime)
	{
		scr_StatsManager.Instance.AddUnlockedUpgrade ();
		scr_GOList.Instance.GetCurrentAvatarScript().attack.UnlockPower (SelectedValue);
	}

	/// <summary>
	/// Permanent processing only marks the power as active on start; it neither counts an unlock
	/// nor calls UnlockPower.
	/// </summary>
	public override void ProcessPermanent()
	{
		scr_GOList.Instance.GetCurrentAvatarScript().attack.AddToActiveOnStart (SelectedValue);
	}
}

public class scr_UnlockCharacter : scr_Unlock
{
	public override string TypeName { get { return "Character"; } }
    public override string SelectedValue { get { return ((CharacterEnum) selectedIndex).ToString(); } }
    public override string[] Values
    {
        get { return Enum.GetNames(typeof (CharacterEnum)); }
    }

    public override void Init(scr_Achievement achievementSource)
	{
		// Always unlock :)
	}

    public override void Init(CharacterEnum character, int lvl)
    {
        // Sets the goal on the avatar of the character this unlock grants, not on the character
        // passed in, which becomes part of the goal.
        scr_GOList.Instance.avatarScripts[(CharacterEnum)selectedIndex].goalToUnlock = new CharLevel() {character = character, level = lvl};
    }

    public override void Process(bool firstTime)
	{
        if (selectedIndex >= scr_CharacterUtils.QtyCharacters())
		{
			return;
		}
		scr_GameManager.Instance.UnlockCharacter ((CharacterEnum)selectedIndex,true);

		// First-time unlocks also report to analytics and set the first-unlock and first-reveal
		// save flags keyed by the character name. They also make this the last character played.
		if (firstTime)
		{
			scr_Analytic.Instance.UnlockCharacter ((CharacterEnum)selectedIndex);
			scr_SaveManager.instance.SetBool(SelectedValue + "FirstUnlock", true, false);
			scr_SaveManager.instance.SetBool(SelectedValue + "FirstReveal", true, false);
			scr_SaveManager.instance.SetInt("LastCharacterPlayed", selectedIndex, false);
		}
	}
}

public class scr_UnlockColorSwap : scr_Unlock
{
	public override string TypeName { get { return "ColorSwap"; } }
    public override string[] Values
    {
        get { return Enum.GetNames(typeof(CharacterEnum)); }
    }
    public override void Init(CharacterEnum character, int lvl)
    {
        // Marks the selected character's colours as locked and records the goal that unlocks its
        // skins. Process later sets the same entry to true.
        scr_Player.Instance.colorsUnlocked[selectedIndex] = false;
        scr_GOList.Instance.avatarScripts[(CharacterEnum)selectedIndex].goalToUnlockSkins = new CharLevel() { character = character, level = lvl };
    }

    public override void Process(bool firstTime)
	{
        if (selectedIndex >= scr_CharacterUtils.QtyCharacters())
		{
			return;
		}
        scr_Player.Instance.colorsUnlocked[selectedIndex] = true;
    }
}

[Serializable]
class scr_UnlockDifficulty : scr_Unlock
{
	public override string TypeName { get { return "Difficulty"; } }
    public override string[] Values
    {
        get { return Enum.GetNames(typeof(Difficulty)); }
    }

    /// <summary>
    /// This auto-property is not serialized with the asset, so it holds the character only after
    /// Init(scr_Achievement) has run. Process and the save key depend on it being set first.
    /// </summary>
    public CharacterEnum character
    {
        get; set;
    }

    public override void Init(scr_Achievement achievementSource)
	{
		character = achievementSource.GetCharacter();
		// Locks the difficulty at selectedIndex for that character and stores the achievement's
		// stat goal as the avatar's hard-mode unlock goal.
		scr_GameManager.Instance.LockDifficulty(selectedIndex, character);
		scr_GOList.Instance.avatarScripts[character].goalToUnlockHard = achievementSource.GetStatGoal();
	}

    public override void Process(bool firstTime)
	{
		scr_GameManager.Instance.UnlockDifficulty(selectedIndex, character);
		//Process unlock here.
		if (firstTime)
		{
			scr_Analytic.Instance.UnlockDifficulty(selectedIndex);
			scr_SaveManager.instance.SetBool(character  + "HardFirstUnlock", true, false);
		}
	}
}

[Serializable]
class scr_UnlockFate : scr_Unlock
{
	public override string TypeName { get { return "Fate"; } }
    public override string[] Values
    {
        // Choices come from the fate manager's names, so selectedIndex refers to that list's
        // order.
        get { return FateManager.Instance.GetAllFateNames(); }
    }
    public override void Init(scr_Achievement achievementSource)
	{
		// Locks the fate and links it to the achievement; Process later unlocks the same fate by
		// name.
		FateManager.Instance.LockFate(SelectedValue , achievementSource);
	}

    public override void Process(bool firstTime)
	{
		//Process unlock here
		FateManager.Instance.UnlockFate(SelectedValue );
	}
}
