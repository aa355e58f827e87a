using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using LoF;

/// <summary>
/// Runs the two tutorials. The controls tutorial plays its phases in order: currentPhase is
/// 1-based, and 0 before the first phase and after the last. The cards tutorial follows the steps
/// of the tutorial card table. Each variant says how the controls tutorial starts, when its aggro
/// zones count as completed and where the avatar respawns.
/// </summary>
public abstract class scr_TutorialManager : MonoBehaviour
{
	public static scr_TutorialManager Instance { get; private set; }

	[Header("Controls tutorial")]
	public List<scr_Tutorial_PhaseBase> phases = new List<scr_Tutorial_PhaseBase>();
	public Transform avatarSpawnPoint;
	public Collider phaseCollider;
	public GameObject endPortal;
	public int amountOfMissBeforeWarningPhase4 = 3;

	public int currentPhase { get; set; }

	[System.NonSerialized] public int totalNmesThisPhase;
	[System.NonSerialized] public int amountOfNmesKilledThisPhase;
	[System.NonSerialized] public int amountOfBasicShootedThisPhase;
	[System.NonSerialized] public int amountOfMobilityShootedThisPhase;
	[System.NonSerialized] public int amountOfGlyphShootedThisPhase;
	[System.NonSerialized] public int amountOfFailedGlyphThisPhase;
	[System.NonSerialized] public int amountOfSucceededGlyphThisPhase;

	public bool _AggroZone1_Phase3_Completed { get; set; }
	public bool _AggroZone2_Phase3_Completed { get; set; }
	public bool _AggroZone1_Phase6_Completed { get; set; }
	public bool _AggroZone2_Phase6_Completed { get; set; }

	public scr_AggroCylinder _MyCurrentFirstAggro { get; set; }
	public bool _RespawningAggro { get; private set; }

	[System.NonSerialized] public List<scr_Ragdoll> phase5Ragdoll = new List<scr_Ragdoll>();
	[System.NonSerialized] public List<GameObject> phase5Shield = new List<GameObject>();

	[Header("Cards tutorial")]
	public GameObject lastHitManagerPrefab;
	public int falseClicksBeforeFailsafe = 3;

	public int currentTuto2Step { get; private set; }

	/// <summary>
	/// One flag per step of the tutorial table (12 rooms), set once the step is reached.
	/// </summary>
	public bool[] getTutoRoomCompleted { get; private set; }

	public bool m_IsLastHitTuto { get; set; }
	public bool m_LastHotManagerAlreadySpawn { get; set; }
	public bool m_WentInShop { get; set; }
	public bool firstRoomTutoAlreadyCompleted { get; set; }

	/// <summary>
	/// Ending the last room completes the cards tutorial, which is saved.
	/// </summary>
	public bool lastRoomTutoAlreadyCompleted
	{
		get { return _LastRoomCompleted; }
		set
		{
			_LastRoomCompleted = value;
			if (value)
				scr_SaveManager.instance.SetBool("CardsTutorialCompleted", true, false);
		}
	}

	const string FailsafePanel = "Tutorial_FailSafe_Misclick";

	bool _SkipToCardTuto;
	bool _ControlsStarted;
	bool _LastRoomCompleted;
	List<scr_AggroCylinder> _AggroZones = new List<scr_AggroCylinder>();
	List<float> _TimedInputs = new List<float>();
	string _StepPanel;
	int _FalseClicks;
	bool _FailsafeShown;
	bool _CheckKey;
	bool _HelpButtonHidden;
	bool _ExitTutorialShown;

	void Awake()
	{
		Instance = this;
		getTutoRoomCompleted = new bool[12];
	}

	void Start()
	{
		StartCoroutine(StartCo());
	}

	IEnumerator StartCo()
	{
		if (_SkipToCardTuto)
		{
			StartCardsTutorial();
			yield break;
		}

		scr_PanelManager.Instance.DeletePanel("Background");
		yield return StartCoroutine(StartControlsTutorial());
		StartNextPhase_ControlsPhase();
	}

	void Update()
	{
		if (scr_GameManager.Instance.inTutorial == InTutorialEnum.ControlsTutorial && currentPhase > 0 && currentPhase <= phases.Count)
			phases[currentPhase - 1].UpdatePhase();
	}

	#region Controls tutorial

	protected abstract IEnumerator StartControlsTutorial();

	public abstract void SetAggroCompletedForControlsTutorial(int aggroIndex);

	protected abstract void DestroyCompletedAggroZone(int aggroIndex, scr_AggroCylinder aggroScript);

	protected abstract Vector3 GetRespawnPoint();

	/// <summary>
	/// Shows the background panel while the tutorial (always played as Aeon) loads. The manager
	/// removes it when the controls tutorial starts.
	/// </summary>
	public static IEnumerator PlayAeonBackground()
	{
		scr_PanelManager.Instance.GetOrAddPanel("Background");
		yield return null;
	}

	protected void SpawnAvatar()
	{
		scr_GOList.Instance.GetCurrentAvatarScript().tr.position = avatarSpawnPoint.position;
		scr_GOList.Instance.GetPlayerScript().EnableChar(true);
		scr_GOList.Instance.GetCameraScript().SetForTutorial();
	}

	/// <summary>
	/// Ends the current phase and starts the next one. Once the last phase is over (the last one
	/// may already have set currentPhase back to 0), the controls tutorial ends.
	/// </summary>
	public void StartNextPhase_ControlsPhase()
	{
		bool lastPhase = currentPhase >= phases.Count || (currentPhase == 0 && _ControlsStarted);

		if (currentPhase > 0)
			phases[currentPhase - 1].EndPhase();

		if (lastPhase)
		{
			EndControlsTutorial();
			return;
		}

		_ControlsStarted = true;
		currentPhase++;
		phases[currentPhase - 1].StartPhase();
	}

	/// <summary>
	/// Saves the controls tutorial as completed and goes to the lobby, where the cards tutorial
	/// follows.
	/// </summary>
	void EndControlsTutorial()
	{
		currentPhase = 0;
		scr_SaveManager.instance.SetBool("ControlsTutorialCompleted", true, false);
		scr_GameManager.Instance.inTutorial = InTutorialEnum.CardsTutorial;
		LoF_AudioManager.Instance.Stop_TutorialMusic();
		scr_GameManager.GoToLobbyFromTutorial();
	}

	/// <summary>
	/// Called by each phase as it starts: the phase counters start again from zero and the help
	/// button comes back.
	/// </summary>
	public void OnPhaseStart()
	{
		totalNmesThisPhase = 0;
		amountOfNmesKilledThisPhase = 0;
		amountOfBasicShootedThisPhase = 0;
		amountOfMobilityShootedThisPhase = 0;
		amountOfGlyphShootedThisPhase = 0;
		amountOfFailedGlyphThisPhase = 0;
		amountOfSucceededGlyphThisPhase = 0;
		_TimedInputs.Clear();
		_HelpButtonHidden = false;
		TryRestoreHelpButton();
	}

	/// <summary>
	/// A click too short to shoot during the shooting phase, kept for the phase and logged for
	/// the analytics.
	/// </summary>
	public void AddTimedInput(float duration)
	{
		_TimedInputs.Add(duration);
		Debug.Log("Analytic: tutorial phase " + currentPhase + " short click of " + duration + " s (" + _TimedInputs.Count + " this phase)");
	}

	public void PauseTheTime(bool pause)
	{
		Time.timeScale = pause ? 0f : scr_DevManager.Instance.debugTimeRatio;
	}

	public void SwitchCollider(bool enable)
	{
		phaseCollider.enabled = enable;
	}

	/// <summary>
	/// Shows the hand details of a phase (1-based) and hides the others; 0 hides them all.
	/// </summary>
	public void ActiveHandsFX(int phase)
	{
		List<GameObject> handsFX = GetTutoPanel().handsFX;
		for (int i = 0; i < handsFX.Count; i++)
			handsFX[i].SetActive(i + 1 == phase);
	}

	public void HelpingHands_GlyphFXActivation(bool enable)
	{
		List<GameObject> glyphFX = GetTutoPanel().glyphFX;
		for (int i = 0; i < glyphFX.Count; i++)
			glyphFX[i].SetActive(enable);
	}

	/// <summary>
	/// Creates the phase's aggro zones from its config, one line per zone: the zone's resource
	/// path, then its x and z. The zones left from an earlier try are removed first, and a zone
	/// already completed is destroyed again at once. Zones are numbered from 1 in config order.
	/// </summary>
	public IEnumerator CreateAggroZonesForControlsTutorial(TextAsset nmesConfig)
	{
		_RespawningAggro = true;

		List<scr_AggroCylinder> oldZones = new List<scr_AggroCylinder>(_AggroZones);
		_AggroZones.Clear();
		for (int i = 0; i < oldZones.Count; i++)
		{
			if (oldZones[i])
				oldZones[i].DestroyAggro();
		}
		yield return null;

		string[] lines = nmesConfig.text.Split('\n');
		for (int i = 0; i < lines.Length; i++)
		{
			string[] values = lines[i].Trim().Split(' ');
			if (values.Length < 3)
				continue;

			Vector3 position = new Vector3(float.Parse(values[1], CultureInfo.InvariantCulture), 0f, float.Parse(values[2], CultureInfo.InvariantCulture));
			GameObject zone = (GameObject)Instantiate(Resources.Load(values[0]), position, Quaternion.identity);
			scr_AggroCylinder aggro = zone.GetComponent<scr_AggroCylinder>();
			_AggroZones.Add(aggro);
			TrackAggroZone(_AggroZones.Count, aggro);
			DestroyCompletedAggroZone(_AggroZones.Count, aggro);
			yield return null;
		}

		_MyCurrentFirstAggro = _AggroZones.Count > 0 ? _AggroZones[0] : null;
		_RespawningAggro = false;
	}

	/// <summary>
	/// A zone is completed once it has spawned all its enemies and they are all dead. Deaths of a
	/// zone that has been replaced do not count.
	/// </summary>
	void TrackAggroZone(int aggroIndex, scr_AggroCylinder aggro)
	{
		int alive = 0;
		aggro.nmeSpawned += nme =>
		{
			alive++;
			nme.onDie += (dead, explosive) =>
			{
				alive--;
				if (alive == 0 && aggro.nmeListToSpawn.Count == 0 && _AggroZones.Contains(aggro))
					SetAggroCompletedForControlsTutorial(aggroIndex);
			};
		};
	}

	/// <summary>
	/// The phase fails; after a fade to black the avatar respawns and the phase starts again.
	/// </summary>
	public IEnumerator Tutorial_AvatarDeathInControlsTutorial()
	{
		scr_Tutorial_PhaseBase phase = phases[currentPhase - 1];
		phase.failed = true;

		yield return new WaitForSeconds(1f);
		scr_PanelManager.Instance.EnableBlackScreen(true, 1f);
		yield return new WaitForSeconds(1.2f);

		scr_GOList.Instance.DeleteAllProjectile();
		scr_GOList.Instance.GetCurrentAvatarScript().tr.position = GetRespawnPoint();
		scr_GOList.Instance.GetPlayerScript().EnableChar(true);
		scr_GOList.Instance.GetCurrentAvatarScript().Resurrect();
		phase.ResetPhase();

		scr_PanelManager.Instance.EnableBlackScreen(false, 1f);
	}

	public void HideHelpButton()
	{
		_HelpButtonHidden = true;
		GetTutoPanel().helpButton.SetActive(false);
	}

	public void TryRestoreHelpButton()
	{
		if (!_HelpButtonHidden)
			GetTutoPanel().helpButton.SetActive(true);
	}

	#endregion

	#region Cards tutorial

	/// <summary>
	/// Set right after the manager is created: it then runs the cards tutorial only.
	/// </summary>
	public void SetSkipToCardTuto()
	{
		_SkipToCardTuto = true;
	}

	/// <summary>
	/// The manager lives through the level's scenes. The steps already reached are read back.
	/// </summary>
	void StartCardsTutorial()
	{
		DontDestroyOnLoad(gameObject);
		scr_GameManager.Instance.inTutorial = InTutorialEnum.CardsTutorial;

		string reached = scr_SaveManager.instance.GetString("CardTutorial_CompletedRooms", string.Empty, false);
		string[] steps = reached.Split(',');
		for (int i = 0; i < steps.Length; i++)
		{
			if (steps[i] != string.Empty)
				getTutoRoomCompleted[int.Parse(steps[i])] = true;
		}
	}

	/// <summary>
	/// Entering a card starts its step: the step counts as reached, which is saved, and its panel
	/// is shown.
	/// </summary>
	public void CardTutorial_OnStepStart(int step)
	{
		currentTuto2Step = step;
		getTutoRoomCompleted[step] = true;

		List<string> reached = new List<string>();
		for (int i = 0; i < getTutoRoomCompleted.Length; i++)
		{
			if (getTutoRoomCompleted[i])
				reached.Add(i.ToString());
		}
		scr_SaveManager.instance.SetString("CardTutorial_CompletedRooms", string.Join(",", reached.ToArray()), false);

		_StepPanel = "CardsTutorial_Step" + step;
		scr_PanelManager.Instance.AddPanel(_StepPanel);
	}

	public void DeleteCurrentStepPanel()
	{
		if (_StepPanel == null)
			return;

		scr_PanelManager.Instance.DeletePanel(_StepPanel, true);
		_StepPanel = null;
	}

	/// <summary>
	/// Shows the current step's panel again after a menu covered it.
	/// </summary>
	public void RestoreStepPanel()
	{
		if (_StepPanel != null)
			scr_PanelManager.Instance.GetOrAddPanel(_StepPanel);
	}

	/// <summary>
	/// The talent card's step is over once the player leaves the talent tree by the altar.
	/// </summary>
	public void FinishedTalentCard()
	{
		DeleteCurrentStepPanel();
	}

	public bool CanCountFalseClick()
	{
		return !_FailsafeShown;
	}

	/// <summary>
	/// A click on a card that cannot be entered. Too many of them bring up the misclick help.
	/// </summary>
	public void AddFalseClick()
	{
		_FalseClicks++;
		if (_FalseClicks < falseClicksBeforeFailsafe)
			return;

		_FalseClicks = 0;
		_FailsafeShown = true;
		scr_Analytic.Instance.TutorialFailsafeTrigger("Cards-Misclick");
		scr_PanelManager.Instance.AddPanel(FailsafePanel);
	}

	public void HideFailsafePanels()
	{
		if (!_FailsafeShown)
			return;

		scr_PanelManager.Instance.DeletePanel(FailsafePanel, true);
		_FailsafeShown = false;
	}

	public void PopCardsTutorial_FirstRoomPanel()
	{
		if (!firstRoomTutoAlreadyCompleted)
			scr_PanelManager.Instance.AddPanel("CardsTutorial_FirstRoom");
	}

	public void PopCardsTutorial_BossRoomPanel()
	{
		if (!lastRoomTutoAlreadyCompleted)
			scr_PanelManager.Instance.AddPanel("CardsTutorial_BossRoom");
	}

	/// <summary>
	/// The last-hit room starts its own manager, once per try: a death in the room allows a new
	/// one, which replaces the old.
	/// </summary>
	public void SpawnLastHitManager()
	{
		if (m_LastHotManagerAlreadySpawn)
			return;

		if (scr_LastHit_Tutorial_Manager.Instance != null)
			Destroy(scr_LastHit_Tutorial_Manager.Instance.gameObject);

		m_LastHotManagerAlreadySpawn = true;
		m_IsLastHitTuto = true;
		Instantiate(lastHitManagerPrefab);
	}

	/// <summary>
	/// While checking (after the shop), a key held by the player is pointed out once: the
	/// summon-key panel explains it and the key FX marks it.
	/// </summary>
	public void SetCheckKey(bool check)
	{
		_CheckKey = check;
	}

	public void CheckForKey()
	{
		if (!_CheckKey || scr_ResourceManager.Instance.GetResource(resourceType.Key) <= 0)
			return;

		_CheckKey = false;
		scr_PanelManager.Instance.GetOrAddPanel("Tutorial_SummonKey");
		GetTutoPanel().CreateKeyFX();
	}

	public void ShowExitTutorial()
	{
		_ExitTutorialShown = true;
		GameObject exitTutorial = scr_PanelManager.Instance.GetExitUI("exitTutorial");
		if (exitTutorial)
			exitTutorial.SetActive(true);
	}

	/// <summary>
	/// Shows the exit help again after a menu covered it, while the room's exit is offered.
	/// </summary>
	public void TryRestoreExitPanel()
	{
		scr_PanelLevel panelLevel = scr_PanelManager.Instance.GetPanelLevel();
		if (_ExitTutorialShown && panelLevel != null && !panelLevel.endRoomComponents._ExitUIDesactivated
			&& !scr_GOList.Instance.GetPlayerScript().dontShowExitTutorial)
			ShowExitTutorial();
	}

	#endregion

	scr_PanelTutorial GetTutoPanel()
	{
		return scr_PanelManager.Instance.GetOrAddPanel("Tuto").GetComponent<scr_PanelTutorial>();
	}
}
