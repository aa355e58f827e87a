/*
 * In-game phases, from Lobby at 0 through UpgradeCard at 7.
 */
namespace LoF
{
	public enum inGameState
	{
		Lobby,
		CardTable,
		Room,
		Gym,
        NotInLevel,
        Tutorial,
        VictoryScreen,
        UpgradeCard
	}
}
