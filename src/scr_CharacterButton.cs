/*
 * On Start, shows either the active or the locked sprite for one character based on its unlock
 * state, and records that state in unlocked. Nothing runs if either sprite reference is missing,
 * and unlocked then keeps its default of false.
 */
using UnityEngine;
using LoF;

public class scr_CharacterButton : MonoBehaviour
{
    public CharacterEnum character;
    public GameObject selectionFX;
    public GameObject activeSprite;
    public GameObject lockedSprite;
    public GameObject newNotification;
    
    public bool unlocked { get; set; }

    void Start()
    {
        if (activeSprite != null && lockedSprite != null)
        {
            if (scr_GameManager.Instance.IsCharacterUnlocked(character))
            {
                activeSprite.SetActive(true);
                lockedSprite.SetActive(false);
                if (newNotification)
                {
                    // The flag key is the enum name plus "FirstUnlock", e.g. "AeonFirstUnlock".
                    // The notification shows only when that flag is true.
                    newNotification.SetActive(scr_SaveManager.instance.GetBool(character + "FirstUnlock", false, false));
                }
                unlocked = true;
            }
            else
            {
                lockedSprite.SetActive(true);
                if (newNotification)
                {
                    newNotification.SetActive(false);
                }
                unlocked = false;
            }
        }
    }
}
