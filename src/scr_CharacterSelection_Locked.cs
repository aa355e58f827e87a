/*
 * Tab for a locked character or locked skins. It shows a title and a sentence saying how many
 * missions remain to reach the unlock goal's character and level. The goal and the title wording
 * depend on isSkinTab.
 */
using LoF;
using UnityEngine;

public class scr_CharacterSelection_Locked : scr_CharacterSelection_Tab
{
    public UILabel unlockConditionLabel;
    public bool isSkinTab = false;

    public override void SwitchToThis(CharacterEnum character, bool isFromLeft)
    {
        base.SwitchToThis(character, isFromLeft);
    }

    public override void SwitchCharacter(CharacterEnum character)
    {
        base.SwitchCharacter(character);
    }

    public override void Init()
    {
        base.Init();

        var thisAvatar = scr_GOList.Instance.avatarScripts[_CurrCharacter];
        CharLevel condition; 
        if (isSkinTab)
        {
            titleLabel.text = string.Format(Localization.Get("CharSelectionSkins_Title"), Localization.Get("Character_" + (int)_CurrCharacter));
            condition = thisAvatar.goalToUnlockSkins;
        }
        else
        {
            titleLabel.text = Localization.Get("Character_" + (int)_CurrCharacter);
            condition = thisAvatar.goalToUnlock;
        }
        // The singular key is used only when count is exactly 1. Russian uses keys per goal
        // character and formats only the count. Other languages format the count and the localized
        // character name, e.g. count 3 gives "UnlockByCompleting" with {0}=3.
        var count = scr_Player.Instance.GetMissionCountToReach(condition.character, condition.level);
        if (Localization.language == "Russian")
        {
            var text = Localization.Get((count == 1) ? "UnlockByCompletingSingular_0" + (int)condition.character : "UnlockByCompleting_0" + (int)condition.character);
            unlockConditionLabel.text = string.Format(text, count);
        }
        else
        {
            var text = Localization.Get((count == 1) ? "UnlockByCompletingSingular" : "UnlockByCompleting");
            var characterName = Localization.Get("Character_" + (int)condition.character);
            unlockConditionLabel.text = string.Format(text, count, characterName);
        }
    }
}
