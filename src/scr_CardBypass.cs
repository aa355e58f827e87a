/// <summary>
/// Passes over a face-up card: it greys out and the cards below it open, without entering it.
/// </summary>
public class scr_CardBypass : scr_CardPower
{
	public scr_CardBypass(scr_CardTable cardTable, scr_CardPowerButton button) : base(cardTable, button)
	{
	}

	public override bool TestCardValidity(scr_Card card)
	{
		scr_RoomConfig cfg = card.config;
		return !cfg.faceDown && !cfg.hidden && !cfg.visited && cfg.enterable && !cfg.containBossRune && !cfg.isSkip && !card.isBlockingExit;
	}

	public override void CardSelected(scr_Card card)
	{
		card.GetBypassed();
		base.CardSelected(card);
	}
}
