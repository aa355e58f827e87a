// Job 14, the tutorials: the button that plays the tutorial again starts the controls tutorial
// (the Tutorial_PC scene) from the title; each phase's goal is met in turn on the keys and mouse,
// with the enemies of its aggro zones killed as the shots would, up to the end portal that leads
// to the lobby.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using LoF;
using UnityEngine;
using Xunit;
using static TestScenes;

public class Job14_TutorialTests : GameTest
{
	[Fact]
	public void ControlsTutorialHandsEachPhaseOnAndEndsInTheLobby()
	{
		StartTutorial();
		scr_TutorialManager tuto = scr_TutorialManager.Instance;
		Assert.Equal(InTutorialEnum.ControlsTutorial, scr_GameManager.Instance.inTutorial);
		Assert.Equal(new[] { 1, 1 }, new[] { tuto.currentPhase, Panels("Phase ") });

		// 1, moving: the box at the end of the path starts the fight.
		WalkTo(11);
		Assert.Equal(2, tuto.currentPhase);
		Assert.NotNull(scr_PanelManager.Instance.GetPanel("Phase 2"));

		// 2, fighting: the first zone cleared brings the pop-up that holds the phase until its
		// button; with both cleared the portal opens and takes the avatar over to the next phase.
		WalkTo(20);
		KillAll();
		Assert.True(tuto._AggroZone1_Phase3_Completed);
		Assert.Equal(0f, Time.timeScale);
		UICamera.Click(UnityEngine.Object.FindObjectOfType<scr_PanelPhase>().popUps[0].transform.GetChild(0).gameObject);
		Assert.True(Time.timeScale > 0f);
		WalkTo(30);
		KillAll();
		EngineLoop.RunFor(3);
		WalkTo(40);
		EngineLoop.RunFor(1);
		Assert.Equal(3, tuto.currentPhase);
		Assert.True(Avatar().tr.position.x > 48f);
		Assert.Null(scr_PanelManager.Instance.GetPanel("Phase 2"));

		// 3, the dash: the avatar dashes on to the arrow's turn; the end trigger hides the arrow
		// and opens the portal over the gap; the last trigger starts the last fight.
		scr_Tutorial_Phase5 dash = (scr_Tutorial_Phase5)tuto.phases[2];
		Vector3 from = Avatar().tr.position;
		Input.SetMousePosition(scr_GOList.Instance.GetCameraScript().MyCamera.WorldToScreenPoint(from + new Vector3(8, 0, 8)));
		Input.SetKey(KeyCode.Space, true);
		EngineLoop.Step();
		Input.SetKey(KeyCode.Space, false);
		EngineLoop.RunFor(1);
		Assert.True(Avatar().tr.position.x > from.x + 7f);
		Assert.True(dash.arrowPart2.activeSelf);
		WalkTo(63);
		Assert.False(dash.arrowPart2.activeSelf);
		WalkTo(79);
		Assert.Equal(4, tuto.currentPhase);

		// 4, the last fight: both zones cleared open the end portal, which ends the tutorial.
		WalkTo(85);
		KillAll();
		WalkTo(92);
		KillAll();
		EngineLoop.RunFor(2);
		Assert.Equal(0, tuto.currentPhase);
		WalkTo(100);
		EngineLoop.RunFor(3);
		Assert.IsType<scr_Lobby>(scr_GameManager.Instance.currentGameState);
		Assert.Equal(InTutorialEnum.CardsTutorial, scr_GameManager.Instance.inTutorial);
		Assert.True(scr_SaveManager.instance.GetBool("ControlsTutorialCompleted", false, false));
		Assert.Equal(0, Panels("Phase "));
	}

	// The cards tutorial follows the controls tutorial: the lobby's table leads to the tutorial's
	// tower, whose table brings the tutorial manager for the cards; entering a card starts its step,
	// the last-hit room its own tutorial. The tower ended after its last room, the game goes on out
	// of the tutorial.
	[Fact]
	public void CardsTutorialFollowsOnTheTutorialTableAndEndsInTheGame()
	{
		StartTutorial();
		scr_TutorialManager.Instance.currentPhase = 4;
		scr_TutorialManager.Instance.StartNextPhase_ControlsPhase();
		EngineLoop.RunFor(3);
		Panel<scr_LoadingScreen>("LoadingScreen");
		Panel<scr_PanelCard>("Card");
		GameObject kit = Prefab("TowerTutorial_3DKit");
		scr_CardTable table = Wire<scr_CardTableForTuto>(kit);
		table.emptyCard = CardPrefab();
		table.background.material = new Material((Shader)null);
		table.extraCardDeck.gameObject.AddComponent<BoxCollider>();
		Resources.assets["Panels/TowerTutorial_3DKit"] = kit;
		scr_Tutorial_CardsStep03_EnableComponent shopHint = Child(kit, "ShopHint").AddComponent<scr_Tutorial_CardsStep03_EnableComponent>();
		shopHint.panel = Child(shopHint.gameObject, "Panel");
		shopHint.waitTime = 1;
		scr_TutorialManager manager = Wire(Prefab<scr_TutorialManager_PC>("TutorialManager").GetComponent<scr_TutorialManager>());
		manager.lastHitManagerPrefab = Prefab<scr_LastHit_Tutorial_Manager>("LastHitManager");
		Resources.assets["TutorialManager"] = manager.gameObject;
		Panel<scr_Panel_LastHit_Tutorial>("LastHit_Tuto");
		Panel<UIPanel>("CardsTutorial_FirstRoom");
		Panel<UIPanel>("CardsTutorial_BossRoom");
		for (int step = 0; step < 12; step++)
			Panel<UIPanel>("CardsTutorial_Step" + step);
		scr_Level level = EnterTower();
		Assert.Equal(InTutorialEnum.CardsTutorial, scr_GameManager.Instance.inTutorial);
		Assert.IsType<scr_CardTableForTuto>(level.cardTable);

		// Each card its own step: the first room, the last-hit room, whose end ends its tutorial
		// and brings the shop's hint, then the last room, which stays shut until room 6 is done.
		Enter(level, 0);
		Assert.True(scr_TutorialManager.Instance.firstRoomTutoAlreadyCompleted);
		UICamera.Click(level.cardTable.FindCard(7).gameObject);
		EngineLoop.RunFor(3);
		Assert.True(scr_TutorialManager.Instance.m_IsLastHitTuto);
		Assert.NotNull(scr_PanelManager.Instance.GetPanel("LastHit_Tuto"));
		level.EndCurrentRoom(true, true);
		EngineLoop.RunFor(3);
		Assert.False(scr_TutorialManager.Instance.m_IsLastHitTuto);
		Assert.True(scr_LastHit_Tutorial_Manager.Instance == null);
		Assert.Null(scr_PanelManager.Instance.GetPanel("LastHit_Tuto"));
		Assert.True(level.cardTable.GetComponentInChildren<scr_Tutorial_CardsStep03_EnableComponent>().panel.activeSelf);
		UICamera.Click(level.cardTable.FindCard(9).gameObject);
		EngineLoop.RunFor(3);
		Assert.Equal(inGameState.CardTable, level.currentLevelState);
		Enter(level, 6);
		Enter(level, 9);
		Assert.Equal("0,6,7,9", scr_SaveManager.instance.GetString("CardTutorial_CompletedRooms", string.Empty, false));

		// The boss rune taken, the tower's end leads back to the game, out of the tutorial.
		scr_PanelManager.Instance.StartCoroutine(level.EndingOnTableCo(1f));
		EngineLoop.RunFor(3);
		Assert.IsType<scr_Lobby>(scr_GameManager.Instance.currentGameState);
		Assert.Equal(InTutorialEnum.NotInTutorial, scr_GameManager.Instance.inTutorial);
		Assert.True(scr_TutorialManager.Instance == null);
		Assert.True(scr_SaveManager.instance.GetBool("CardsTutorialCompleted", false, false));
	}

	// The phase's help button: held, it pauses the phase and shows its tooltip; let go, the phase
	// goes on.
	[Fact]
	public void HelpButtonHoldsThePhaseWhilePressed()
	{
		StartTutorial();
		scr_Button_HelpMe help = scr_PanelManager.Instance.GetPanel("Phase 1").GetComponent<scr_PanelPhase>().helpMeButton.GetComponent<scr_Button_HelpMe>();
		UICamera.Notify(help.gameObject, "OnPress", true);
		WalkTo(11);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(help.tooltipsPanel.activeSelf);
		Assert.Equal(1, scr_TutorialManager.Instance.currentPhase);

		UICamera.Notify(help.gameObject, "OnPress", false);
		Assert.False(help.tooltipsPanel.activeSelf);
		WalkTo(11);
		Assert.Equal(2, scr_TutorialManager.Instance.currentPhase);
	}

	// The help of the last fight: let go, it brings the phase's panel, which goes with the button.
	[Fact]
	public void HelpButtonOfTheLastFightTakesItsPanelAway()
	{
		StartTutorial();
		scr_TutorialManager tuto = scr_TutorialManager.Instance;
		tuto.currentPhase = 3;
		tuto.StartNextPhase_ControlsPhase();
		EngineLoop.RunFor(1);
		GameObject help = scr_PanelManager.Instance.GetPanel("Tuto").GetComponent<scr_PanelTutorial>().helpButton;
		UICamera.Notify(help, "OnPress", true);
		Assert.Equal(0f, Time.timeScale);
		UICamera.Notify(help, "OnPress", false);
		Assert.NotNull(scr_PanelManager.Instance.GetPanel("Phase 4"));

		tuto.HideHelpButton();
		EngineLoop.Step();
		Assert.Null(scr_PanelManager.Instance.GetPanel("Phase 4"));
	}

	// A death in a fight: the avatar comes back at the phase's respawn point and the phase starts
	// again, without the zone already cleared.
	[Fact]
	public void DeathInAFightRespawnsAndRestartsThePhaseWithoutTheClearedZone()
	{
		StartTutorial();
		WalkTo(11);
		WalkTo(20);
		KillAll();
		UICamera.Click(UnityEngine.Object.FindObjectOfType<scr_PanelPhase>().popUps[0].transform.GetChild(0).gameObject);
		Avatar().ReceiveDamage(100);
		EngineLoop.RunFor(4);
		Assert.Equal(new Vector2(12, 12), new Vector2(Avatar().tr.position.x, Avatar().tr.position.z));
		Assert.False(Avatar().GetDeath());
		Assert.Single(UnityEngine.Object.FindObjectsOfType<scr_AggroCylinder>());

		WalkTo(30);
		KillAll();
		Assert.True(scr_TutorialManager.Instance._AggroZone2_Phase3_Completed);
	}

	// A card of the table entered, its room ended as the avatar leaves it.
	static void Enter(scr_Level level, int card)
	{
		UICamera.Click(level.cardTable.FindCard(card).gameObject);
		EngineLoop.RunFor(3);
		Assert.Equal(card, scr_GOList.Instance.GetCurrentRoomScript().myConfig.roomID);
		level.EndCurrentRoom(true, true);
		EngineLoop.RunFor(3);
	}

	static scr_Avatar Avatar()
	{
		return scr_GOList.Instance.GetCurrentAvatarScript();
	}

	static int Panels(string prefix)
	{
		return scr_PanelManager.Instance.panels.FindAll(p => p && p.name.StartsWith("Panel_" + prefix)).Count;
	}

	// Walks up the course (the "Up" key) to a point along it.
	static void WalkTo(float along)
	{
		Input.SetKey(KeyCode.W, true);
		for (int i = 0; i < 600 && Avatar().tr.position.x < along; i++)
			EngineLoop.Step();
		Input.SetKey(KeyCode.W, false);
		EngineLoop.Step();
	}

	// The enemies of the zone the avatar stepped in, once spawned, killed as the shots would.
	static void KillAll()
	{
		EngineLoop.RunFor(1);
		foreach (scr_NmeMain nme in UnityEngine.Object.FindObjectsOfType<scr_NmeMain>())
			nme.ReceiveDamage(new HitData(false, 5, sourceType: "BasicAttack"));
		EngineLoop.RunFor(1.5f);
	}

	// The game started on a save where the tutorials were done, to the title, whose options hold
	// the button that plays the tutorial again; the button clicked.
	void StartTutorial()
	{
		var data = new Dictionary<string, object> { { "DataVersion", scr_SaveManager.SAVED_DATA_VERSION }, { "CardsTutorialCompleted", 1 } };
		using (FileStream file = File.Create(Path.Combine(dataPath, "Save.LoF")))
			new BinaryFormatter().Serialize(file, data);
		BootScenes.Register();
		EngineLoop.sceneBuilders["Start"] = () =>
		{
			BootScenes.BuildStartScene();
			// The PC build: the PC interface and the keyboard and mouse controls.
			scr_DevManager.Instance.forcePcInterface = true;
			scr_DevManager.Instance.forcePcControls = true;
			Child((GameObject)Resources.assets["Panels/Panel_TitleScreen"], "ButtonTuto").AddComponent<scr_Button_GoToTuto>();
			TutorialPanels();
		};
		EngineLoop.sceneBuilders["Tutorial_PC"] = TutorialScene;
		EngineLoop.sceneBuilders["Lobby"] = () => new GameObject("SpawnPoint").AddComponent<wrp_SpawnPoint>();
		UnityEngine.SceneManagement.SceneManager.Load(BootScenes.FirstScene, UnityEngine.SceneManagement.LoadSceneMode.Single);
		EngineLoop.RunFor(8f);
		UICamera.Click(GameObject.Find("ButtonTuto"));
		EngineLoop.RunFor(3f);
	}

	// The panels that the tutorial shows, in the Resources folder.
	static void TutorialPanels()
	{
		Panel<UIPanel>("Background");
		scr_TalentTree tree = Panel<scr_TalentTree>("TalentTree");
		tree.passiveTreePrefab = tree.attackTreePrefab = tree.mobilityTreePrefab = Prefab("Tree");
		HudPanel();
		MissionsPage();
		scr_PanelTutorial tuto = Panel<scr_PanelTutorial>("Tuto");
		tuto.myHand.AddComponent<Animator>();
		tuto.myHand.AddComponent<scr_HandHelper_Wrapper>();
		HelpButton(tuto.helpButton, 4);
		PhasePanel<scr_PanelPhase>(1);
		PhasePanel<scr_PanelPhase_Phase3>(2);
		PhasePanel<scr_PanelPhase>(3);
		PhasePanel<scr_PanelPhase_Phase4>(4);
	}

	// A phase's panel: its help button with the tooltip, and its pop-ups, each closed by its button.
	static void PhasePanel<T>(int phase) where T : scr_PanelPhase
	{
		T panel = Panel<T>("Phase " + phase);
		HelpButton(panel.helpMeButton.gameObject, phase);
		for (int i = 0; i < 2; i++)
		{
			panel.popUps.Add(Child(panel.gameObject, "PopUp" + i));
			panel.popUps[i].SetActive(false);
			Child(panel.popUps[i], "ButtonOK").AddComponent<UIButton>().onClick.Add(new EventDelegate(panel, "ClosePopUps"));
		}
	}

	// A help button of the given phase, with its tooltip.
	static void HelpButton(GameObject button, int phase)
	{
		scr_Button_HelpMe help = button.AddComponent<scr_Button_HelpMe>();
		help.phase = phase;
		button.AddComponent<BoxCollider>();
		help.tooltipsPanel = Child(button.transform.parent.gameObject, "Tooltips");
		help.tooltipsPanel.AddComponent<TweenPosition>();
		help.tooltipsPanel.AddComponent<TweenScale>();
		help.tooltipsPanel.SetActive(false);
	}

	// ---- the Tutorial_PC scene: the tutorial manager, its four phases and the course

	static void TutorialScene()
	{
		GameObject scene = new GameObject("Tutorial_PC");
		scene.SetActive(false);
		GameObject floor = Child(scene, "Floor");
		floor.layer = Layer.Ground;
		floor.tag = "ground";
		floor.AddComponent<BoxCollider>().size = new Vector3(400, 1, 400);
		floor.transform.position = new Vector3(0, -0.5f, 0);

		scr_TutorialManager_PC manager = Child(scene, "TutorialManager").AddComponent<scr_TutorialManager_PC>();
		manager.avatarSpawnPoint = At(scene, "SpawnPoint", 0).transform;
		manager.phaseCollider = Child(scene, "PhaseCollider").AddComponent<BoxCollider>();

		// Phase 1, moving: a walk to the box that starts the next phase.
		scr_Tutorial_Phase1 move = Child(scene, "Phase1").AddComponent<scr_Tutorial_Phase1>();
		move.showStartUpExplicativePanel = true;
		Box(scene, "StartPhase2", 10).AddComponent<scr_Tutorial_StartPhaseTrigger>().aloneArrow = Child(scene, "AloneArrow");

		// Phase 2, fighting: two aggro zones to clear, then the portal to the next phase.
		scr_Tutorial_PC_Phase2 fight = Child(scene, "Phase2").AddComponent<scr_Tutorial_PC_Phase2>();
		fight.showStartUpExplicativePanel = true;
		fight.nmesConfig = new TextAsset("Tutorial/AggroZone 20 20\nTutorial/AggroZone 30 30\n");
		fight.respawnPoint = At(scene, "Respawn2", 12);
		fight.portalToActivateAtEndOfPhase = Portal(scene, "Portal2", 40, 50, true);

		// Phase 3, the dash: the arrow's triggers, the end trigger and its portal.
		scr_Tutorial_Phase5 dash = Child(scene, "Phase3").AddComponent<scr_Tutorial_Phase5>();
		dash.showStartUpExplicativePanel = true;
		dash.arrowPart1 = Child(scene, "ArrowPart1");
		dash.arrowPart2 = Child(scene, "ArrowPart2");
		dash.nmeBridge = Child(scene, "NmeBridge");
		dash.nmeBridge.AddComponent<BoxCollider>();
		dash.nmeBridge.AddComponent<Rigidbody>().isKinematic = true;
		dash.fakePlaneToAvoidShadowWalk = Child(scene, "FakePlane").AddComponent<BoxCollider>();
		scr_Tutorial_Phase5Trigger[] parts = new scr_Tutorial_Phase5Trigger[3];
		float[] partsAt = { 48, 58, 78 };
		for (int i = 0; i < 3; i++)
		{
			parts[i] = Box(scene, "Phase5Trigger" + i, partsAt[i]).AddComponent<scr_Tutorial_Phase5Trigger>();
			parts[i].part = i;
			parts[i].myPhaseScript = dash;
			parts[i].otherTriggers = parts;
		}
		scr_Tutorial_EndPhaseTrigger end = Box(scene, "EndPhase3", 62).AddComponent<scr_Tutorial_EndPhaseTrigger>();
		end.isPhase5 = true;
		end.portalToActivate = Portal(scene, "Portal3", 66, 72, false);

		// Phase 4, the last fight, then the end portal.
		scr_Tutorial_PC_Phase4 last = Child(scene, "Phase4").AddComponent<scr_Tutorial_PC_Phase4>();
		last.nmesConfig = new TextAsset("Tutorial/AggroZone 85 85\nTutorial/AggroZone 92 92\n");
		last.respawnPoint = At(scene, "Respawn4", 80);
		manager.endPortal = Portal(scene, "EndPortal", 100, 110, true).gameObject;
		manager.endPortal.SetActive(false);
		manager.endPortal.GetComponent<scr_TutorialPortal>().canBeTriggerAtStart = true;

		manager.phases.AddRange(new scr_Tutorial_PhaseBase[] { move, fight, dash, last });
		AggroZone();
		scene.SetActive(true);
	}

	// An aggro zone prefab of the Resources: one enemy in it.
	static void AggroZone()
	{
		GameObject zone = Prefab("AggroZone");
		Resources.assets["Tutorial/AggroZone"] = zone;
		SphereCollider area = zone.AddComponent<SphereCollider>();
		area.isTrigger = true;
		area.radius = 2;
		zone.AddComponent<scr_AggroCylinder>();
		GameObject nme = Child(zone, "Nme");
		nme.tag = "nme";
		nme.layer = Layer.EnemyGround;
		nme.transform.localPosition = new Vector3(3, 0, 0);
		nme.AddComponent<Rigidbody>().isKinematic = true;
		nme.AddComponent<CapsuleCollider>();
		scr_NmeMain nmeMain = nme.AddComponent<scr_NmeMain>();
		WireFields(nmeMain, nme, 2);
		nmeMain.healthParameters.healths.AddRange(new[] { 3f, 3f, 3f });
		scr_BehaviorState behavior = nme.AddComponent<scr_BehaviorState>();
		WireFields(behavior, nme, 2);
		nmeMain.behaviorList.Add(behavior);
	}

	// A portal across to its destination, the avatar shadow-walking over.
	static scr_TutorialPortal Portal(GameObject parent, string name, float at, float to, bool nextPhase)
	{
		scr_TutorialPortal portal = Box(parent, name, at).AddComponent<scr_TutorialPortal>();
		portal.transform.rotation = Quaternion.Euler(0, 45, 0);
		portal.jumpDestination = At(parent, name + "Destination", to).transform;
		portal.activateNextPhaseAtLanding = nextPhase;
		portal.myFxToDesactivateList.Add(Child(portal.gameObject, "FX"));
		return portal;
	}

	// The course runs along the diagonal that the "Up" key walks.
	static GameObject At(GameObject parent, string name, float along)
	{
		GameObject go = Child(parent, name);
		go.transform.position = new Vector3(along, 0, along);
		return go;
	}

	static GameObject Box(GameObject parent, string name, float along)
	{
		GameObject go = At(parent, name, along);
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(2, 4, 2);
		return go;
	}
}
