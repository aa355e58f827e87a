using System.Collections.Generic;
using UnityEngine;
using LoF;

/// <summary>
/// Where the game finds its live objects: the avatars, the cameras, the rooms of the level, the
/// enemies, projectiles, baits and dead bodies. Scene objects not set in the inspector are looked
/// up by name or type the first time they are asked for.
/// </summary>
public class scr_GOList : MonoBehaviour
{
	private static scr_GOList _instance;
	public static scr_GOList Instance { get { return _instance; } }

	public GameObject uiCamera2d;
	public GameObject uiCamera3d;
	public GameObject uiCamera3dFX;
	public GameObject cinematicCamera;
	public GameObject astar;

	/// <summary>
	/// The level's rooms; the room generator adds each room it builds.
	/// </summary>
	public List<scr_Room> rooms = new List<scr_Room>();
	public scr_Room currentActiveRoom;

	public List<scr_NmeMain> nmes = new List<scr_NmeMain>();
	public List<deadPoint> deadList = new List<deadPoint>();

	List<GameObject> _Projectiles = new List<GameObject>();
	List<GameObject> _Destructibles = new List<GameObject>();
	List<GameObject> _Explosives = new List<GameObject>();
	List<GameObject> _Baits = new List<GameObject>();
	Dictionary<string, GameObject> _Controllers = new Dictionary<string, GameObject>();
	GameObject _Lifebar;

	public CharacterEnum currentCharacter { get; set; }

	Dictionary<CharacterEnum, scr_Avatar> _AvatarScripts;
	/// <summary>
	/// The four avatars, made by the player script on first use.
	/// </summary>
	public Dictionary<CharacterEnum, scr_Avatar> avatarScripts {
		get {
			if (_AvatarScripts == null)
				GetPlayerScript().InitAvatar(out _AvatarScripts);
			return _AvatarScripts;
		}
	}

	public scr_Player playerScript { get { return scr_Player.Instance; } }

	scr_CameraScript _CameraScript;
	public scr_CameraScript cameraScript {
		get {
			if (_CameraScript == null)
				_CameraScript = FindObjectOfType<scr_CameraScript>();
			return _CameraScript;
		}
	}

	void Awake()
	{
		if (_instance != null)
		{
			Destroy(gameObject);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// The cameras not set in the inspector are found by name once the scene is up.
	/// </summary>
	void Start()
	{
		if (uiCamera2d == null) uiCamera2d = GameObject.Find("UICamera2D");
		if (uiCamera3d == null) uiCamera3d = GameObject.Find("UICamera3D");
		if (uiCamera3dFX == null) uiCamera3dFX = GameObject.Find("UICamera3DFX");
		if (cinematicCamera == null) cinematicCamera = GameObject.Find("CinematicCamera");
	}

	#region avatar and player
	public scr_Avatar GetCurrentAvatarScript()
	{
		return avatarScripts[currentCharacter];
	}

	public GameObject GetCurrentAvatar()
	{
		return GetCurrentAvatarScript().gameObject;
	}

	/// <summary>
	/// The new avatar takes the old one's place: shown if the old one was shown.
	/// </summary>
	public void SetAvatar(CharacterEnum character)
	{
		GameObject previous = GetCurrentAvatar();
		bool shown = previous.activeSelf;
		currentCharacter = character;
		if (GetCurrentAvatar() == previous)
			return;

		GetCurrentAvatar().transform.position = previous.transform.position;
		previous.SetActive(false);
		GetCurrentAvatar().SetActive(shown);
	}

	public scr_Player GetPlayerScript()
	{
		return playerScript;
	}

	public void SetLifebar(GameObject lifebar)
	{
		_Lifebar = lifebar;
	}
	#endregion

	#region cameras and scene objects
	public scr_CameraScript GetCameraScript()
	{
		return cameraScript;
	}

	public GameObject GetGameCamera()
	{
		return cameraScript.gameObject;
	}

	/// <summary>
	/// A HUD controller by name ("LeftController", "RightController"), found once while shown.
	/// </summary>
	public GameObject GetController(string controllerName)
	{
		GameObject controller;
		if (!_Controllers.TryGetValue(controllerName, out controller) || controller == null)
		{
			controller = GameObject.Find(controllerName);
			_Controllers[controllerName] = controller;
		}
		return controller;
	}

	public GameObject GetLobby()
	{
		scr_LobbyManager lobby = FindObjectOfType<scr_LobbyManager>();
		return lobby != null ? lobby.gameObject : null;
	}
	#endregion

	#region rooms
	public scr_Room GetRoomScript(int roomID)
	{
		return rooms.Find(room => room != null && room.myConfig.roomID == roomID);
	}

	public GameObject GetRoom(int roomID)
	{
		scr_Room room = GetRoomScript(roomID);
		return room != null ? room.gameObject : null;
	}

	public scr_Room GetCurrentRoomScript()
	{
		return currentActiveRoom;
	}

	public GameObject GetCurrentRoom()
	{
		return currentActiveRoom != null ? currentActiveRoom.gameObject : null;
	}

	public scr_EnemyManager GetCurrentRoomEnemyManager()
	{
		return currentActiveRoom != null ? currentActiveRoom.GetComponentInChildren<scr_EnemyManager>(true) : null;
	}

	/// <summary>
	/// Shows the room and hides every other room of the level.
	/// </summary>
	public void ActivateRoom(int roomID)
	{
		foreach (scr_Room room in rooms)
			if (room != null)
				room.gameObject.SetActive(room.myConfig.roomID == roomID);
	}

	public void DeleteRoom(int roomID)
	{
		DeleteRoom(GetRoom(roomID));
	}

	public void DeleteRoom(GameObject room)
	{
		if (room == null)
			return;
		scr_Room script = room.GetComponent<scr_Room>();
		rooms.Remove(script);
		if (currentActiveRoom == script)
			currentActiveRoom = null;
		Destroy(room);
	}

	/// <summary>
	/// Forgets the level that ends: its rooms are destroyed and every list is emptied.
	/// </summary>
	public void RenewGOList()
	{
		foreach (scr_Room room in rooms)
			if (room != null)
				Destroy(room.gameObject);
		rooms.Clear();
		currentActiveRoom = null;

		DeleteAllProjectile();
		ClearRagdolls();
		nmes.Clear();
		_Destructibles.Clear();
		_Explosives.Clear();
		_Baits.Clear();
	}
	#endregion

	#region enemies and dead bodies
	public void AddNmeToList(scr_NmeMain nme)
	{
		if (!nmes.Contains(nme))
			nmes.Add(nme);
	}

	public void DeleteNmeFromList(scr_NmeMain nme)
	{
		nmes.Remove(nme);
	}

	/// <summary>
	/// The live enemies within radius of the position, on the ground plane.
	/// </summary>
	public List<scr_NmeMain> GetNmesWithinRadius(Vector3 position, float radius, scr_NmeMain except = null)
	{
		return nmes.FindAll(nme => nme != null && nme != except && !nme.Dead
			&& (nme.tr.position - position).XZSqrMagnitude() <= radius * radius);
	}

	/// <summary>
	/// Destroys the dead bodies left for resurrection and empties their list.
	/// </summary>
	public void ClearRagdolls()
	{
		foreach (deadPoint dead in deadList)
		{
			GameObject body = dead.GetGameObject();
			if (body != null)
				Destroy(body);
		}
		deadList.Clear();
	}
	#endregion

	#region baits
	public void SetBait(GameObject bait)
	{
		if (!_Baits.Contains(bait))
			_Baits.Add(bait);
	}

	public void DeleteBait(GameObject bait)
	{
		_Baits.Remove(bait);
	}

	/// <summary>
	/// The latest bait still shown, or null.
	/// </summary>
	public GameObject GetBait()
	{
		_Baits.RemoveAll(bait => bait == null);
		for (int i = _Baits.Count - 1; i >= 0; i--)
			if (_Baits[i].activeInHierarchy)
				return _Baits[i];
		return null;
	}

	/// <summary>
	/// What enemies go for: the bait closest to the position, else the avatar.
	/// </summary>
	public GameObject GetAvatarOrBait(Vector3 position)
	{
		GameObject closest = null;
		foreach (GameObject bait in _Baits)
			if (bait != null && bait.activeInHierarchy && (closest == null
				|| (bait.transform.position - position).sqrMagnitude < (closest.transform.position - position).sqrMagnitude))
				closest = bait;
		return closest != null ? closest : GetCurrentAvatar();
	}
	#endregion

	#region projectiles and destructibles
	public void AddProjectileToList(GameObject projectile)
	{
		if (!_Projectiles.Contains(projectile))
			_Projectiles.Add(projectile);
	}

	public void DeleteProjectileFromList(GameObject projectile)
	{
		_Projectiles.Remove(projectile);
	}

	/// <summary>
	/// Every projectile flying is destroyed the way it is when it hits (back to its pool).
	/// </summary>
	public void DeleteAllProjectile()
	{
		foreach (GameObject projectile in _Projectiles.ToArray())
			if (projectile != null)
				projectile.SendMessage("GetDestroyed", SendMessageOptions.DontRequireReceiver);
		_Projectiles.Clear();
	}

	public List<GameObject> GetProjectilesWithinRadius(Vector3 position, float radius)
	{
		return _Projectiles.FindAll(projectile => projectile != null && projectile.activeInHierarchy
			&& (projectile.transform.position - position).sqrMagnitude <= radius * radius);
	}

	public void AddDestructibleToList(GameObject destructible)
	{
		_Destructibles.Add(destructible);
	}

	public void DeleteDestructibleFromList(GameObject destructible)
	{
		_Destructibles.Remove(destructible);
	}

	public void AddExplosiveToList(GameObject explosive)
	{
		_Explosives.Add(explosive);
	}

	public void DeleteExplosiveFromList(GameObject explosive)
	{
		_Explosives.Remove(explosive);
	}
	#endregion
}
