using UnityEngine;

/// <summary>
/// The shop panel of the talent tree (the selected power, its price and the buy buttons) and how
/// the tree was opened: from an altar card, a gold altar or a skill loot.
/// </summary>
[System.Serializable]
public class TalentTree_ShopPanelParameters
{
	public GameObject shopPanelContainer;
	public ShopPanel shopScript;

	public bool isDisplayed;
	public bool isFromCard;
	public bool isGold;
	public bool isFromSkillLoot;
	public bool isAlreadyBought;

	[System.Serializable]
	public class ShopPanel
	{
		public UILabel powerTreeTitle;
		public UILabel powerNameLabel;
		public UILabel powerDefinitionLabel;
		public UILabel powerNarrationLabel;

		public UILabel powerPriceLabel;
		public UISprite powerPriceManaSprite;
		public UISprite powerPriceHealthSprite;
		public GameObject slashedPriceContainer;
		public UILabel slashedPriceLabel;
		public GameObject slashPrice;
		public UILabel playerCurrentCurrencyLabel;

		public UIButton upgradeButton;
		public UIButton upgradeButtonDesactivated;
		public UIButton freeUpgradeButton;
		public GameObject upgradeButtonFX;
		public GameObject freeUpgradeButtonFX;
		public GameObject buyingCompleteFX;

		public UILabel findAltarLabel;
		public UILabel alreadyUsedLabel;
		public UILabel unlockByAnotherPowerLabel;
		public GameObject lockIcon;

		public Color originalPriceColor = Color.white;
		public Color discountedPriceColor = Color.green;
		public Color currentManaColor = Color.white;
		public Color currentManaPoorColor = Color.red;
	}
}
