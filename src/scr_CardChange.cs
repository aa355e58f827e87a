/*
 * Offers an easier and a harder copy of a picked combat card and applies the one chosen.
 * CardSelected stores the target and places up to two variant cards beside it. VariantSelected
 * copies the chosen variant's combat and reward onto the target, rebuilds its room, destroys the
 * variants and spends the charge. CancelPower also destroys the variants; _Target and _Variants
 * carry the state between these calls.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Changes the difficulty of a face-up combat card: the picked card is flanked by an easier and a
/// harder variant, each with its own reward, and the variant picked replaces it.
/// </summary>
public class scr_CardChange : scr_CardPower
{
	const float VARIANT_OFFSET = 90f;

	scr_Card _Target;
	List<scr_Card> _Variants = new List<scr_Card>();

	public scr_CardChange(scr_CardTable cardTable, scr_CardPowerButton button) : base(cardTable, button)
	{
	}

	public override bool TestCardValidity(scr_Card card)
	{
		return IsOpenCombatCard(card);
	}

	public override void CardSelected(scr_Card card)
	{
		_Target = card;
		_CardTable.StopHighlights();
		for (int step = -1; step <= 1; step += 2)
		{
			int difficulty = (int)card.config.combat + step;
			// Difficulty stays within 0 to 2, so an end card gets one variant: combat 0 yields
			// only difficulty 1.
			if (difficulty < 0 || difficulty > 2)
			{
				continue;
			}
			scr_RoomConfig cfg = new scr_RoomConfig(card.config.roomID);
			cfg.SetColorType(card.config.oldColorType);
			cfg.SetRoomDifficulty(difficulty);
			scr_Card variant = _CardTable.CreateCard(cfg, card.tr.parent);
			variant.isVariant = true;
			variant.Unlock(true);
			// Step -1 puts the easier variant 90 to the left and step +1 the harder one 90 to the
			// right, both 20 forward on z.
			variant.tr.localPosition = card.tr.localPosition + new Vector3(step * VARIANT_OFFSET, 0, -20f);
			_Variants.Add(variant);
		}
	}

	public void VariantSelected(scr_RoomConfig cfg)
	{
		// Read before the next line overwrites combat; afterwards the two values would be equal
		// and harder always false.
		bool harder = cfg.combat > _Target.config.combat;
		_Target.config.combat = cfg.combat;
		_Target.config.reward = cfg.reward;
		_CardTable.ReplaceRoom(_Target.config);
		ClearVariants();
		_Target.ResetCard();
		_Target.ActiveFxFor(1f, harder ? _Target.difficultyUpFX : _Target.difficultyDownFX);
		_Target.StartChangedFX(!harder, 0f);
		// Calls the base to end the power and spend the charge, not this class's override, which
		// would build new variants.
		base.CardSelected(_Target);
	}

	public override void CancelPower()
	{
		ClearVariants();
		base.CancelPower();
	}

	void ClearVariants()
	{
		foreach (scr_Card variant in _Variants)
		{
			Object.Destroy(variant.gameObject);
		}
		_Variants.Clear();
	}
}
