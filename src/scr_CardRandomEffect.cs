using UnityEngine;

/// <summary>
/// The random card power, played when the table comes back: it reveals every card, shows the boss
/// rune card or adds an extra card.
/// </summary>
public class scr_CardRandomEffect
{
	public void StartPower(scr_CardTable cardTable)
	{
		switch (Random.Range(0, 3))
		{
			case 0:
				cardTable.ForceAllCardTranslucent(0.1f);
				break;
			case 1:
				cardTable.ShowBossRune();
				break;
			default:
				cardTable.AddExtraCard((LoF.extraCardType)Random.Range(0, 3));
				break;
		}
	}
}
