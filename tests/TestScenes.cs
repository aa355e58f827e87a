// Setup helpers that several job tests share: prefab assets and their wiring, the tower's card
// table, the way into a tower, and the pages and scenes of its end.
using System;
using System.Collections.Generic;
using System.Reflection;
using LoF;
using UnityEngine;
using Object = UnityEngine.Object;

public static class TestScenes
{
	// A prefab asset: kept out of the scene under an inactive holder, so that only its clones run.
	static GameObject prefabs;
	public static GameObject Prefab(string name)
	{
		if (!prefabs)
		{
			prefabs = new GameObject("[prefabs]");
			prefabs.SetActive(false);
			Object.DontDestroyOnLoad(prefabs);
		}
		return Child(prefabs, name);
	}

	// A prefab asset holding a component of the game's, wired.
	public static GameObject Prefab<T>(string name) where T : Component
	{
		GameObject go = Prefab(name);
		Wire(go.AddComponent<T>());
		return go;
	}

	public static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	public static T Add<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name).AddComponent<T>();
	}

	// From the lobby's table to the next tower, past its loading screen, until its cards are dealt.
	public static scr_Level EnterTower()
	{
		scr_Lobby.GoToNextTower();
		EngineLoop.RunFor(3f);
		Input.SetMouseButton(0, true);
		EngineLoop.Step();
		Input.SetMouseButton(0, false);
		scr_Level level = (scr_Level)scr_GameManager.Instance.currentGameState;
		for (int i = 0; i < 3000 && !(level.cardTable.arrayBuilt && level.cardTable.CardEnterable()); i++)
			EngineLoop.Step();
		return level;
	}

	// ---- a tower's end, a death and the run's end

	// A combat room's prefab: the spawn point, and the boss rune's pillar a few steps ahead with
	// its bar, its lights, its camera moves and a short cinematic.
	public static GameObject RuneRoom(string name)
	{
		GameObject room = Prefab(name);
		Resources.assets["Rooms/" + name] = room;
		room.AddComponent<scr_Room>();
		Child(room, "SpawnPoint").AddComponent<wrp_SpawnPoint>();
		scr_CinematicCylinder pillar = Wire(Add<scr_CinematicCylinder>(room, "Pillar"));
		pillar.transform.localPosition = new Vector3(2f, 0f, 2f);
		pillar.fxStartPos = Child(pillar.gameObject, "FxStart").transform;
		pillar.fxEndPos = Child(pillar.gameObject, "FxEnd").transform;
		pillar.spotLights.Add(Add<Light>(pillar.gameObject, "Spot"));
		pillar.triggerRange = 1.5f;
		pillar.triggerDuration = pillar.skipDelay = 1f;
		pillar.lightFadeInDuration = pillar.lightFadeOutDuration = pillar.whiteScreenDuration = 0.5f;
		pillar.delayBeforeConversation = pillar.cinematicBarDuration = 0.5f;
		pillar.whiteScreenDelay = 5f;
		foreach (scr_CameraEvent camEvent in new[] { pillar.zoomCamEvent, pillar.conversationCamEvent, pillar.endCamEvent })
			camEvent.steps = new[] { new CameraEvent_Steps { movementWaypoint = Child(camEvent.gameObject, "Waypoint") } };
		pillar.triggeringBarPrefab = Prefab("TriggerBar");
		scr_HealthBar_V2 bar = Add<scr_HealthBar_V2>(pillar.triggeringBarPrefab, "Bar");
		bar.fill = Child(bar.gameObject, "Fill").transform;
		return room;
	}

	// The stat of the towers completed, and a mission to complete the first.
	public static void FirstTowerMission()
	{
		scr_StatsManager stats = scr_StatsManager.Instance;
		stats.statistics.Add(new scr_Stat { statName = "LevelComplete", multipleType = true, typeList = new List<string> { "1", "2", "3", "4", "5", "6" }, global = true, playthrough = true, saveForIndividualCharacter = true, disableOnTutorial = true });
		scr_Mission mission = new scr_Mission(1) { rank = 1 };
		mission.stats[0].statName = "LevelComplete";
		mission.stats[0].subStatName = "1";
		mission.stats[0].goal = 1;
		stats.missions.Add(mission);
	}

	// The cinematic manager's line for Aeon at the first tower's pillar.
	public static void AeonsFirstPillarLine()
	{
		AvatarText aeonLines = new AvatarText();
		aeonLines.texts.Add(new LevelText());
		aeonLines[0].texts.Add(new CinematicText { audioItem = new LoF_AudioItem(), name = "Cinematic_Aeon_Level1", duration = 3f, mainText = true });
		scr_CinematicManager.Instance.texts.Add(aeonLines);
	}

	// The pages of a tower's end: the cinematic's skip button and subtitles, the boss rune's three
	// skills, and the lobby's missions page.
	public static void LevelEndPanels()
	{
		Wire(Add<scr_HoldToSkip>(Panel<UIPanel>("PressToSkip").gameObject, "HoldToSkip"));
		Panel<scr_SubtitlesManager>("NPCSubs");
		scr_Panel_BossRuneFound runeFound = Panel<scr_Panel_BossRuneFound>("BossRuneFound");
		for (int i = 0; i < 3; i++)
		{
			scr_BossRuneSkill entry = Wire(Add<scr_BossRuneSkill>(runeFound.gameObject, "Skill" + i));
			entry.button.onClick.Add(new EventDelegate(entry, "UpgradeButton"));
		}
		MissionsPage();
	}

	// The missions page that the lobby opens, with its two slots: rank 1 missions in the first,
	// none in the second.
	public static void MissionsPage()
	{
		scr_Panel_NextMissions missions = Panel<scr_Panel_NextMissions>("NextMissions");
		missions.tableContent.AddComponent<UIPanel>();
		for (int i = 0; i < 2; i++)
		{
			scr_Panel_Mission slot = Wire(Add<scr_Panel_Mission>(missions.gameObject, "Mission" + i));
			slot.mesh = Child(slot.gameObject, "Mesh").transform;
			missions.missionPanels.Add(slot);
		}
		missions.missionSelectionRules.levelsSlot1.Add(new scr_Panel_NextMissions.MissionRanks { availableRanks = new List<int> { 1 } });
		missions.missionSelectionRules.levelsSlot2.Add(new scr_Panel_NextMissions.MissionRanks());
	}

	// The game over page and its button that plays the room again.
	public static void GameOverPanel()
	{
		GameObject gameOver = Panel<UIPanel>("GameOver").gameObject;
		Child(gameOver, "RestartButton").AddComponent<scr_Button_RestartRoom>().gameObject.AddComponent<BoxCollider>();
	}

	// The lobby scene: the avatar's spawn point and the exit-tower scene of floor 6 (its door, the
	// NPC at its place per hero, the walk's end, the camera move and the trigger at the door).
	public static void EndingLobby()
	{
		GameObject lobby = new GameObject("Lobby");
		lobby.SetActive(false);
		Add<wrp_SpawnPoint>(lobby, "SpawnPoint");
		GameObject end = Child(lobby, "PLaythrough_End@Playthrough_End");
		scr_Ending ending = Add<scr_Ending>(end, "Ending");
		ending.doorAnimator = end.AddComponent<Animator>();
		ending.npc = Child(end, "Npc");
		ending.npcAnimator = ending.npc.AddComponent<Animator>();
		ending.disappearFx = Child(end, "DisappearFx");
		ending.aeonNpcPosition = ending.bigMoNpcPosition = ending.mukaiNpcPosition = ending.rasimovNpcPosition = Child(end, "NpcPosition").transform;
		ending.destination = Child(end, "Destination").transform;
		ending.destination.position = new Vector3(0, 0, 8);
		ending.walkSpeed = 4;
		ending.camEvent = Add<scr_CameraEvent>(end, "CamEvent");
		ending.camEvent.steps = new[] { new CameraEvent_Steps { movementWaypoint = Child(end, "CamWaypoint") } };
		ending.camEvent.lookAt = ending.npc;
		ending.camEvent.stopByScript = true;
		BoxCollider door = Add<BoxCollider>(end, "Trigger");
		door.isTrigger = true;
		door.transform.position = new Vector3(0, 0, 4);
		door.gameObject.AddComponent<scr_EndingTrigger>().endingScript = ending;
		lobby.SetActive(true);
	}

	// The result screen of a run's end, with its level bar (its missions count, a node per socket,
	// a colour and an overdraw per hero).
	public static void ResultScreenPanel()
	{
		GameObject panel = Prefab("Panel_PostGameOver");
		panel.AddComponent<UIPanel>();
		Resources.assets["Panels/Panel_PostGameOver"] = panel;
		scr_PostGameOver result = panel.AddComponent<scr_PostGameOver>();
		result.titleLabel = Add<UILabel>(result.gameObject, "Title");
		result.rewardLabel = Child(result.gameObject, "RewardLabel");
		result.leaveButton = Child(result.gameObject, "LeaveButton");
		scr_LevelBar bar = result.levelBar = Add<scr_LevelBar>(result.gameObject, "LevelBar");
		bar.lvlCountLabel = Add<UILabel>(bar.gameObject, "Count");
		bar.missionUpTween = bar.lvlCountLabel.gameObject.AddComponent<TweenScale>();
		bar.bloodSplat = Child(bar.gameObject, "BloodSplat");
		bar.nodeSocketList.Add(Child(bar.gameObject, "Socket"));
		scr_LevelNode node = Prefab("LevelNode").AddComponent<scr_LevelNode>();
		node.rewardSprite = node.selectedSprite2 = node.selectedSprite3 = node.gameObject.AddComponent<UISprite>();
		node.buttonScale = node.gameObject.AddComponent<UIButtonScale>();
		node.selectedCircle = Child(node.gameObject, "Selected");
		bar.nodePrefab = node.gameObject;
		for (int hero = 0; hero < 4; hero++)
			bar.coloredOverdraw.Add(Add<ParticleSystem>(bar.gameObject, "Overdraw" + hero).gameObject);
		bar.characterColors.AddRange(new[] { Color.blue, Color.red, Color.green, Color.magenta, Color.grey });
	}

	// ---- the tower's card table and its card, wired by Wire below

	public static GameObject TowerKit()
	{
		GameObject kit = Prefab("Tower_3DKit");
		scr_CardTable table = Wire<scr_CardTable>(kit);
		table.emptyCard = CardPrefab();
		table.background.material = new Material((Shader)null);
		table.extraCardDeck.gameObject.AddComponent<BoxCollider>();
		for (int i = 0; i < 5; i++)
			table.powerButtonEmplacement.Add(Child(kit, "PowerButton" + i));
		return kit;
	}

	public static GameObject CardPrefab()
	{
		GameObject card = Prefab("Card");
		card.AddComponent<BoxCollider>();
		scr_Card script = Wire<scr_Card>(card);
		foreach (GameObject face in new[] { script.recto, script.verso, script.translucentRecto })
		{
			Material[] materials = new Material[5];
			for (int i = 0; i < 5; i++)
				materials[i] = new Material((Shader)null);
			face.AddComponent<MeshRenderer>().sharedMaterials = materials;
		}
		script.card = script.cardAnimator.gameObject;
		script.card.AddComponent<Animator>();
		script.glyphLockPrefab = Prefab("GlyphLock");
		Wire<scr_GlyphCard>(script.glyphLockPrefab).glyphAnimator = script.glyphLockPrefab.AddComponent<Animator>();
		script.cardIcons_Params.iconsPosition = new Vector3[8];
		return card;
	}

	// The talent tree's 3D kit: the talent man and his materials, the background.
	public static GameObject TalentTreeKit()
	{
		GameObject kit = Prefab("TalentTree_3DKit");
		scr_TalentTree_Kit3D_Wrapper wrapper = Wire<scr_TalentTree_Kit3D_Wrapper>(kit);
		wrapper.talentMan.AddComponent<Animator>();
		wrapper.talentManMesh = Child(wrapper.talentMan, "Mesh").AddComponent<MeshRenderer>();
		wrapper.talentManMesh.sharedMaterials = new[] { new Material((Shader)null), new Material((Shader)null), new Material((Shader)null) };
		wrapper.background = new Material((Shader)null);
		return kit;
	}

	// The talent tree's panel: a tree per section with its skills, its buttons and tweens wired
	// to the tree, the relic section's and the trap's panels.
	public static GameObject TalentTreePanel()
	{
		GameObject panel = Prefab("Panel_TalentTree");
		panel.AddComponent<UIPanel>();
		Wire(panel, typeof(scr_TalentTree));
		scr_TalentTree tree = panel.GetComponent<scr_TalentTree>();
		tree.passiveTreePrefab = SkillTree(TalentTree_SectionEnum.Passive, aptitudeCategoryEnum.Passive, "maxHealth1", "maxHealth2", null, "speedIncrease");
		tree.attackTreePrefab = SkillTree(TalentTree_SectionEnum.Basicattack, aptitudeCategoryEnum.BasicAttack, "extraDamage", "extraRange", null, "piercing");
		tree.mobilityTreePrefab = SkillTree(TalentTree_SectionEnum.Mobility, aptitudeCategoryEnum.Mobility, "jump", null, "bait");
		tree.prefabPassiveEnergy = tree.prefabAttackEnergy = tree.prefabMobilityEnergy = Prefab("EnergyLine");
		tree.prefabPassiveEnergy.AddComponent<scr_EnergyLine_Stretcher_TalentMan>().fillTime = 0.5f;
		TalentTree_ButtonParamaters buttons = tree.buttonParams;
		buttons.notEnoughManaWarningPanel.SetActive(false);
		buttons.buttonResume = tree.resumeButton;
		buttons.buttonResume.AddComponent<scr_UIKeyBindingRewired>();
		foreach (UIButton button in new[] { buttons.mainTreeButton.passiveButton, buttons.mainTreeButton.basicButton, buttons.mainTreeButton.mobilityButton, buttons.mainTreeButton.relicButton })
			button.gameObject.AddComponent<BoxCollider>();
		On(buttons.mainTreeButton.passiveButton.onClick, tree, "ClickOnPassive");
		On(buttons.mainTreeButton.basicButton.onClick, tree, "ClickOnBasic");
		On(buttons.mainTreeButton.mobilityButton.onClick, tree, "ClickOnMobility");
		On(buttons.mainTreeButton.relicButton.onClick, tree, "ClickOnRelic");
		On(tree.shopPanel_Params.shopScript.upgradeButton.onClick, tree, "BuyThisPower");
		On(tree.shopPanel_Params.shopScript.upgradeButtonDesactivated.onClick, tree, "ClickOnDisabledButton");
		On(tree.shopPanel_Params.shopScript.freeUpgradeButton.onClick, tree, "BuyFreeThisPower");
		// The tween players: the talent man's moves, then the section shown.
		foreach (UIPlayTween move in new[] { buttons.tweenPassive, buttons.tweenAttack, buttons.tweenMobility })
			On(move.onFinished, tree, "TweenChakraFinished");
		TalentTree_SectionEnum section = TalentTree_SectionEnum.Passive;
		foreach (UIPlayTween show in new[] { buttons.tweenShowPassive, buttons.tweenShowAttack, buttons.tweenShowMobility })
		{
			show.tweenTarget = tree.ui2D_Params.ui2dContainer;
			show.includeChildren = true;
			show.tweenGroup = (int)section++;
		}
		On(buttons.tweenShowPassive.onFinished, tree, "AutoSelectPassive");
		On(buttons.tweenShowAttack.onFinished, tree, "AutoSelectBasic");
		On(buttons.tweenShowMobility.onFinished, tree, "AutoSelectMobility");
		foreach (UIPlayTween shown in new[] { buttons.tweenShowPassive, buttons.tweenShowAttack, buttons.tweenShowMobility, buttons.tweenShowRelic, buttons.tweenBackToFull })
			On(shown.onFinished, tree, "UnlockTree");
		On(buttons.tweenBackToFull.onFinished, tree, "ShowMainTreeButtons");
		On(Button(tree.resumeButton), tree, "ClickOnBackToGame");
		On(Button(buttons.backToMainTreeButton.gameObject), tree, "ClickOnBackButton");
		On(Button(buttons.buttonBackToPause), tree, "ClickOnBackToPause");
		// The relic section's buttons: the next relic owned and the one shown equipped.
		On(Button(Child(tree.relicPanel_Params.relicPanelContainer, "Up")), tree, "ClickOnButtonUp");
		On(Button(Child(tree.relicPanel_Params.relicPanelContainer, "Equip")), tree, "EquipThisRelic");
		// The trap's panel: three skills to choose from.
		for (int i = 0; i < 3; i++)
		{
			GameObject go = Child(tree.losePanel_Params.LoseSkillPanelContainer, "Skill" + i);
			scr_LoseSkillSection skill = (scr_LoseSkillSection)Wire(go, typeof(scr_LoseSkillSection));
			On(Button(go), skill, "LoseButton");
			tree.losePanel_Params.skillsSections.Add(skill);
		}
		return panel;
	}

	// A section's tree, faded in by its group's tween: one skill point per power, each after the
	// one before it; null starts a new branch.
	public static GameObject SkillTree(TalentTree_SectionEnum section, aptitudeCategoryEnum type, params string[] powers)
	{
		GameObject root = Prefab(section + "Tree");
		root.AddComponent<UIPanel>();
		TweenAlpha fade = root.AddComponent<TweenAlpha>();
		fade.from = 0f;
		fade.duration = 0.3f;
		fade.tweenGroup = (int)section;
		fade.enabled = false;
		root.AddComponent<UISkillTree>().powerType = type;
		scr_SkillPoint previous = null;
		for (int i = 0; i < powers.Length; i++)
		{
			if (powers[i] == null)
			{
				previous = null;
				continue;
			}
			GameObject go = Child(root, powers[i]);
			go.AddComponent<BoxCollider>();
			go.AddComponent<scr_UIKeyNavigationOverride>();
			scr_SkillPoint point = (scr_SkillPoint)Wire(go, typeof(scr_SkillPoint));
			point.upgradeType = type;
			point.powerInternalName = powers[i];
			point.parameters.id = i;
			point.parameters.myPreviousSkillPoint = previous;
			point.cachedElements.fxEnergyLineStartDummy.gameObject.AddComponent<scr_UIGameObjectWrapper>();
			previous = point;
		}
		return root;
	}

	public static List<EventDelegate> Button(GameObject go)
	{
		return go.AddComponent<UIButton>().onClick;
	}

	public static void On(List<EventDelegate> list, MonoBehaviour target, string method)
	{
		list.Add(new EventDelegate(target, method));
	}

	// ---- wiring as the editor leaves a component in a scene or prefab

	// The parts of the game's own that a wired component gets; any other is left unset.
	static readonly Type[] parts = { typeof(scr_Cursor), typeof(scr_Panel_BlackSlider), typeof(scr_Panel_Cinematic),
		typeof(scr_CardDeck), typeof(scr_CardCarpet), typeof(scr_Panel_MenuWrapper), typeof(scr_GlyphKey), typeof(scr_CardAnimator),
		typeof(scr_HUDGlyphs), typeof(scr_HUDMobility), typeof(UITablePivot), typeof(scr_ExitButton), typeof(scr_LevelBar),
		typeof(scr_LevelPopup), typeof(scr_RewardAnimation), typeof(scr_HudXpSouls) };

	public static T Wire<T>(GameObject go) where T : Component
	{
		return (T)Wire(go, typeof(T));
	}

	// Each object it references is a child of its own, each serialized class is there, lists are
	// empty.
	public static Component Wire(GameObject go, Type type)
	{
		Component component = go.AddComponent(type);
		if (type.Assembly == typeof(scr_Card).Assembly)
			Fill(component, go, 0);
		return component;
	}

	static void Fill(object target, GameObject go, int depth)
	{
		for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
					continue;
				object value = f.GetValue(target);
				// A serialized class of the game's that the engine made with the component gets its
				// references too.
				if (value != null && f.FieldType.IsClass && f.FieldType.IsSerializable && f.FieldType.Assembly == typeof(scr_Card).Assembly && depth < 3)
					Fill(value, go, depth + 1);
				else if (value == null && (value = Made(f.FieldType, f.Name, go, depth)) != null)
					f.SetValue(target, value);
			}
	}

	static object Made(Type type, string name, GameObject go, int depth)
	{
		if (type == typeof(string))
			return "";
		if (type == typeof(GameObject))
			return Child(go, name);
		if (typeof(Component).IsAssignableFrom(type))
		{
			if (type.IsAbstract || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour))
				return null;
			if (type == typeof(Transform))
				return Child(go, name).transform;
			bool own = type.Assembly == typeof(scr_Card).Assembly;
			if (own && Array.IndexOf(parts, type) < 0)
				return null;
			Component made = Child(go, name).AddComponent(type);
			if (own)
				Fill(made, made.gameObject, depth + 1);
			return made;
		}
		if (type.IsArray)
			return Array.CreateInstance(type.GetElementType(), 0);
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			return Activator.CreateInstance(type);
		if (type.IsClass && type.IsSerializable && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type) && depth < 3 && type.GetConstructor(Type.EmptyTypes) != null)
		{
			object made = Activator.CreateInstance(type);
			Fill(made, go, depth + 1);
			return made;
		}
		return null;
	}

	// ---- wiring a prefab's references as its author would (scenes built by hand)

	// A panel prefab of the Resources folder, as the panel manager loads it.
	public static T Panel<T>(string name, int depth = 2) where T : Component
	{
		GameObject go = Prefab("Panel_" + name);
		if (typeof(T) != typeof(UIPanel))
			go.AddComponent<UIPanel>();
		Resources.assets["Panels/Panel_" + name] = go;
		return Wire(go.AddComponent<T>(), depth);
	}

	// The HUD, as the game's prefab holds it: its two key slots, the exit buttons of each side,
	// the target prompt and the aggro panel.
	public static scr_PanelLevel HudPanel()
	{
		scr_PanelLevel hud = Panel<scr_PanelLevel>("Level", 3);
		hud.hudComponents.resourcesKey.AddRange(new[] { Child(hud.gameObject, "Key0"), Child(hud.gameObject, "Key1") });
		hud.endRoomComponents.leftExitButton.side = LoF.controllerType.Left;
		hud.endRoomComponents.rightExitButton.side = LoF.controllerType.Right;
		hud.endRoomComponents.bothExitButton.side = LoF.controllerType.Both;
		Wire(hud.gameObject.AddComponent<scr_PromptTarget>());
		hud.gameObject.AddComponent<scr_AggroPanel>().aggroInfo = Child(hud.gameObject, "AggroInfo");
		return hud;
	}

	public static T Wire<T>(T component, int depth = 2) where T : Component
	{
		WireFields(component, component.gameObject, depth);
		return component;
	}

	static Component Above(GameObject owner, Type type)
	{
		for (Transform t = owner.transform; t != null; t = t.parent)
			if (t.GetComponent(type) != null)
				return t.GetComponent(type);
		return null;
	}

	// Each reference field left empty gets the component above it, or a child holding that
	// component (or a bare child for a GameObject); the game's own scripts made so are wired in turn.
	public static void WireFields(object target, GameObject owner, int depth)
	{
		for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true) || f.IsNotSerialized || f.IsInitOnly)
					continue;
				object value = f.GetValue(target);
				Type ft = f.FieldType;
				if (value == null && ft == typeof(GameObject))
					f.SetValue(target, Child(owner, f.Name));
				else if (value == null && typeof(Component).IsAssignableFrom(ft) && Above(owner, ft) != null)
					f.SetValue(target, Above(owner, ft));
				else if (value == null && typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && ft != typeof(Transform) && ft != typeof(Camera))
				{
					Component c = Child(owner, f.Name).AddComponent(ft);
					f.SetValue(target, c);
					if (c is Renderer)
						((Renderer)c).sharedMaterial = new Material((Shader)null);
					if (depth > 1 && ft.Assembly == typeof(scr_Avatar).Assembly)
						WireFields(c, c.gameObject, depth - 1);
				}
				else if (value != null && ft.IsClass && ft.Assembly == typeof(scr_Avatar).Assembly && !typeof(Object).IsAssignableFrom(ft) && depth > 0)
					WireFields(value, owner, depth);
			}
	}

	// ---- panel prefabs built by hand from NGUI parts

	// A panel's prefab, under Resources/Panels: kept out of the scene under an inactive holder.
	static GameObject panels;
	public static GameObject PanelPrefab(string name)
	{
		if (panels == null)
		{
			panels = new GameObject("[panels]");
			panels.SetActive(false);
		}
		GameObject panel = Child<UIPanel>(panels, "Panel_" + name).gameObject;
		Resources.assets["Panels/Panel_" + name] = panel;
		return panel;
	}

	public static T Child<T>(GameObject parent, string name) where T : Component
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child.GetComponent<T>() ?? child.AddComponent<T>();
	}
}
