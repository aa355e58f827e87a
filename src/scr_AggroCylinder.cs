using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Aggro zone of a room. Its enemies are spawned from their templates, one after another, when the
/// avatar steps into the zone, and the zone is cleared once every spawned enemy is dead.
/// </summary>
public class scr_AggroCylinder : MonoBehaviour
{
	/// <summary>
	/// Zones activated and not cleared yet; reset to 0 when a room starts.
	/// </summary>
	public static int _CurrentActiveAggroAmount;

	public List<scr_NmeMain> nmeTemplates = new List<scr_NmeMain>();
	/// <summary>
	/// Templates not spawned yet.
	/// </summary>
	[NonSerialized]
	public List<scr_NmeMain> nmeListToSpawn = new List<scr_NmeMain>();

	public float delayBetweenSpawns = 0.1f;
	public GameObject cylinderVisual;

	/// <summary>
	/// Zone number reported to the controls tutorial when the zone is cleared.
	/// </summary>
	public int aggroIndex;

	public event Action onActivation;
	public event Action<scr_NmeMain> nmeSpawned;
	/// <summary>
	/// Raised for one spawned enemy picked at random.
	/// </summary>
	public event Action<scr_NmeMain> randomNmeSpawned;

	public bool IsCleared { get; private set; }

	bool _Aggroed;
	List<GameObject> _MyNmes = new List<GameObject>();

	void Awake()
	{
		// Without templates set, the enemies placed in the zone are used, kept switched off until
		// the zone is aggroed.
		if (nmeTemplates.Count == 0)
		{
			nmeTemplates.AddRange(GetComponentsInChildren<scr_NmeMain>(true));
			nmeTemplates.ForEach(nme => nme.gameObject.SetActive(false));
		}
		nmeListToSpawn.AddRange(nmeTemplates);
	}

	void Start()
	{
		scr_OffScreen_Indicator_Manager.Instance.Add(IndicatorsTypeEnum.AggroZone, gameObject);
	}

	void OnTriggerEnter(Collider other)
	{
		if (!_Aggroed && other.CompareTag("Player"))
		{
			StartCoroutine(AggroActivation());
		}
	}

	public bool IsAlreadyAggroed()
	{
		return _Aggroed;
	}

	public IEnumerator AggroActivation()
	{
		if (_Aggroed)
		{
			yield break;
		}
		_Aggroed = true;
		_CurrentActiveAggroAmount++;

		scr_OffScreen_Indicator_Manager.Instance.Remove(IndicatorsTypeEnum.AggroZone, gameObject);
		if (cylinderVisual)
		{
			cylinderVisual.SetActive(false);
		}
		scr_GOList.Instance.GetCurrentAvatarScript().OnAggroActivation();
		if (onActivation != null)
		{
			onActivation();
		}

		int randomIndex = UnityEngine.Random.Range(0, nmeListToSpawn.Count);
		for (int i = 0; nmeListToSpawn.Count > 0; i++)
		{
			scr_NmeMain template = nmeListToSpawn[0];
			nmeListToSpawn.RemoveAt(0);
			SpawnNme(template, i == randomIndex);

			yield return new WaitForSeconds(delayBetweenSpawns);
		}

		// Covers a zone without enemies, or one whose enemies all died while it was spawning.
		CheckCleared();
	}

	void SpawnNme(scr_NmeMain template, bool isRandomPick)
	{
		if (!template)
		{
			return;
		}

		GameObject go = Instantiate(template.gameObject, template.transform.position, template.transform.rotation) as GameObject;
		go.transform.parent = transform.parent;
		scr_NmeMain nme = go.GetComponent<scr_NmeMain>();
		nme.myAggroZone = this;
		AddMeToTheList(go);
		go.SetActive(true);

		if (nmeSpawned != null)
		{
			nmeSpawned(nme);
		}
		if (isRandomPick && randomNmeSpawned != null)
		{
			randomNmeSpawned(nme);
		}
	}

	public void AddMeToTheList(GameObject nme)
	{
		if (!_MyNmes.Contains(nme))
		{
			_MyNmes.Add(nme);
		}
	}

	public void RemoveMeFromList(GameObject nme)
	{
		_MyNmes.Remove(nme);
		CheckCleared();
	}

	void CheckCleared()
	{
		if (IsCleared || !_Aggroed || nmeListToSpawn.Count > 0 || _MyNmes.Count > 0)
		{
			return;
		}

		IsCleared = true;
		_CurrentActiveAggroAmount = Mathf.Max(0, _CurrentActiveAggroAmount - 1);

		if (scr_GameManager.Instance.inTutorial == LoF.InTutorialEnum.ControlsTutorial)
		{
			scr_TutorialManager.Instance.SetAggroCompletedForControlsTutorial(aggroIndex);
		}

		scr_EnemyManager manager = GetComponentInParent<scr_EnemyManager>();
		if (manager)
		{
			manager.CheckForEnd();
		}
	}

	/// <summary>
	/// Removes the zone; an active zone stops counting as active.
	/// </summary>
	public void DestroyAggro()
	{
		if (_Aggroed && !IsCleared)
		{
			_CurrentActiveAggroAmount = Mathf.Max(0, _CurrentActiveAggroAmount - 1);
		}
		if (!_Aggroed)
		{
			scr_OffScreen_Indicator_Manager.Instance.Remove(IndicatorsTypeEnum.AggroZone, gameObject);
		}

		Destroy(gameObject);
	}
}
