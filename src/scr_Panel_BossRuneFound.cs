using System.Collections.Generic;
using LoF;
using UnityEngine;

/// <summary>
/// The page shown once a boss rune is found. Its entries each offer, for free, a skill not owned
/// yet from one tree (passive, attack and mobility in turn); taking one closes the page and the
/// level ends, back to the lobby.
/// </summary>
public class scr_Panel_BossRuneFound : MonoBehaviour
{
	private static readonly aptitudeCategoryEnum[] _Categories = { aptitudeCategoryEnum.Passive, aptitudeCategoryEnum.BasicAttack, aptitudeCategoryEnum.Mobility };

	private bool _Closed;

	void Start()
	{
		scr_BossRuneSkill[] entries = GetComponentsInChildren<scr_BossRuneSkill>();
		for (int i = 0; i < entries.Length; i++)
		{
			Offer(entries[i], _Categories[i % _Categories.Length]);
		}
	}

	/// <summary>
	/// An entry whose tree has nothing left to offer is hidden.
	/// </summary>
	private void Offer(scr_BossRuneSkill entry, aptitudeCategoryEnum category)
	{
		scr_Avatar avatar = scr_GOList.Instance.GetCurrentAvatarScript();
		scr_PowerManager manager;
		string iconPrefix;
		switch (category)
		{
			case aptitudeCategoryEnum.Passive:
				manager = avatar.passive;
				iconPrefix = "TalentMan_Passives_";
				break;
			case aptitudeCategoryEnum.BasicAttack:
				manager = avatar.attack;
				iconPrefix = "TalentMan_Basics_";
				break;
			default:
				manager = avatar.mobility;
				iconPrefix = "TalentMan_Mobility_";
				break;
		}

		List<scr_Power> offers = manager.GetAllPower().FindAll(p => p.currentStatus == aptitudeStateEnum.Purchasable || p.currentStatus == aptitudeStateEnum.Unlocked);
		if (offers.Count == 0)
		{
			entry.gameObject.SetActive(false);
			return;
		}

		scr_Power skill = offers[Random.Range(0, offers.Count)];
		entry.myPanel = this;
		entry.skill = skill;
		entry.skillType = category;
		entry.powerManagerRef = manager;
		entry.skillIcon.spriteName = iconPrefix + skill.internalName;
		entry.skillNameLabel.text = skill.GetLocalizedName();
		entry.skillDescriptionLabel.text = skill.GetLocalizedDescription();
	}

	/// <summary>
	/// The rune counts once for the level (a skipped level has counted it already); a boss room is
	/// ended before the way back to the lobby.
	/// </summary>
	public void OkButtonClick()
	{
		if (_Closed)
			return;

		_Closed = true;
		scr_PanelManager.Instance.DeletePanel("BossRuneFound", true);

		if (scr_GameManager.bossRuneFound < scr_GameManager.levelIndex)
			scr_GameManager.bossRuneFound++;

		scr_Avatar avatar = scr_GOList.Instance.GetCurrentAvatarScript();
		avatar.PauseControls(false, false);
		avatar.RemoveInvincibility(invincibility.Meta);

		if (scr_GameManager.Instance.currentGameState.currentLevelState != inGameState.CardTable)
			scr_ResourceManager.Instance.currentLevel.EndCurrentRoom(false, false);
		scr_PanelManager.Instance.StartCoroutine(scr_ResourceManager.Instance.currentLevel.EndingOnTableCo(1f));
	}
}
