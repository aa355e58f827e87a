/// <summary>
/// Shows the boss rune card; it acts as soon as it is confirmed.
/// </summary>
public class scr_CardBossRuneRevealer : scr_CardPower
{
	public scr_CardBossRuneRevealer(scr_CardTable cardTable, scr_CardPowerButton button) : base(cardTable, button)
	{
	}

	public override bool TestCardValidity(scr_Card card)
	{
		return card.config.containBossRune && card.config.faceDown && !card.overrideShowBossRune;
	}

	public override void StartPower()
	{
		_CardTable.ShowBossRune();
		_Button.Used();
	}
}
