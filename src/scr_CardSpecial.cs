/// <summary>
/// Turns a face-up combat card into an open mystery card; its room is rebuilt.
/// </summary>
public class scr_CardSpecial : scr_CardPower
{
	public scr_CardSpecial(scr_CardTable cardTable, scr_CardPowerButton button) : base(cardTable, button)
	{
	}

	public override bool TestCardValidity(scr_Card card)
	{
		return IsOpenCombatCard(card);
	}

	public override void CardSelected(scr_Card card)
	{
		card.config.ConfigureMystery(false, -1);
		_CardTable.ReplaceRoom(card.config);
		card.ResetCard();
		card.StartChangedFX(true, 0f);
		base.CardSelected(card);
	}
}
