/*
 * Singleton that owns the off-screen markers. It keeps a pool of scr_OffScreen_Indicator objects
 * and forwards update, combat, show, hide and reset calls to one sub-manager per indicator type.
 * It also holds the screen-scaled limits that the markers read each frame. Add and Remove route a
 * target to the sub-manager for its type. Thief stealing and necromancer raising states are stored
 * per object, so markers assigned later can show them.
 */
using LoF;
using UnityEngine;
using System.Collections.Generic;

public class scr_OffScreen_Indicator_Manager : MonoBehaviour
{
    public GameObject indicatorContainer;
    public GameObject indicatorPrefab;
	public List<scr_OffScreen_Indicator_SubManager> itemToDisplay;
	/// <summary>
	/// Built in Awake from itemToDisplay, with one entry per type.
	/// </summary>
	private Dictionary<IndicatorsTypeEnum, scr_OffScreen_Indicator_SubManager> _IndicatorSubManagers = new Dictionary<IndicatorsTypeEnum, scr_OffScreen_Indicator_SubManager>();
	public float sizeRatio = 0.75f;
	public int refreshListFrameRate = 15;

	public float closeViewRim = 600;
	private float _CloseViewDist;
	public float closeViewDistance = 896;
	public float farViewRim = 700;
	private float _FarViewDist;
	public float farViewDistance = 1792;
	public Vector3 cameraOffset;

    public float xDistance = 1024;
	private float _XDistance;
    public float yDistance = 768;
	private float _YDistance;

	private List<scr_OffScreen_Indicator> _FreeIndicators;

	//Fx
	public Dictionary<GameObject, bool> _NecroRaising = new Dictionary<GameObject, bool>();
	public Dictionary<GameObject, bool> _ThiefStealing = new Dictionary<GameObject, bool>();

	private static scr_OffScreen_Indicator_Manager _instance;

	public static scr_OffScreen_Indicator_Manager Instance { get { return _instance; } }

	/// <summary>
	/// Squared distances and 1 / (far² - close²) are cached, so markers compare and interpolate
	/// without a square root or a division each frame.
	/// </summary>
	public float CloseViewDistSqr { get; set; }
	public float FarViewDistSqr { get; set; }
	public float ViewDiffSqrReverse { get; set; }


	void Awake()
	{
		if (scr_GOList.Instance == null)
		{
			// Until scr_GOList exists, Awake re-schedules itself with Invoke and does nothing
			// else, since InitScreen reads its game camera.
			Invoke("Awake", 0f);
			return;
		}

		// A second manager destroys itself, leaving the first, which persists across scene loads.
		if (_instance != null)
		{
			Destroy(gameObject);
			return;
		}

		InitScreen ();
		_instance = this;
		DontDestroyOnLoad(gameObject);

		_IndicatorSubManagers = new Dictionary<IndicatorsTypeEnum, scr_OffScreen_Indicator_SubManager> ();
		for(var i=0; i<itemToDisplay.Count; i++)
			_IndicatorSubManagers.Add (itemToDisplay[i].type, itemToDisplay [i]);

		_FreeIndicators = new List<scr_OffScreen_Indicator> ();
		// Eight markers are created up front; GetFreeIndicator makes more when the pool runs dry.
		for (int i = 0; i < 8; i++)
			_FreeIndicators.Add (CreateIndicator ());

		// The manager starts inactive, so FixedUpdate does not tick the sub-managers until
		// something enables it.
		gameObject.SetActive (false);
	}

	public void InitScreen ()
	{
		// Limits are scaled by the actual screen width over the reference width; at a ratio of
		// 0.5, xDistance 1024 becomes 512.
		float size = Screen.width / Utils.nguiScreen.x;
		_XDistance = xDistance * size;
		_YDistance = yDistance * size;
		_FarViewDist = farViewDistance * size;
		_CloseViewDist = closeViewDistance * size;

		FarViewDistSqr = _FarViewDist * _FarViewDist;
		CloseViewDistSqr = _CloseViewDist * _CloseViewDist;
		// The far and close distances must differ, or this divides by zero.
		ViewDiffSqrReverse = 1.0f / (FarViewDistSqr - CloseViewDistSqr);

		// The offset is 17 units along the camera's forward direction.
		cameraOffset = scr_GOList.Instance.GetGameCamera().transform.forward * 17;
	}

	public bool IsOutside(float posX, float posY)
	{
		// Coordinates are relative to the screen centre; a position beyond the half-extent on
		// either axis counts as outside.
		return Mathf.Abs (posX) > _XDistance || Mathf.Abs (posY) > _YDistance;
	}

	void FixedUpdate()
	{
		for (int i = 0; i < itemToDisplay.Count; i++) 
			itemToDisplay[i].Update ();
	}

	public void StartCombat ()
	{
		for (int i = 0; i < itemToDisplay.Count; i++) 
			itemToDisplay [i].StartCombat ();
	}

	public void ShowAll()
	{
		for (int i = 0; i < itemToDisplay.Count; i++) 
			itemToDisplay [i].Show ();
	}

	public void HideAll()
	{
		for (int i = 0; i < itemToDisplay.Count; i++) 
			itemToDisplay [i].Hide ();	
	}

	public void Reset()
	{
		for (int i = 0; i < itemToDisplay.Count; i++) 
			itemToDisplay [i].Reset ();	
	}

	public void Add(IndicatorsTypeEnum type, GameObject toFollow)
	{
		if (toFollow == null)
			return;

		_IndicatorSubManagers[type].Add (toFollow);
	}

	public void Remove(IndicatorsTypeEnum type, GameObject toFollow)
	{
		if (toFollow == null)
			return;

		_IndicatorSubManagers[type].Remove (toFollow);
	}

	public void SetStolen(bool active, GameObject thief)
	{
		scr_OffScreen_Indicator ind = null;
		// yup yup i can hardcode it, i'm that kind of guy
		ind = itemToDisplay [0].GetIndicatorForObject (thief);

		if (ind != null)
			ind.SetStolen(active);

		// The state is recorded even when no marker exists yet, so a marker assigned to the thief
		// later picks it up in SetTarget.
		if (_ThiefStealing.ContainsKey(thief))
			_ThiefStealing [thief] = active; 
		else
			_ThiefStealing.Add (thief, active);
	}
	
	public void SetRaising(bool active, GameObject necro)
	{
		// probably a waste of perf to search through all th indicators for a single result
		scr_OffScreen_Indicator ind = null;
		ind = itemToDisplay[0].GetIndicatorForObject(necro);
		
		if (ind != null)
			ind.SetRaising(active);

		// Recorded per object for the same reason as in SetStolen.
		if (_NecroRaising.ContainsKey (necro))
			_NecroRaising [necro] = active;
		else
			_NecroRaising.Add (necro, active);
	}

	private scr_OffScreen_Indicator CreateIndicator()
	{
		GameObject go = Instantiate(indicatorPrefab) as GameObject;
		go.name = indicatorPrefab.name + " " +_FreeIndicators.Count;
		go.transform.parent = indicatorContainer.transform;
		// New markers are parked out of view under the container; the scale set here is replaced
		// by sizeRatio below.
		go.transform.localPosition = new Vector3(-100,-100,-100);
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;

		scr_OffScreen_Indicator ind = go.GetComponent<scr_OffScreen_Indicator> ();
        ind.transform.transform.localScale = new Vector3(sizeRatio, sizeRatio, sizeRatio);

		return ind;
	}

	public scr_OffScreen_Indicator GetFreeIndicator ()
	{
		if (_FreeIndicators.Count > 0)
		{
			// Takes from the front of the pool; an empty pool grows by creating a marker.
			scr_OffScreen_Indicator ind = _FreeIndicators [0];
			_FreeIndicators.RemoveAt (0);
			return ind;
		}
		return CreateIndicator ();
	}

	public void FreeIndicator (scr_OffScreen_Indicator indicator)
	{
		// Hides the marker and returns it to the pool. The list does not check for duplicates, so
		// each marker should be freed only once.
		indicator.Free ();
		_FreeIndicators.Add (indicator);
	}
}
