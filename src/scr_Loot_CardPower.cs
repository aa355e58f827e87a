using LoF;

/// <summary>
/// Gives a charge of its card power (or the random effect, played back on the table).
/// </summary>
public class scr_Loot_CardPower : scr_Loot
{
	public cardPower type;

	public void SetType(cardPower newType)
	{
		type = newType;
		switch (type)
		{
			case cardPower.BypassCard:
				lootType = lootType.CardPowerBypass;
				break;
			case cardPower.BossRuneRevealer:
				lootType = lootType.CardPowerRuneRevealer;
				break;
			case cardPower.Compass:
				lootType = lootType.CardPowerCompass;
				break;
			default:
				lootType = lootType.CardPowerRandom;
				break;
		}
	}

	protected override void OnLoot()
	{
		scr_CardPowerManager.instance.AddPower(type);
	}
}
