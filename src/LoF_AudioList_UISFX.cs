/// <summary>
/// Menu, card table, upgrade screen and power-aiming interface sounds.
/// </summary>
[System.Serializable]
public class LoF_AudioList_UISFX : LoF_AudioList
{
	/// <summary>
	/// Every item here except the two bullet-time ones plays as a one-off with neither persistent
	/// nor combat set. Paths start with "UI/", so menuButton becomes "event:/UI/menuButton".
	/// </summary>
	public LoF_AudioItem menuButton = Event("UI/menuButton");
	public LoF_AudioItem menuBack = Event("UI/menuBack");
	public LoF_AudioItem menuSpecialButtonClick = Event("UI/menuSpecialButtonClick");
	public LoF_AudioItem menuPopUp = Event("UI/menuPopUp");
	public LoF_AudioItem menuTabSwitch = Event("UI/menuTabSwitch");
	public LoF_AudioItem pause = Event("UI/pause");
	public LoF_AudioItem resume = Event("UI/resume");
	public LoF_AudioItem invalidTarget = Event("UI/invalidTarget");
	public LoF_AudioItem cancelPower = Event("UI/cancelPower");
	public LoF_AudioItem nomoreBullet = Event("UI/nomoreBullet");
	/// <summary>
	/// The two bullet-time items are persistent, so, unlike the rest of this list, each can be
	/// stopped or paused after it starts.
	/// </summary>
	public LoF_AudioItem bulletTimeGlyphs = Event("UI/bulletTimeGlyphs", true);
	public LoF_AudioItem bulletTimeShadowWalk = Event("UI/bulletTimeShadowWalk", true);
	public LoF_AudioItem loadingScreen_TapToContinue = Event("UI/loadingScreen_TapToContinue");
	/// <summary>
	/// The mission sounds sit in a nested list placed between the item fields. Unity lays out
	/// serialized fields in declaration order, so the inspector shows the group at this point.
	/// </summary>
	public Missions missions = new Missions();
	public LoF_AudioItem achievement_RedeemToken = Event("UI/achievement_RedeemToken");
	public LoF_AudioItem maxHealthIncrease = Event("UI/maxHealthIncrease");
	/// <summary>
	/// There is one unlock event per hero. The demo settings also list these three, BigMo, Mukai
	/// and Rasimov, besides Aeon, who has no unlock sound here.
	/// </summary>
	public LoF_AudioItem characterCard_Unlock_BigMo = Event("UI/characterCard_Unlock_BigMo");
	public LoF_AudioItem characterCard_Unlock_Mukai = Event("UI/characterCard_Unlock_Mukai");
	public LoF_AudioItem characterCard_Unlock_Rasimov = Event("UI/characterCard_Unlock_Rasimov");
	public LoF_AudioItem cardDistribution = Event("UI/cardDistribution");
	public LoF_AudioItem cardFlip = Event("UI/cardFlip");
	public LoF_AudioItem cardLand = Event("UI/cardLand");
	public LoF_AudioItem cardOpen = Event("UI/cardOpen");
	public LoF_AudioItem cardTapEmpty = Event("UI/cardTapEmpty");
	public LoF_AudioItem cardTapCombat = Event("UI/cardTapCombat");
	/// <summary>
	/// cardtapBoss has a lower-case t in both its field and its path. Renaming the field leaves the
	/// event as it is but drops any inspector override, since Unity serializes by field name.
	/// </summary>
	public LoF_AudioItem cardtapBoss = Event("UI/cardtapBoss");
	public LoF_AudioItem cardTapTrap = Event("UI/cardTapTrap");
	public LoF_AudioItem cardTapUnlock = Event("UI/cardTapUnlock");
	public LoF_AudioItem cardTapGlyphcardUnlock = Event("UI/cardTapGlyphcardUnlock");
	public LoF_AudioItem cardNewPowerAppear = Event("UI/cardNewPowerAppear");
	public LoF_AudioItem cardPowerCardSelection = Event("UI/cardPowerCardSelection");
	public LoF_AudioItem cardPowerClick = Event("UI/cardPowerClick");
	public LoF_AudioItem cardPowerClose = Event("UI/cardPowerClose");
	public LoF_AudioItem cardPowerDecrease = Event("UI/cardPowerDecrease");
	public LoF_AudioItem cardPowerReveal = Event("UI/cardPowerReveal");
	public LoF_AudioItem upgradeScreen_Zoom = Event("UI/upgradeScreen_Zoom");
	public LoF_AudioItem upgradeScreen_Back = Event("UI/upgradeScreen_Back");
	public LoF_AudioItem upgradeScreen_ClickSkillpoint = Event("UI/upgradeScreen_ClickSkillpoint");
	/// <summary>
	/// The buy, shuffle and equip sounds come in sets: one per skill family (Attack, Mobility,
	/// Passive) and one per glyph tier (Bronze, Silver, Gold). Each member of a set is a separate
	/// event.
	/// </summary>
	public LoF_AudioItem upgradeScreen_BuySkill_Attack = Event("UI/upgradeScreen_BuySkill_Attack");
	public LoF_AudioItem upgradeScreen_BuySkill_Mobility = Event("UI/upgradeScreen_BuySkill_Mobility");
	public LoF_AudioItem upgradeScreen_BuySkill_Passive = Event("UI/upgradeScreen_BuySkill_Passive");
	public LoF_AudioItem upgradeScreen_Shuffle_Attack = Event("UI/upgradeScreen_Shuffle_Attack");
	public LoF_AudioItem upgradeScreen_Shuffle_Mobility = Event("UI/upgradeScreen_Shuffle_Mobility");
	public LoF_AudioItem upgradeScreen_Shuffle_Passive = Event("UI/upgradeScreen_Shuffle_Passive");
	public LoF_AudioItem upgradeScreen_EquipGlyph_Bronze = Event("UI/upgradeScreen_EquipGlyph_Bronze");
	public LoF_AudioItem upgradeScreen_EquipGlyph_Silver = Event("UI/upgradeScreen_EquipGlyph_Silver");
	public LoF_AudioItem upgradeScreen_EquipGlyph_Gold = Event("UI/upgradeScreen_EquipGlyph_Gold");
	public LoF_AudioItem UpgradeScreen_GlyphTranslation = Event("UI/UpgradeScreen_GlyphTranslation");

	/// <summary>
	/// Mission panel and reward sounds.
	/// </summary>
	[System.Serializable]
	public class Missions : LoF_AudioList
	{
		/// <summary>
		/// Mission paths are under the lower-case folder "UI/missions/", giving
		/// "event:/UI/missions/mission_increment" here. The class derives from LoF_AudioList, which
		/// is what lets these initializers call the protected static Event.
		/// </summary>
		public LoF_AudioItem mission_increment = Event("UI/missions/mission_increment");
		public LoF_AudioItem mission_swap = Event("UI/missions/mission_swap");
		public LoF_AudioItem popup_reward = Event("UI/missions/popup_reward");
		public LoF_AudioItem reward_highlight = Event("UI/missions/reward_highlight");
	}
}
