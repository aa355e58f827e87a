// Placeholders for types owned by other workers, only the members own-c calls. Deleted at merge.
using System.Collections.Generic;
using UnityEngine;

public class scr_GOList : MonoBehaviour
{
	public static scr_GOList Instance;
	public List<scr_Room> rooms = new List<scr_Room>();
	public scr_Room currentActiveRoom;
	public List<scr_NmeMain> nmes = new List<scr_NmeMain>();
	public scr_Avatar GetCurrentAvatarScript() { return null; }
}

public class scr_ResourceManager : MonoBehaviour
{
	public static scr_ResourceManager Instance;
	public scr_Level currentLevel;
	public void SetResourceChanges(LoF.resourceType type, int amount, Vector2 position = default(Vector2), bool useFloating = true) { }
	public int GetResource(LoF.resourceType type) { return 0; }
}

public class scr_DevManager : MonoBehaviour
{
	public static scr_DevManager Instance;
	public bool useSpecificRoom;
	public string roomForTest;
	public string configForRoomForTest;
}

namespace LoF
{
	public static class scr_WorkManager
	{
		public static int WeightedProbability(int[] tickets) { return 0; }
		public static int WeightedProbability(List<int[]> table, int ticketColumn) { return 0; }
	}
}

public class scr_EnemyManager : MonoBehaviour
{
}

public class scr_AggroCylinder : MonoBehaviour
{
	public bool IsCleared { get; private set; }
}

public class scr_RelicManager
{
	public List<scr_Relic> GetAllPower() { return new List<scr_Relic>(); }
	public void SetActive(scr_Relic relic, bool active, int tier) { }
}

public class scr_Relic
{
	public int GetUniqueId(int tier) { return 0; }
}
