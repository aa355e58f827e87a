using System.Collections.Generic;
using LoF;
using UnityEngine;

/// <summary>
/// Builds the room objects of the level from the card configs. A room is the prefab
/// "Rooms/&lt;template&gt;" for combat rooms and "Rooms/&lt;special&gt;" for the others; without a
/// prefab a bare room is built with what the level reads from it.
/// </summary>
public class scr_RoomGenerator
{
	/// <summary>
	/// Card rooms sit 150 apart along x, carpet cards (ids 1000 and up) along z as the table places
	/// them, so no two rooms overlap.
	/// </summary>
	public void Init(List<scr_RoomConfig> configs)
	{
		scr_DevManager dev = scr_DevManager.Instance;
		foreach (scr_RoomConfig cfg in configs)
		{
			if (dev.useSpecificRoom && cfg.roomType == roomTypeEnum.Combat)
			{
				cfg.roomTemplateIndex = dev.roomForTest;
				cfg.nmeConfig = dev.configForRoomForTest;
			}
			CreateRoom(cfg, cfg.roomID >= 1000 ? new Vector3(0, 0, 150 * (cfg.roomID - 999)) : new Vector3(150 * (cfg.roomID + 1), 0, 0));
		}
	}

	/// <summary>
	/// The room is registered in the GO list and left inactive unless active is set; the level
	/// activates it when its card is entered.
	/// </summary>
	public void CreateRoom(scr_RoomConfig cfg, Vector3 pos, bool active = false)
	{
		string prefabName = cfg.roomType == roomTypeEnum.Combat ? cfg.roomTemplateIndex : cfg.special.ToString();
		GameObject prefab = Resources.Load("Rooms/" + prefabName) as GameObject;
		GameObject roomGO = prefab ? Object.Instantiate(prefab, pos, Quaternion.identity) as GameObject : new GameObject();
		roomGO.name = "Room_" + cfg.roomID;
		roomGO.transform.position = pos;

		scr_Room room = roomGO.GetComponent<scr_Room>();
		if (!room)
		{
			room = roomGO.AddComponent<scr_Room>();
		}
		if (!room.nmeManager)
		{
			room.nmeManager = roomGO.AddComponent<scr_EnemyManager>();
		}
		if (!roomGO.GetComponentInChildren<wrp_SpawnPoint>(true))
		{
			GameObject spawnPoint = new GameObject("SpawnPoint");
			spawnPoint.AddComponent<wrp_SpawnPoint>();
			spawnPoint.transform.parent = roomGO.transform;
			spawnPoint.transform.localPosition = Vector3.zero;
		}
		room.myConfig = cfg;
		room.myRoomIndex = cfg.roomID;

		scr_GOList.Instance.rooms.Add(room);
		roomGO.SetActive(active);
	}
}
