/*
 * Offers tester entry points, among them a fixed test-level setup, a benchmark graph panel and a
 * scripted walkthrough of a full run that advances on a Next button. Separately, Update watches
 * the current room, and each time a room becomes active StartCounter records per-frame durations
 * into one of four static lists chosen by room ID. The benchmark panel draws these lists, and a
 * label shows the running frame rate. The static scriptedSequenceActive flag links the two parts:
 * while the walkthrough runs, it forces the default list and quality level 0.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;

public class scr_Panel_TesterTitleScreen : MonoBehaviour {
	public GameObject background;
	public GameObject titleScreen;
	public GameObject scriptedScreen;
	public GameObject nextButton;
	public GameObject	frameCounter;
	public UILabel	frameCounterLabel;

	/// <summary>
	/// Room activity seen in the previous frame; Update compares it with the current value to catch
	/// the moment a room appears or disappears.
	/// </summary>
	private bool _RoomActive;

	public void Awake() {
		background.SetActive(true);
		titleScreen.SetActive(true);
		scriptedScreen.SetActive(false);
		// The flag is static, so it is reset here whenever this screen wakes; StartCounter reads
		// it to choose which list to fill.
		scriptedSequenceActive = false;
	}

	// frame counter in secondes
	public List<float> visibleList = new List<float>();

	#region statics
	/// <summary>
	/// Per-frame durations in seconds for each tested room, filled by StartCounter and drawn by the
	/// benchmark panel; being static, they are shared by every instance.
	/// </summary>
	public static List<float> listLvl1NoShadow = new List<float>();
	public static List<float> listLvl3NoShadow = new List<float>();
	public static List<float> listLvl3Shadow = new List<float>();
	public static List<float> listLvl6 = new List<float>();
	#endregion

	public void Update() {
		bool wasRoomActive = _RoomActive;
		// A destroyed or missing room compares as false, so it counts as inactive.
		_RoomActive = scr_GOList.Instance.GetCurrentRoom() && scr_GOList.Instance.GetCurrentRoom().activeInHierarchy;
		if (!wasRoomActive && _RoomActive) {
			StartCoroutine(StartCounter());
		} else if (wasRoomActive && !_RoomActive) {
			scr_GOList.Instance.cameraScript.SetSpecialLight(false);
		}

		if (Input.GetKeyDown(KeyCode.RightArrow)) {
			LogList(listLvl1NoShadow);
			LogList(listLvl3NoShadow);
			LogList(listLvl3Shadow);
			LogList(listLvl6);
		}
	}

	void LogList(List<float> list) {
		for (int i = 0; i < list.Count; i++) Debug.Log(list[i].ToString());
	}

	System.Collections.IEnumerator StartCounter() {
		frameCounter.SetActive(true);

		// Room IDs 3, 4 and 5 each pick their own list and quality level. Any other room keeps
		// listLvl1NoShadow without touching quality, and every room during the scripted sequence
		// uses that list at quality 0.
		List<float> list = listLvl1NoShadow;
		int roomID = scr_GOList.Instance.GetCurrentRoomScript().myConfig.roomID;
		if (!scriptedSequenceActive) {
			if (roomID == 3) {
				list = listLvl3NoShadow;
				QualitySettings.SetQualityLevel(0);
			}
			else if (roomID == 4) {
				list = listLvl3Shadow;
				QualitySettings.SetQualityLevel(2);
			}
			else if (roomID == 5) {
				list = listLvl6;
				QualitySettings.SetQualityLevel(0);
				scr_GOList.Instance.cameraScript.SetSpecialLight(true);
			}
		} else {
			QualitySettings.SetQualityLevel(0);
		}
		list.Clear();
		visibleList.Clear();

		// wait for recalculation frame lag (it seems that it takes first 4 frames?)
		yield return null;
		yield return null;
		yield return null;
		yield return null;

		// lastTime is taken before the skipped frame, so the first recorded duration spans that
		// frame as well.
		float startTime = Time.unscaledTime;
		float lastTime = Time.unscaledTime;
		// frame with recalculation (test not taken in account)
		yield return null;

		// Sampling stops after 10 seconds of unscaled time, or as soon as the room goes inactive.
		while (_RoomActive && startTime + 10f > Time.unscaledTime) {
			list.Add(Time.unscaledTime - lastTime);
			visibleList.Add(Time.unscaledTime - lastTime);
			if (visibleList.Count > 10) visibleList.RemoveAt(0);
			float frameRate = 0;
			visibleList.ForEach((float frame) => { frameRate += frame; });
			frameRate /= visibleList.Count;

			// Shows the mean rate of the last 10 frames to one decimal. A mean duration of 0.02 s
			// gives 1/0.02*10 = 500, which rounds to 500 and divides by 10 to give 50. The
			// invariant culture keeps the decimal point the same in every locale.
			frameCounterLabel.text = (Mathf.Round(1f / frameRate * 10f) / 10f).ToString(CultureInfo.InvariantCulture);
			lastTime = Time.unscaledTime;
			yield return null;
		}
		frameCounter.SetActive(false);
	}

	/// <summary>
	/// Sets up a new Aeon game with cards dealt and developer overrides for a specific level, then
	/// installs a PryingEyes level as the current game state; the title and background are hidden
	/// first.
	/// </summary>
	public void StartTestLevel3() {
		background.SetActive(false);
		titleScreen.SetActive(false);
		scr_GOList.Instance.currentCharacter = LoF.CharacterEnum.Aeon;
		scr_GameManager.Instance.InitializePowerStatus(LoF.CharacterEnum.Aeon);
		scr_GameManager.Instance.PrepareNewGame();
		scr_GoldCardManager.Instance.DistributeGoldCards();
		scr_TrapCardManager.Instance.DistributeTrapCards();
		scr_OtherCardManager.Instance.DistributeSpecialCards();
		scr_DevManager.Instance.useSpecificLevel = true;
		scr_DevManager.Instance.levelForTest = -20;
		scr_GameManager.Instance.currentGameState = new scr_Level(LoF.levelsTypeEnum.PryingEyes);
		scr_DevManager.Instance.SetI(1);
		scr_DevManager.Instance.SwitchInvincibility();
	}
	public void StartTestLevel6() {
		titleScreen.SetActive(false);
		scr_PanelManager.Instance.AddPanel("TesterBenchmark", true);
		StartCoroutine(WaitForBenchmarkPanel());
	}

	/// <summary>
	/// Waits one frame, then polls until the benchmark panel no longer exists, and only then shows
	/// the title again.
	/// </summary>
	private System.Collections.IEnumerator WaitForBenchmarkPanel() {
		yield return null;
		while (scr_PanelManager.Instance.GetPanel("TesterBenchmark")) {
			yield return null;
		}

		titleScreen.SetActive(true);
	}

	public void StartVideo() {
		scr_PanelManager.Instance.DeletePanel("TesterTitleScreen", true);
		SceneManager.LoadScene(9);
	}

	public static bool scriptedSequenceActive = false;
	private bool _NextPressed;
	public void StartScripted() {
		StartCoroutine(ScriptedCo());
	}

	public void StartNormaly() {
		scr_PanelManager.Instance.DeletePanel("TesterTitleScreen", true);
		scr_PanelManager.Instance.DeleteAllPanel();
		scr_GameManager.Instance.buildType = LoF.buildTypeEnum.Release;
		scr_GameManager.Instance.AssignTitleScreen(false);
	}

	public void Next() {
		_NextPressed = true;
	}

	/// <summary>
	/// Plays a guided run step by step. Each WaitForNext holds the sequence until the tester
	/// presses Next, and the other WaitFor helpers poll until the game reaches the state the
	/// following call needs, such as an enterable card table or an avatar back in control.
	/// </summary>
	IEnumerator ScriptedCo() {
		scriptedSequenceActive = true;
		scr_SaveManager.instance.DeleteSaveState();
		// Raises karma to at least 100: with karma 40 the change is 60, and with karma 120 it is
		// 0.
		scr_Player.Instance.karma.SetKarmaChange(Mathf.Max(0, 100 - scr_Player.Instance.karma.karma), true);
		scr_DevManager.Instance.useSpecificLevel = false;
		scr_DevManager.Instance.levelForTest = 0;
		background.SetActive(false);
		titleScreen.SetActive(false);
		nextButton.SetActive(false);
		scriptedScreen.SetActive(true);
		scr_PanelManager.Instance.DeleteAllPanel();
		yield return new WaitForSecondsRealtime(1.0f);
		scr_GameManager.Instance.buildType = LoF.buildTypeEnum.Release;
		scr_GameManager.Instance.AssignTitleScreen(false);

		// Polls until the character selection panel exists and its Aeon button is active, then
		// presses that button by sending OnClick.
		while (!scr_PanelManager.Instance.GetPanel("3DCards_CharacterSelection") || !scr_PanelManager.Instance.GetPanel("3DCards_CharacterSelection").GetComponentInChildren<scr_Panel_3DCards_CharacterSelection>().buttonAeon.gameObject.activeInHierarchy) {
			yield return null;
		}
		scr_PanelManager.Instance.GetPanel("3DCards_CharacterSelection").GetComponentInChildren<scr_Panel_3DCards_CharacterSelection>().buttonAeon.SendMessage("OnClick");
		while (!scr_PanelManager.Instance.GetPanel("CharacterSelection") || !scr_PanelManager.Instance.GetPanel("CharacterSelection").GetComponent<scr_Panel_CharacterSelection>().canStart()) {
			yield return null;
		}
		yield return WaitForNext();
		// The build type switches to Tester only after the Next press, just before BypassStart
		// starts the game.
		scr_GameManager.Instance.buildType = LoF.buildTypeEnum.Tester;
		scr_PanelManager.Instance.GetPanel("CharacterSelection").GetComponent<scr_Panel_CharacterSelection>().BypassStart();
		yield return WaitForCharacter();
		yield return WaitForNext();
		scr_GOList.Instance.GetLobby().GetComponent<scr_LobbyManager>().EnterTable(0);
		yield return WaitForTable();
		yield return WaitForNext();

		// The shop card is force-unlocked, and the table is waited on again before the card is
		// clicked.
		scr_Card shopCard = scr_ResourceManager.Instance.currentLevel.cardTable.FindCard(
			(scr_RoomConfig card) => card.special == LoF.specialRoom.Shop);
		yield return scr_ResourceManager.Instance.currentLevel.cardTable.ForceUnlockSpecificCard(shopCard);
		yield return WaitForTable();
		shopCard.OnClick();
		yield return WaitForCharacter();
		yield return WaitForNext();

		Vector3 avPos = scr_GOList.Instance.GetCurrentAvatarScript().tr.position;
		scr_ShopAltar altar = scr_GOList.Instance.GetCurrentRoom().GetComponentInChildren<scr_ShopAltar>();
		yield return scr_GOList.Instance.GetCurrentAvatarScript().ForcedShadowWalkAndWait(altar.transform.position);
		yield return null;
		yield return new WaitForSeconds(0.5f);
		scr_PanelManager.Instance.GetPanel("Altar0").GetComponentInChildren<scr_AltarShopButton>().OverrideClick();
		yield return null;
		yield return scr_GOList.Instance.GetCurrentAvatarScript().ForcedShadowWalkAndWait(avPos);
		yield return new WaitForSeconds(1.25f);
		yield return WaitForNext();
		scr_GOList.Instance.GetCurrentAvatarScript().ActiveTeleportationGroundFX();
		yield return WaitForTable();
		yield return WaitForNext();
		scr_ResourceManager.Instance.currentLevel.cardTable.ShowExtraCards(true);
		yield return WaitForTable();

		scr_ResourceManager.Instance.currentLevel.cardTable.FindCard(
			(scr_RoomConfig card) => card.special == LoF.specialRoom.Glyph_Upgrade).OnClick();
		yield return WaitForTalentMan();
		yield return WaitForNext();
		scr_PanelManager.Instance.GetPanel("TalentTree").GetComponent<scr_TalentTree>().ClickOnMobility();
		yield return WaitForTalentMan();
		yield return WaitForNext();
		scr_PanelManager.Instance.GetPanel("TalentTree").GetComponent<scr_TalentTree>().BuyFreeThisPower();
		yield return WaitForTable();
		yield return WaitForNext();

		scr_Card bossCard = scr_ResourceManager.Instance.currentLevel.cardTable.FindCard(
			(scr_RoomConfig card) => card.HaveBoss);
		yield return scr_ResourceManager.Instance.currentLevel.cardTable.ForceUnlockSpecificCard(bossCard);
		yield return WaitForTable();
		bossCard.OnClick();
		// Passes the difference to 1 as the change, so health ends at 1; health 5 gives a change
		// of -4.
		scr_ResourceManager.Instance.SetResourceChanges(LoF.resourceType.Health, 1 - scr_ResourceManager.Instance.GetResource(LoF.resourceType.Health));
		if (scr_DevManager.Instance.GetI() != 0) {
			scr_DevManager.Instance.SetI(2);
			scr_DevManager.Instance.SwitchInvincibility();
		}

		// Waits for the GameOver panel, then restarts the room from it and enters the boss card
		// again.
		while (!scr_PanelManager.Instance.GetPanel("GameOver")) {
			yield return null;
		}

		yield return WaitForNext();
		scr_PanelManager.Instance.GetPanel("GameOver").GetComponentInChildren<scr_Button_RestartRoom>().OnClick();
		yield return WaitForTable();
		bossCard.OnClick();

		yield return WaitForCharacter();
		yield return new WaitForSeconds(0.5f);
		scr_DevManager.Instance.SetI(1);
		scr_DevManager.Instance.SwitchInvincibility();
		yield return WaitForNext();
		scr_GOList.Instance.GetCurrentAvatarScript().StartRandomlyShadowWalking(4);
		yield return new WaitForSeconds(2f);
		// Exhaustive list of nmes to kill
		List<scr_NmeMain> nmes = new List<scr_NmeMain>(scr_GOList.Instance.nmes);

		// Iterates a copy of the enemy list, so any change NMEDeath makes to
		// scr_GOList.Instance.nmes does not disturb the loop; each enemy receives a death hit at
		// the avatar's position.
		foreach (scr_NmeMain nme in nmes) {
			scr_NmeMain m = nme;
			bool b = true;
			Vector3 p = scr_GOList.Instance.GetCurrentAvatarScript().tr.position;
			LoF.HitData data = new LoF.HitData(true, 9999f, false, false, false, p, null, null, false);
			m.NMEDeath(b, data);
		}
		yield return WaitForNext();


		scr_Room room = scr_GOList.Instance.currentActiveRoom;
		scr_AggroCylinder[] aggros = room.GetComponentsInChildren<scr_AggroCylinder>();
		// Starts the aggro activation of every cylinder in the room that is not yet aggroed, then
		// forces the room to end after 4 seconds.
		foreach (scr_AggroCylinder aggro in aggros) {
			if (!aggro.IsAlreadyAggroed()) StartCoroutine(aggro.AggroActivation());
		}
		yield return new WaitForSeconds(4f);
		room.ForceEndRoom();

		yield return WaitForNext();
		yield return scr_GOList.Instance.GetCurrentAvatarScript().ForcedShadowWalkAndWait(
			room.GetComponentInChildren<scr_CinematicCylinder>().transform.position);
		while (!scr_PanelManager.Instance.GetPanel("BossRuneFound")) {
			yield return null;
		}
		yield return WaitForNext();

		scr_GameManager.bossRuneFound = 6;
		scr_GameManager.levelIndex = 6;
		scr_GameManager.actIndex = 2;

		scr_PanelManager.Instance.GetPanel("BossRuneFound").GetComponentInChildren<scr_BossRuneSkill>().UpgradeButton();
		yield return WaitForCharacter();
		yield return new WaitForSeconds(0.5f);
		yield return WaitForNext();
		scr_PanelManager.Instance.GetPanel("NextMissions").GetComponent<scr_Panel_NextMissions>().missionPanels.ForEach((scr_Panel_Mission p) => p.mission.DebugForceCompletion());

		GameObject end = null;
		while (end == null) {
			end = GameObject.Find("PLaythrough_End@Playthrough_End");
			if (end == null) yield return null;
		}

		end.GetComponentInChildren<scr_Ending>().StartEnd();

		while (!scr_PanelManager.Instance.GetPanel("PostGameOver") || !scr_PanelManager.Instance.GetPanel("PostGameOver").GetComponent<scr_PostGameOver>().ReadyToLeave()) {
			yield return null;
		}

		yield return WaitForNext();
		// The flag is cleared before leaving for the main menu, so later room entries use per-room
		// lists and quality again.
		scriptedSequenceActive = false;
		scr_PanelManager.Instance.GetPanel("PostGameOver").GetComponent<scr_PostGameOver>().GoToMainMenu();
		scr_PanelManager.Instance.DeletePanel("Background", true);
	}

	IEnumerator WaitForNext() {
		// Resetting the flag first means a press made before this wait cannot release it.
		_NextPressed = false;
		nextButton.SetActive(true);
		while (!_NextPressed) {
			yield return null;
		}
		nextButton.SetActive(false);
	}

	IEnumerator WaitForCharacter() {
		// Waits while the avatar's controls are paused or the black screen is not fully clear; its
		// alpha must reach exactly 0.
		while (scr_GOList.Instance.GetCurrentAvatarScript().GetOnPauseControls() || scr_PanelManager.Instance.blackScreenPanel.alpha != 0) {
			yield return null;
		}
	}

	IEnumerator WaitForTable() {
		// Holds until the current state is a scr_Level whose card table accepts a card, the level
		// state is CardTable, and the panel manager is not locked.
		while (!(scr_GameManager.Instance.currentGameState is scr_Level) || !scr_ResourceManager.Instance.currentLevel.cardTable || !scr_ResourceManager.Instance.currentLevel.cardTable.CardEnterable() || scr_GameManager.Instance.currentGameState.currentLevelState != LoF.inGameState.CardTable || scr_PanelManager.Instance.CheckLock()) {
			yield return null;
		}
	}

	IEnumerator WaitForTalentMan() {
		// Holds while panels are locked, the talent tree panel is missing, or the talent tree
		// reports itself locked.
		while (scr_PanelManager.Instance.CheckLock() || !scr_PanelManager.Instance.GetPanel("TalentTree") || scr_PanelManager.Instance.GetPanel("TalentTree").GetComponent<scr_TalentTree>().IsLocked()) {
			yield return null;
		}
	}
}
