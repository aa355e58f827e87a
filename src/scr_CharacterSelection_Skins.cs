/*
 * Skin tab for the current character. Init shows that character's model, labels the skin sprites
 * and disables the button of the last saved skin color. The color buttons change the avatar's
 * material through its avatar script, each only after LockButtons succeeds.
 */
using UnityEngine;

public class scr_CharacterSelection_Skins : scr_CharacterSelection_Tab
{
    public GameObject[] characterModels;
    public UIButton[] skinButtons;
    public UISprite[] skinSprites;

    private UIButton _CurrentSkinButton;

    public override void SwitchToThis(LoF.CharacterEnum character, bool isFromLeft)
    {
        base.SwitchToThis(character, isFromLeft);
    }

    public override void SwitchCharacter(LoF.CharacterEnum character)
    {
        base.SwitchCharacter(character);
    }

    public override void Init()
    {
        base.Init();

        titleLabel.text = string.Format(Localization.Get("CharSelectionSkins_Title"), Localization.Get("Character_" + (int)_CurrCharacter) );

        scr_GOList.Instance.avatarScripts[_CurrCharacter].InitSkin();

        // Only the model whose array index equals the enum's integer value is active, so the array
        // order must follow the enum.
        for (int i = 0; i < characterModels.Length; i++)
        {
            if (i == (int)_CurrCharacter)
                characterModels[i].SetActive(true);
            else
                characterModels[i].SetActive(false);
        }

        for (int i = 0; i < skinSprites.Length; i++)
        {
            // Sprite names follow "Skins_<enum name>_<index>", e.g. "Skins_Aeon_2".
            skinSprites[i].spriteName = "Skins_" + _CurrCharacter + "_" + i;
        }

        // The saved index (default 0) must be below skinButtons.Length. The disabled button marks
        // the current skin and is also the one marked to start selected.
        _CurrentSkinButton = skinButtons[GetCurrentColorIdx(_CurrCharacter)];
        _CurrentSkinButton.isEnabled = false;

        for (int i = 0; i < skinButtons.Length; i++)
        {
            skinButtons[i].GetComponent<scr_UIKeyNavigationAutoClick>().startsSelected = (skinButtons[i] == _CurrentSkinButton);
        }
    }

    int GetCurrentColorIdx(LoF.CharacterEnum character)
    {
        return scr_SaveManager.instance.GetInt(character + "LastColor", 0, false);
    }


    public void NextColor()
    {
        if (!scr_PanelManager.Instance.LockButtons())
            return;

        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.loadingScreen_TapToContinue);
        scr_GOList.Instance.avatarScripts[_CurrCharacter].GetNextMaterial();
    }

    public void PreviousColor()
    {
        if (!scr_PanelManager.Instance.LockButtons())
            return;

        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.loadingScreen_TapToContinue);
        scr_GOList.Instance.avatarScripts[_CurrCharacter].GetPreviousMaterial();
    }

    public void SetSpecificColor(GameObject sender)
    {
        if (!scr_PanelManager.Instance.LockButtons())
            return;

        // The previously chosen button is re-enabled and the new one disabled, so only the chosen
        // button stays disabled.
        _CurrentSkinButton.isEnabled = true;
        var newButton = sender.GetComponent<UIButton>();
        newButton.isEnabled = false;
        _CurrentSkinButton = newButton;

        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.loadingScreen_TapToContinue);
        scr_GOList.Instance.avatarScripts[_CurrCharacter].GetSpecificMaterial(GetIndexFromSender(sender));
    }

    /// <summary>
    /// The index comes from the button's GameObject name, "SkinButton (n)" for n from 0 to 8. Any
    /// other name falls back to 0.
    /// </summary>
    int GetIndexFromSender(GameObject sender)
    {
        switch (sender.name)
        {
            case "SkinButton (0)": return 0;
            case "SkinButton (1)": return 1;
            case "SkinButton (2)": return 2;
            case "SkinButton (3)": return 3;
            case "SkinButton (4)": return 4;
            case "SkinButton (5)": return 5;
            case "SkinButton (6)": return 6;
            case "SkinButton (7)": return 7;
            case "SkinButton (8)": return 8;
            default: return 0;
        }
    }
}
