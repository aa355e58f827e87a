/*
 * Holds one serializable sacrificial-altar offer: an id, a type, a price and, for glyph offers, a
 * relic id. The constructor lowers the price when the rasimovEasySacrifice passive is active and,
 * for glyphs, picks a relic capped at the tier the current level and difficulty allow.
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
    public class SacrificialItem
    {
		[HideInInspector]
		public int id;
		public sacrificialItemType type;
		public int price;
		public int relic;

		public SacrificialItem()
		{

		}

		public SacrificialItem(int itemID, sacrificialItemType newType, int newPrice)
		{
			id = itemID;
			type = newType;
			price = newPrice;

			if (scr_PowerInfoManager.instance.passive.rasimovEasySacrifice.IsActive)
			{
				price -= scr_PowerInfoManager.instance.passive.rasimovEasySacrifice.sacrificialAltarDiscount;
			}

			if (type == sacrificialItemType.Glyph)
			{
				// levelIndex is treated as 1-based here, so level 1 reads affectedLevels[0].
				// Hardcore mode uses glyphTierHard, and every other difficulty uses
				// glyphTierNormal.
				int maxTier = (scr_GameManager.Instance.difficulty == Difficulty.HardcoreMode) ? scr_OtherCardManager.Instance.affectedLevels[scr_GameManager.levelIndex - 1].glyphTierHard : scr_OtherCardManager.Instance.affectedLevels[scr_GameManager.levelIndex - 1].glyphTierNormal;
				relic = scr_PowerInfoManager.instance.relics.ChooseRelicID(maxTier);	
			}	
		}
    }
