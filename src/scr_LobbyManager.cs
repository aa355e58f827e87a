using UnityEngine;

/// <summary>
/// The lobby scene's tables: entering one plays its camera move to the table, which goes on to
/// the next tower; a table with no camera move goes there at once.
/// </summary>
public class scr_LobbyManager : MonoBehaviour
{
	public scr_CameraEvent[] tableEvents = new scr_CameraEvent[0];

	public void EnterTable(int table)
	{
		if (table < tableEvents.Length && tableEvents[table] != null)
			tableEvents[table].StartCamEvent();
		else
			scr_Lobby.GoToNextTower();
	}
}
