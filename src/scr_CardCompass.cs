/// <summary>
/// Shows a way to the boss rune card: the cards of a playable path to it become see-through. It
/// acts as soon as it is confirmed.
/// </summary>
public class scr_CardCompass : scr_CardPower
{
	public scr_CardCompass(scr_CardTable cardTable, scr_CardPowerButton button) : base(cardTable, button)
	{
	}

	public override bool TestCardValidity(scr_Card card)
	{
		return card.config.containBossRune && card.config.faceDown;
	}

	public override void StartPower()
	{
		_CardTable.SetCriticalCards();
		foreach (scr_Card card in _CardTable.cards)
		{
			if (card.critical && card.config.faceDown)
			{
				card.ActiveFxFor(1f, card.seeThroughFX);
				card.ForceTranslucent();
			}
		}
		_Button.Used();
	}
}
