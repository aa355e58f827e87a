using LoF;

/// <summary>
/// The Chtulhu modifier: the room fights at the Chtulhu difficulty for a Chtulhu reward.
/// </summary>
public static class scr_ModificatorChtulhu
{
	public static void ConfigureRoomConfig(scr_RoomConfig config)
	{
		config.containModifier = true;
		config.modifierType = modifierTypeEnum.Chtulhu;
		config.modifierReward = scr_ChallengeData.instance.GetReward(modifierTypeEnum.Chtulhu);
		config.combat = scr_ChallengeData.instance.GetCombatDifficulty(modifierTypeEnum.Chtulhu);
	}
}
