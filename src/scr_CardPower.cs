using System.Collections.Generic;

/// <summary>
/// A power used on the card table from its button. By default it lights the cards it can be used
/// on and waits for the player to pick one; the button's charge is spent once it has acted.
/// </summary>
public abstract class scr_CardPower
{
	protected scr_CardTable _CardTable;
	protected scr_CardPowerButton _Button;

	protected scr_CardPower(scr_CardTable cardTable, scr_CardPowerButton button)
	{
		_CardTable = cardTable;
		_Button = button;
	}

	public virtual void StartPower()
	{
		_CardTable.powerOnUse = this;
		_CardTable.HighlightCards();
		_CardTable.displayInfo(Localization.Get("CardPowerInfo_" + _Button.type));
	}

	public virtual void CancelPower()
	{
		_CardTable.EndPower();
		_Button.Cancelled();
	}

	public bool TestPowerUsability(List<scr_Card> cards)
	{
		return cards != null && cards.Exists(TestCardValidity);
	}

	public abstract bool TestCardValidity(scr_Card card);

	/// <summary>
	/// Subclasses act on the card, then call this to close the power and spend the charge.
	/// </summary>
	public virtual void CardSelected(scr_Card card)
	{
		_CardTable.EndPower();
		_Button.Used();
	}

	/// <summary>
	/// A face-up combat card not entered yet, that holds neither the boss rune nor a challenge.
	/// </summary>
	protected static bool IsOpenCombatCard(scr_Card card)
	{
		scr_RoomConfig cfg = card.config;
		return !cfg.faceDown && !cfg.hidden && !cfg.visited && cfg.enterable && cfg.roomType == LoF.roomTypeEnum.Combat
			&& !cfg.containBossRune && !cfg.containChallenge && !card.isBlockingExit;
	}
}
