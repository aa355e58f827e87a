// Placeholders for types owned by other workers (deleted at merge).
using UnityEngine;

public class scr_Room : MonoBehaviour { public scr_RoomConfig myConfig; }
public class scr_RoomConfig { public int roomID; }
public class scr_EnemyManager : MonoBehaviour { }
namespace LoF
{
	public class deadPoint
	{
		public bool canBeGrabbed() { return true; }
		public GameObject GetGameObject() { return null; }
	}
}
