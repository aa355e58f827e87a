using UnityEngine;

/// <summary>
/// The buy button of an altar page: it shows the item of the altar the player stands on, with its
/// price, and buys it.
/// </summary>
public class scr_AltarShopButton : MonoBehaviour
{
	public UILabel nameLabel;
	public UILabel priceLabel;
	public UISprite priceSprite;

	private scr_ShopAltar _Altar;

	public void Show(scr_ShopAltar altar)
	{
		_Altar = altar;
		nameLabel.text = Localization.Get("ShopItem_" + altar.item.type) + (altar.item.qty > 1 ? " x" + altar.item.qty : string.Empty);
		priceLabel.text = altar.item.price.ToString();
		priceSprite.spriteName = "Price_" + altar.priceType;
	}

	void OnClick()
	{
		if (scr_PanelManager.Instance.LockButtons())
			OverrideClick();
	}

	/// <summary>
	/// The click without the button lock, for scripted purchases.
	/// </summary>
	public void OverrideClick()
	{
		if (_Altar == null || !_Altar.Buy())
		{
			LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.invalidTarget, false);
			return;
		}
		LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuSpecialButtonClick, false);
	}
}
