/*
 * Builds one serializable shop offer from a row of integers and draws its price at random. Mana
 * prices scale with level, gold rooms scale every price, and all prices are then rounded. The
 * parameterless constructor sets bought to true, while the full constructor starts it false until
 * GetBought is called.
 */
using UnityEngine;

using Pathfinding.Ionic.Zip;
using Rewired;
using Pathfinding.Serialization.JsonFx;
using UnityEngine.UI;
using Pathfinding;
using System;
using LoF;

	[System.Serializable]
    public class ShopItem
    {
		public int id;
		public resourceType priceType;
		public bool isGold;
		public shopAltarItemType type;
		public int qty;
		public int price;
		public bool bought;
		public int relic;

		public ShopItem()
		{
			bought = true;
		}

		/// <summary>
		/// textEntry gives the type at index 0, the quantity at 1 and an inclusive price range at 3
		/// and 4. The steps below run in a fixed order: mana level scaling, then the gold-room
		/// modifier, then rounding.
		/// </summary>
		public ShopItem(int itemID, int[] textEntry, resourceType priceType, bool setGold = false)
		{
			id = itemID;
			this.priceType = priceType;
			isGold = setGold;
			//get stat from TXT
			type = (shopAltarItemType)textEntry[0];
			qty = textEntry[1];
			// Integer Random.Range excludes its maximum, so the +1 makes textEntry[4] itself a
			// possible price.
			price = UnityEngine.Random.Range(textEntry[3],textEntry[4] + 1);

			bought = false;

			//scale price according to level
			if (priceType == resourceType.Mana)
			{
				// The level factor is (levelIndex + 3) / 4 in float math. For example, a price of
				// 20 with multiplier 1 stays 20 at level 1 and becomes 40 at level 5.
				price = Mathf.RoundToInt(price*scr_MiscellaneousManager.Instance.GetManaCostMultiplier()*(scr_GameManager.levelIndex + 3)/4);
			}

			if (scr_GOList.Instance.currentActiveRoom.myConfig.isGold)
			{
				// The cast to int truncates the scaled price, so 30 with a modifier of 0.85 gives
				// 25.
				price = (int)((float)price * scr_GoldCardManager.Instance.priceShopModifier);
			}

			//round off price
			if (priceType != resourceType.Health)
			{
				// Non-health prices round to the nearest multiple of 5, so 23 becomes 25 and 22
				// becomes 20. Health prices are only kept at 1 or more.
				price = Mathf.RoundToInt(price/5f)*5;
			}
			else
			{
				price = Mathf.Max(price,1);
			}

			if (type == shopAltarItemType.Relic)
			{
				relic = scr_PowerInfoManager.instance.relics.ChooseRelicAndTier();
			}	

			if (priceType == resourceType.Karma)
			{
					// Analytics is notified once for each karma-priced offer constructed.
					scr_Analytic.Instance.OfferedKarmaItem();
			}
		}

		public void GetBought()
		{
			bought = true;
		}
    }
