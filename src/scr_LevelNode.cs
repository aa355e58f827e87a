/*
 * Drives one reward node on a level bar. Init stores the owning scr_LevelBar, the tint colors, the
 * goal, the id and the hard-mode suffix. SetReward picks localization keys and a base icon name
 * from the reward type, and SetActive adds a locked or unlocked suffix. The icon name is always
 * base + state + hard suffix, rebuilt in UpdateSprite. Clicks and goal changes send the reward's
 * text to the parent through SetText, and RevealUnlock plays a pooled effect and switches the node
 * to unlocked. Init must run first because most methods read _Parent.
 */
using LoF;
using System.Collections.Generic;
using UnityEngine;

public class scr_LevelNode : MonoBehaviour 
{
	public int nodeID;
	public bool isSelected { get; private set; }
	public bool isForHard { get; private set; }
	public UISprite rewardSprite;
	public UIButtonScale buttonScale;
	public GameObject selectedCircle;
	public UISprite selectedSprite1;
	public UISprite selectedSprite2;
	public UISprite selectedSprite3;
    public Transform popupDummy;

    public List<GameObject> rewardUnlockFXPrefabs = new List<GameObject>();
    private GameObject _RewardUnlockFX;

    private bool _Active;
	private bool _IsGoal;
	private string spriteName;
	/// <summary>
	/// Either "_Unlocked" or "_Locked", set by SetActive; it is null until then.
	/// </summary>
	private string activeStatePostfix;
	/// <summary>
	/// Empty for normal nodes and "_Hard" for hard ones; it is set once in Init.
	/// </summary>
	private string isHardPostfix;
	private string powerName;
	private string rewardNameLocKey;
	private string rewardTitleLocKey;
	private string rewardDescriptionLocKey;
	private int rewardGoal;
	private scr_Unlock _CurrentReward;
	private CharacterEnum _CurrentCharacter;
	private scr_LevelBar _Parent;

	// Use this for initialization
	private void Start () 
	{

	}

	// Update is called once per frame
	private void Update () 
	{

	}

	public void OnClick () 
	{
		// A false result from the panel manager ends the click with no effect.
		if (!scr_PanelManager.Instance.LockButtons ())
			return;

		// Locked bars and result-screen bars are display only; Init also disables the press
		// scaling for them.
		if (_Parent.isLocked || _Parent.forResultScreen)
			return;

		SetText();

		LoF_AudioUtilities.PlaySFX (LoF_AudioManager.Instance.uiSFX.achievement_RedeemToken, false);

		// The parent's old selection is hidden first, then this node marks itself and reports its
		// id, so only one node stays selected.
		_Parent.HideCurrentSelection();
		SetIsSelected (true);
	}

	public void Init (scr_LevelBar parent, Color color, int goal, bool isHard, int id) 
	{
		isForHard = isHard;
		_Parent = parent;
		selectedSprite2.color = color;
		selectedSprite3.color = color;
		rewardGoal = goal;
		nodeID = id;

		if (_Parent.isLocked || _Parent.forResultScreen) 
			buttonScale.enabled = false;

		isHardPostfix = isHard ? "_Hard" : string.Empty;
	}

	public void SetIsCurrentGoal (bool isGoal)
    {
		// On a locked bar the node is only deselected; _IsGoal keeps its old value and no text is
		// sent.
		if (_Parent.isLocked) 
		{
			SetIsSelected (false);
			return;
		}

		SetIsSelected (isGoal);
		_IsGoal = isGoal;

		if (isGoal) SetText();
	}

	public void SetIsSelected(bool selected)
	{
		isSelected = selected;

		selectedCircle.SetActive(selected);

		// Only selecting is reported to the parent; deselecting leaves the parent's index as it
		// was.
		if (selected) 
			_Parent.SetCurrentSelectedIndex (nodeID);
	}

	public void SetActive(bool active)
	{
		activeStatePostfix = active ? "_Unlocked" : "_Locked"; 
		// For example, a hard colors node gets the sprite "Upgrades_Icons_Skin_Unlocked_Hard"
		// after SetActive(true). If SetActive runs before SetReward, the base part is null and
		// only the suffixes remain.
		UpdateSprite();
		_Active = active;
	}

	public void SetReward(scr_Unlock reward, CharacterEnum character, ref int permBuffsDone)
	{
		_CurrentReward = reward;
		_CurrentCharacter = character;

		// A missing reward still gets the colors visuals, so the node shows an icon.
		if (_CurrentReward == null) 
		{
			SetColorsReward();
			rewardSprite.SetDirty();
			return;
		}

		switch (_CurrentReward.TypeName) 
		{
		case "PermanentToken":
			// Post-increment: this node uses the caller's current count as the buff index and the
			// caller's counter moves on. With a shared counter, the first, second and third token
			// nodes get buffs 0, 1 and 2 of the character.
			SetPermBuffReward(permBuffsDone++);
			break;
		case "Character":
			SetCharacterReward();
			break;
		case "Attack":
		case "Mobility":
		case "Passive":
			SetSkillReward();
			break;
		// "ColorSwap" and any unrecognised type name fall through to the colors reward.
		case "ColorSwap":
		default:
			SetColorsReward();
			break;
		}


	}

	public void SetText()
	{
		// Needs SetReward to have run with a non-null reward, since the reward's type name is read
		// below.
		string name = Localization.Get(rewardNameLocKey);
		string desc = Localization.Get(rewardDescriptionLocKey);

		if (_CurrentReward.TypeName == "ColorSwap")
			desc = string.Format(desc, _CurrentCharacter.ToString());

		// For Russian the color-swap description comes from a per-character key instead: a
		// character value of 2 gives "CharSelectionUnlock_ColorsDescription_02".
		if (Localization.language == "Russian" && _CurrentReward.TypeName == "ColorSwap")
		{
			desc = Localization.Get("CharSelectionUnlock_ColorsDescription_0"+((int)_CurrentCharacter));
		}

		_Parent.SetRewardDetails(name, desc, _Active, _IsGoal, rewardSprite.spriteName, rewardGoal);
	}

	public bool GetRevealUnlockSpoilers()
	{
		// True while the node is still locked.
		return !_Active;
	}

	public bool RevealUnlock()
	{
		if (_Active) 
			return false;

		// An effect left over from an earlier reveal goes back to the pool before a new one is
		// taken.
		if (_RewardUnlockFX)
		{
			scr_Pooler.instance.ReturnFXToPool(_RewardUnlockFX);
			_RewardUnlockFX = null;
		}

		// The effect prefab is picked by the character's enum value, so the list needs an entry at
		// each index in use.
		_RewardUnlockFX = scr_Pooler.instance.InstantiateFXFromPool(rewardUnlockFXPrefabs[(int)_CurrentCharacter], this.transform);
		_RewardUnlockFX.transform.localScale = Vector3.one;

		LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.missions.reward_highlight, false);
		SetActive(true);
		return true;
	}

	public void GetPopUpData(ref Transform sourceNode, ref string name, ref string title, ref UIAtlas atlas, ref string spriteName)
	{
        sourceNode = popupDummy;
		name = Localization.Get(rewardNameLocKey);
		title = Localization.Get(rewardTitleLocKey);
		atlas = rewardSprite.atlas;
		// Here spriteName is the ref parameter, which hides the field, so "_Unlocked" plus the
		// hard suffix is appended to the caller's own string.
		spriteName += "_Unlocked" + isHardPostfix;
	}

	private void UpdateSprite()
	{
		rewardSprite.spriteName = spriteName + activeStatePostfix + isHardPostfix;
		rewardSprite.SetDirty();

	}

	private void SetPermBuffReward (int permBuffDone)
	{
		// The buff is taken by position in the character's buff list, using the index handed down
		// from SetReward.
		scr_PermanentBuff pb = scr_PermanentBuffManager.Instance.BuffsForChar (_CurrentCharacter) [permBuffDone];

		switch (pb.type) 
		{
			case PermanentBuffType.AttackDamage:
				rewardNameLocKey = "PermanentBuff_DamageIncrease_Name";
				// Description keys embed the character's enum name between fixed parts, as in
				// "PermanentBuff_" + character + "_DamageIncrease_Definition".
				rewardDescriptionLocKey = "PermanentBuff_" + _CurrentCharacter  + "_DamageIncrease_Definition";
			break;

			case PermanentBuffType.Health:
				rewardNameLocKey = "PermanentBuff_HealthIncrease_Name";
				rewardDescriptionLocKey = "PermanentBuff_" + _CurrentCharacter  + "_HealthIncrease_Definition";
			break;

			case PermanentBuffType.Unlock:
			// Relics use the selected value directly as the name key; other unlocks look up the
			// power and use its localized name key.
			if (pb.toUnlock is scr_UnlockRelic)
			{
				rewardNameLocKey = pb.toUnlock.SelectedValue;
				rewardDescriptionLocKey = "You start with the relic : " + pb.toUnlock.SelectedValue;
			}
			else
			{
				scr_Power pow = scr_PowerInfoManager.instance.FindPowerByName(pb.toUnlock.SelectedValue);
					rewardNameLocKey = pow.GetLocalizedNameKey(_CurrentCharacter);
					rewardDescriptionLocKey = "PermanentBuff_" + _CurrentCharacter  + "_Skill" + pb.toUnlock.SelectedValue + "_Definition";
			}
				break;
			case PermanentBuffType.SpecialPower:
				rewardNameLocKey = "PermanentBuff_" + pb.specialPower + "_Name";
				rewardDescriptionLocKey = "PermanentBuff_" + _CurrentCharacter  + "_" + pb.specialPower + "_Definition";
				break;
			case PermanentBuffType.Power:
				rewardNameLocKey = "PermanentBuff_PowerIncrease_Name";
				rewardDescriptionLocKey = "PermanentBuff_" + _CurrentCharacter  + "_PowerIncrease_Definition";
				break;
			default:
				// Unmatched buff types get the key "404" for both name and description.
				rewardNameLocKey = "404";
				rewardDescriptionLocKey = "404";
			break;
		}	

		rewardTitleLocKey = "ResultScreen_UnlockTitlePermBuff";
		// The icon base name comes from the buff's category.
		spriteName = "Upgrades_Icons_" + pb.category;
		UpdateSprite();
	}

	private void SetCharacterReward ()
	{
		rewardNameLocKey = "CharSelectionUnlock_"+ _CurrentCharacter +"_Character";
		rewardDescriptionLocKey = "CharSelectionUnlock_CharacterDescription";
		rewardTitleLocKey = "ResultScreen_UnlockTitleCharacter";
		// The selected value is appended to the icon base name.
		spriteName = "Upgrades_Icons_CharacterUnlock" + _CurrentReward.SelectedValue;
		UpdateSprite();
	}

	private void SetSkillReward ()
	{
		scr_Power power = scr_PowerInfoManager.instance.FindPowerByName(_CurrentReward.SelectedValue);
		rewardTitleLocKey = "ResultScreen_UnlockTitleSkill";
		rewardNameLocKey = power.GetLocalizedNameKey(_CurrentCharacter);
		rewardDescriptionLocKey = "CharSelectionUnlock_SkillDescription";

		// All three skill types share this one icon.
		spriteName = "Upgrades_Icons_Mobility";
		UpdateSprite();
	}

	private void SetColorsReward ()
	{
		rewardTitleLocKey = "ResultScreen_UnlockTitleGeneric";
		rewardNameLocKey = "CharSelectionUnlock_Colors";
		rewardDescriptionLocKey = "CharSelectionUnlock_ColorsDescription";
		spriteName = "Upgrades_Icons_Skin";
        UpdateSprite();
	}

}
