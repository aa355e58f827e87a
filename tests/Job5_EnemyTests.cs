/*
 * Builds the first scene's managers, camera, pathfinder and hero templates in code, then a room
 * with a walled floor, an enemy manager and an aggro zone, and drives enemies through the engine
 * loop to check chasing, shooting, state choice, damage rules and buffs. Components go onto
 * inactive objects, get their serialized fields filled as the editor would, are wired, and only
 * then are activated, so their Awake runs on a complete setup. Each test calls BuildScene, Room
 * and Enemy, with states in priority order and conditions attached, and then EnterRoom, which
 * starts the run and wakes the enemy manager. Tests then read the enemy that scr_GOList
 * registered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class Job5_EnemyTests : GameTest
{
	// A component as the editor makes it: its serialized fields hold their defaults (empty
	// strings, lists and arrays, and an instance of each serializable class), never null.
	static T Add<T>(GameObject go) where T : Component
	{
		T c = go.AddComponent<T>();
		// For a component on an inactive object, whose Awake waits for activation, these defaults
		// are in place before Awake runs.
		Defaults(c, 0);
		return c;
	}

	/// <summary>
	/// Fills only serialized fields: public or [SerializeField], and neither readonly nor
	/// [NonSerialized]. A null string becomes "", an array becomes zero-length, a List&lt;&gt;
	/// becomes empty, and a concrete serializable plain class with a parameterless constructor
	/// becomes a new instance. It then descends into class values that are not collections or Unity
	/// objects, so nested parameter blocks are filled too.
	/// </summary>
	static void Defaults(object o, int depth)
	{
		// A serializable class holding a field of its own type would otherwise recurse without
		// end, creating a new instance at each level; past six levels, fields are left as they
		// are.
		if (depth > 6) return;
		// The walk stops at the engine's own assembly, leaving MonoBehaviour and its bases
		// untouched. DeclaredOnly, together with the base-type walk, visits each field once,
		// including private fields of the script's base classes.
		for (Type t = o.GetType(); t != null && t.Assembly != typeof(Component).Assembly && t != typeof(object); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
				Type ft = f.FieldType;
				object v = f.GetValue(o);
				if (v == null)
				{
					if (ft == typeof(string)) v = "";
					else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(ft);
					else if (ft.IsClass && !ft.IsAbstract && ft.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null) v = Activator.CreateInstance(ft);
					// Interfaces, abstract types, Unity objects and delegates match none of the
					// cases above, so they stay null.
					if (v == null) continue;
					f.SetValue(o, v);
				}
				// Values that were already set are descended into as well, so their own null lists
				// and strings are filled.
				if (ft.IsClass && ft.IsSerializable && ft != typeof(string) && !ft.IsArray && !typeof(IEnumerable).IsAssignableFrom(ft) && !typeof(UnityEngine.Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft))
					Defaults(v, depth + 1);
			}
	}

	/// <summary>
	/// Components added here wait to run Awake and OnEnable until the object and its parents are
	/// active.
	/// </summary>
	static GameObject Inactive(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		if (parent) go.transform.SetParent(parent, false);
		return go;
	}

	/// <summary>
	/// Templates hang under one inactive root, so they stay inactive in the hierarchy and their
	/// scripts don't run; they serve only as prefab references.
	/// </summary>
	static GameObject prefabs;
	static GameObject Prefab(string name)
	{
		// The implicit bool is Unity's null check, so a destroyed root also counts as missing.
		if (!prefabs) prefabs = Inactive("[prefabs]");
		GameObject go = new GameObject(name);
		go.transform.SetParent(prefabs.transform, false);
		return go;
	}

	// The first scene's managers, camera, pathfinder and the heroes' prefabs, as the scene holds them.
	static void BuildScene()
	{
		// Clearing the root makes this scene build its own, instead of parenting templates to an
		// earlier test's root.
		prefabs = null;
		// A fresh start of the game: the enemies' shared clock starts with the engine's.
		scr_NmeMain._LastTime = 0f;
		// The managers object is activated last, after every component on it has been added and
		// wired.
		GameObject managers = Inactive("Managers");
		Add<scr_main>(managers);
		// The game manager's Start is the boot (job 1), which has run before a room is entered.
		Add<scr_GameManager>(managers).enabled = false;
		Add<scr_GOList>(managers);
		Add<scr_DevManager>(managers);
		Add<scr_ResourceManager>(managers);
		Add<LoF_AudioManager>(managers);
		Add<scr_SaveManager>(managers);
		Add<scr_StatsManager>(managers);
		Add<scr_ScoreManager>(managers);
		scr_PowerInfoManager powers = Add<scr_PowerInfoManager>(managers);
		powers.attack.berzerk.materials = new[] { new Material((Shader)null) };
		// Each power is named after its manager's type and its index in that manager's list: the
		// third power of a manager of type X becomes "X2". Names therefore differ across the three
		// managers.
		foreach (scr_PowerManager manager in new scr_PowerManager[] { powers.mobility, powers.passive, powers.attack })
			foreach (scr_Power power in manager.GetAllPower())
				power.internalName = manager.GetType().Name + manager.GetAllPower().IndexOf(power);
		Add<scr_ChallengeData>(managers);
		Add<scr_Analytic>(managers);
		scr_LootManager loot = Add<scr_LootManager>(managers);
		loot.lootManaHighPerf = Prefab("Mana");
		Add<scr_Loot_Mana>(loot.lootManaHighPerf);

		Add<scr_Pooler>(managers);
		Add<scr_PerformanceManager>(managers);
		Add<scr_UserInput>(managers);
		Add<ControlsPrefManager>(managers);
		foreach (string side in new[] { "LeftController", "RightController" })
		{
			// The stick is activated at once, but it stays inactive in the hierarchy until its
			// parent, the managers object, is activated.
			GameObject stick = Inactive(side, managers.transform);
			ControllerScript controller = Add<ControllerScript>(stick);
			// Background and knob are separate root objects, not children of the stick.
			controller.background = Add<UISprite>(new GameObject("Background"));
			controller.knob = Add<UISprite>(new GameObject("Knob"));
			stick.SetActive(true);
		}

		scr_MiscellaneousManager misc = Add<scr_MiscellaneousManager>(managers);
		GameObject bar = Prefab("HealthBar");
		GameObject fill = new GameObject("Fill");
		fill.transform.SetParent(bar.transform, false);
		Add<scr_HealthBar_V2>(bar).fill = fill.transform;
		// All five slots refer to the same template, so any slot read gives a bar whose fill is
		// wired.
		misc.healthBarPrefabs = new[] { bar, bar, bar, bar, bar };

		GameObject cam = Inactive("Main Camera");
		cam.AddComponent<Camera>();
		GameObject vignette = new GameObject("Vignette");
		vignette.transform.SetParent(cam.transform, false);
		vignette.AddComponent<UIPanel>();
		Add<scr_Vigneting>(vignette);
		scr_Cursor cursor = Add<scr_Cursor>(cam);
		cursor.cursor = Add<UISprite>(new GameObject("Cursor"));
		scr_CameraScript camera = Add<scr_CameraScript>(cam);
		camera.cursor = cursor;
		camera.hitGrayFX = new GameObject("HitGray");
		camera.hardToKillGrayFX = new GameObject("HardToKillGray");

		GameObject indicators = Inactive("Indicators");
		scr_OffScreen_Indicator_Manager ind = Add<scr_OffScreen_Indicator_Manager>(indicators);
		ind.indicatorContainer = indicators;
		ind.indicatorPrefab = Prefab("Indicator");
		Add<scr_OffScreen_Indicator>(ind.indicatorPrefab);
		// The indicator manager gets one entry for standard enemies and one for aggro zones.
		ind.itemToDisplay.Add(new scr_OffScreen_Indicator_SubManager { type = IndicatorsTypeEnum.NmeStandard });
		ind.itemToDisplay.Add(new scr_OffScreen_Indicator_SubManager { type = IndicatorsTypeEnum.AggroZone });

		scr_Player player = Add<scr_Player>(managers);
		player.rewardManagerPrefab = Prefab("RewardManager");
		Add<scr_LevelUnlockManager>(player.rewardManagerPrefab);
		player.aeonPrefab = Avatar<scr_Avatar_Aeon>("Aeon");
		player.bigMoPrefab = Avatar<scr_Avatar_BigMo>("BigMo");
		player.mukaiPrefab = Avatar<scr_Avatar_Mukai>("Mukai");
		player.rasimovPrefab = Avatar<scr_Avatar_Rasimov>("Rasimov");

		GameObject astar = Inactive("A*");
		// Only the obstacle layer's bit is set (1 << n sets bit n alone), so the wall blocks the
		// graph while the ground layer does not.
		astar.AddComponent<AstarPath>().graphs[0].mask = 1 << LoF.Layer.Obstacle;

		managers.SetActive(true);
		cam.SetActive(true);
		indicators.SetActive(true);
		astar.SetActive(true);
	}

	/// <summary>
	/// A hero template tagged Player, with character controller, animator, shaderless material, 5
	/// starting health and one skinned mesh child; Mukai also gets a spirit child holding a link
	/// object.
	/// </summary>
	static GameObject Avatar<T>(string name) where T : scr_Avatar
	{
		GameObject go = Prefab(name);
		go.tag = "Player";
		go.AddComponent<CharacterController>();
		T avatar = Add<T>(go);
		if (avatar is scr_Avatar_Mukai)
		{
			GameObject spirit = new GameObject("Spirit");
			spirit.transform.SetParent(go.transform, false);
			(avatar as scr_Avatar_Mukai).attackSpirit = spirit;
			Add<scr_MukaiAttackSpirit>(spirit).link = new GameObject("Link");
		}
		avatar.animator = go.AddComponent<Animator>();
		avatar.originalMat = new Material((Shader)null);
		avatar.startingHealth = 5;
		GameObject mesh = new GameObject("Mesh");
		mesh.transform.SetParent(go.transform, false);
		mesh.AddComponent<SkinnedMeshRenderer>();
		avatar.meshes.Add(mesh);
		return go;
	}

	// The level as the card table leaves it once a room is entered (the level's own state needs
	// the level's scenes and panels, which are engine assets).
	class InRoom : scr_GameState
	{
		/// <summary>
		/// The state reads as in-game and inside a room.
		/// </summary>
		public InRoom() { name = "Level"; currentGlobalState = LoF.globalState.inGame; currentLevelState = LoF.inGameState.Room; }
	}

	/// <summary>
	/// One entry per Difficulty value, each carrying v. Floats(4f) gives 4 on every difficulty, so
	/// the tests don't depend on which difficulty is current.
	/// </summary>
	static List<DifficultyToFloat> Floats(float v)
	{
		var l = new List<DifficultyToFloat>();
		foreach (Difficulty d in Enum.GetValues(typeof(Difficulty))) l.Add(new DifficultyToFloat { difficulty = d, value = v });
		return l;
	}

	static List<DifficultyToInt> Ints(int v)
	{
		var l = new List<DifficultyToInt>();
		foreach (Difficulty d in Enum.GetValues(typeof(Difficulty))) l.Add(new DifficultyToInt { difficulty = d, value = v });
		return l;
	}

	// A room of the level: its ground, a wall across x = 5, and its enemy manager with one aggro
	// zone around the middle.
	static scr_AggroCylinder Room()
	{
		GameObject room = new GameObject("Room");
		GameObject ground = new GameObject("Ground");
		ground.layer = LoF.Layer.Ground;
		ground.transform.SetParent(room.transform, false);
		ground.transform.position = new Vector3(0f, -0.5f, 0f);
		// A box centred at y = -0.5 with height 1 has its top face at y = 0, and spans x and z
		// from -20 to 20.
		ground.AddComponent<BoxCollider>().size = new Vector3(40f, 1f, 40f);
		GameObject wall = new GameObject("Wall");
		wall.layer = LoF.Layer.Obstacle;
		wall.transform.SetParent(room.transform, false);
		wall.transform.position = new Vector3(5f, 1f, 0f);
		// The wall spans x 4.5 to 5.5, y 0 to 2 and z -4 to 4. An enemy at x = 10 reaching the
		// hero near the origin has to pass beyond |z| = 4, which the first test measures.
		wall.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 8f);
		// The manager stays inactive while its zone and enemies are hung under it; EnterRoom wakes
		// it.
		Add<scr_EnemyManager>(Inactive("EnemyManager", room.transform));
		GameObject zone = new GameObject("AggroZone");
		zone.transform.SetParent(room.transform.Find("EnemyManager"), false);
		CapsuleCollider area = zone.AddComponent<CapsuleCollider>();
		area.isTrigger = true;
		area.radius = 12f;
		return Add<scr_AggroCylinder>(zone);
	}

	// The run's start and the room's entry: powers and resources set up (the rest of the run's
	// start reads the talent tree panel, an engine asset), the level in the room, the hero shown.
	static scr_Avatar EnterRoom(scr_AggroCylinder zone)
	{
		EngineLoop.Run(2);
		scr_PowerInfoManager powers = scr_PowerInfoManager.instance;
		// In every manager, PreInit runs before RefreshStatus, in the order mobility, passive,
		// attack.
		foreach (scr_PowerManager manager in new scr_PowerManager[] { powers.mobility, powers.passive, powers.attack })
		{
			manager.PreInit();
			manager.RefreshStatus();
		}
		scr_Avatar avatar = scr_GOList.Instance.GetCurrentAvatarScript();
		avatar.StartGame();
		scr_GameManager.Instance.currentGameState = new InRoom();
		scr_Player.Instance.EnableChar(true);
		// The enemy manager wakes only after the hero has started and the room state is set.
		zone.transform.parent.gameObject.SetActive(true);
		EngineLoop.RunFor(0.5f);
		return avatar;
	}

	// An enemy of the zone as its prefab holds it: body and trigger capsules, rigidbody, animator,
	// health and speed per difficulty, ragdoll prefab, and its states in priority order (a ranged
	// attack fires a shot prefab).
	static scr_NmeMain Enemy(scr_AggroCylinder zone, Vector3 position, params Type[] states)
	{
		// Built inactive under the zone, so it wakes with the enemy manager.
		GameObject go = Inactive("Enemy_ID_001", zone.transform);
		go.tag = "nme";
		go.layer = LoF.Layer.EnemyGround;
		go.transform.position = position;
		scr_NmeMain nme = Add<scr_NmeMain>(go);
		CapsuleCollider trigger = go.AddComponent<CapsuleCollider>();
		trigger.isTrigger = true;
		trigger.radius = 1f;
		// With Y and rotation frozen, the body slides on the ground plane and can't tip over; its
		// heading is left to code.
		go.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
		go.AddComponent<Animator>();
		// Three entries of 30: three hits of 10 kill it.
		nme.healthParameters.healths = new List<float> { 30f, 30f, 30f };
		nme.movingParameters.speedByDifficulty = Floats(4f);
		nme.generalParameters.meleeDamageDealedByDifficulty = Ints(1);
		GameObject ragdoll = Prefab("Enemy_Ragdoll");
		Add<scr_Ragdoll>(ragdoll);
		nme.deathParameters.useRagdoll = true;
		nme.deathParameters.ragdoll = ragdoll;
		// behaviorList follows argument order, so behaviorList[0] is the first type passed.
		foreach (Type t in states)
		{
			scr_BehaviorState state = (scr_BehaviorState)go.AddComponent(t);
			// AddComponent(Type) bypasses Add<T>, so defaults are filled here.
			Defaults(state, 0);
			nme.behaviorList.Add(state);
			if (state is State_RangedAttack)
			{
				// Each ranged state gets its own shot template: a kinematic trigger sphere.
				state.generalParameters.projectile = Prefab("NmeShot");
				state.generalParameters.projectile.AddComponent<SphereCollider>().isTrigger = true;
				state.generalParameters.projectile.AddComponent<Rigidbody>().isKinematic = true;
				Add<scr_Projectile>(state.generalParameters.projectile).basicParam = new ProjectileBasicData(12f, 1, false, false, false, 3f);
			}
		}
		return nme;
	}

	static T Condition<T>(Action<T> set) where T : State_MainCondition
	{
		// Conditions are ScriptableObjects: created, given defaults, then configured by the
		// callback.
		T condition = ScriptableObject.CreateInstance<T>();
		Defaults(condition, 0);
		set(condition);
		return condition;
	}

	/// <summary>
	/// The source string is what immunity compares: in the damage test a "Trap" hit passes where
	/// "BasicAttack" is blocked.
	/// </summary>
	static LoF.HitData Hit(float damage, string source, bool relic = false)
	{
		return new LoF.HitData(relic, damage, false, false, false, Vector3.zero, null, source);
	}

	static float Distance(scr_NmeMain nme, scr_Avatar avatar)
	{
		return Vector3.Distance(nme.transform.position, avatar.tr.position);
	}

	[Fact]
	public void Enemy_ChasesAndShootsTheAvatar_ThenDiesLeavingRagdollAndLoot()
	{
		BuildScene();
		scr_AggroCylinder zone = Room();
		// The enemy starts at x = 10, across the wall from the hero.
		scr_NmeMain nme = Enemy(zone, new Vector3(10f, 0f, 0f), typeof(State_RangedAttack), typeof(State_BurstCombatInArea));
		// The ranged attack may run only within 6 units and once per second; otherwise the chase
		// state runs.
		nme.behaviorList[0].conditionList.Add(Condition<State_ConditionDistance>(c => c.distanceFromAvatar = 6f));
		nme.behaviorList[0].conditionList.Add(Condition<State_ConditionCooldown>(c => c.fixedCooldownDurationByDifficulty = Floats(1f)));
		scr_Avatar avatar = EnterRoom(zone);

		// Exactly one enemy is registered, and the later checks use that registered instance.
		nme = Assert.Single(scr_GOList.Instance.nmes);
		Assert.Equal(zone, nme.myAggroZone);
		float detour = 0f;
		// Over 300 steps, detour keeps the largest |z| the enemy reached.
		for (int i = 0; i < 300; i++, EngineLoop.Step())
			detour = Mathf.Max(detour, Mathf.Abs(nme.transform.position.z));
		Assert.True(detour > 4f);
		// The enemy ends within the attack's 6-unit range.
		Assert.InRange(Distance(nme, avatar), 0f, 6f);
		// The hero was hit but not killed: health 1 to 4 of 5.
		Assert.InRange(avatar.health, 1, avatar.startingHealth - 1);

		int mana = 0;
		// Subscribed before the kill, so the mana dropped at death is counted.
		scr_LootManager.instance.manaSpawned += n => mana += n;
		for (int i = 0; i < 3; i++)
			Assert.True(nme.ReceiveDamage(Hit(10f, "BasicAttack")));
		Assert.True(nme.Dead);
		Assert.True(mana > 0);
		Assert.Empty(scr_GOList.Instance.nmes);
		Assert.True(zone.IsCleared);
		EngineLoop.RunFor(1f);
		// A destroyed Unity object compares as false.
		Assert.False(nme.gameObject);
		// The ragdoll outlives the enemy under the room.
		Assert.NotNull(zone.transform.parent.GetComponentInChildren<scr_Ragdoll>());
	}

	// Without the animation event the shot leaves as the attack starts, toward the avatar
	// whatever the enemy's heading.
	[Fact]
	public void RangedAttack_ShootsTowardTheAvatar()
	{
		BuildScene();
		scr_AggroCylinder zone = Room();
		// At x = -8 the wall at x = 5 is not between enemy and hero.
		Enemy(zone, new Vector3(-8f, 0f, 0f), typeof(State_RangedAttack));
		scr_Avatar avatar = EnterRoom(zone);
		Vector3 aim = avatar.tr.position - scr_GOList.Instance.nmes[0].transform.position;
		// Flattened so shots are compared on the horizontal plane only.
		aim.y = 0f;
		scr_Projectile[] shots = UnityEngine.Object.FindObjectsOfType<scr_Projectile>();
		Assert.NotEmpty(shots);
		foreach (scr_Projectile shot in shots)
			Assert.InRange(Vector3.Angle(aim, shot.transform.forward), 0f, 1f);
	}

	[Fact]
	public void StateMachine_SkipsAStateThatCannotRun_AndStartsTheStateAnEndingOneHandsOverTo()
	{
		BuildScene();
		scr_AggroCylinder zone = Room();
		// Attack, then chase, then a third state with no conditions.
		scr_NmeMain nme = Enemy(zone, new Vector3(8f, 0f, 0f), typeof(State_RangedAttack), typeof(State_BurstCombatInArea), typeof(State_BurstCombatInArea));
		scr_BehaviorState attack = nme.behaviorList[0], chase = nme.behaviorList[1];
		attack.conditionList.Add(Condition<State_ConditionCooldown>(c => { c.fixedCooldownDurationByDifficulty = Floats(100f); c.newStartOnCooldown = 1f; }));
		chase.conditionList.Add(Condition<State_ConditionHealth>(c => c.hpChecked = 20f));
		chase.resetCooldownParams.useResetCooldown = true;
		chase.resetCooldownParams.stateToReset = attack;
		EnterRoom(zone);
		nme = scr_GOList.Instance.nmes[0];
		// With the attack on its 100-second cooldown, the chase runs because health 30 is not
		// below 20.
		Assert.Same(nme.behaviorList[1], nme.currentBehavior);

		// Below 20 the chase can no longer run: the next state takes over, and the chase's end
		// resets the attack's cooldown, so the attack, first in the list, runs instead.
		nme.ReceiveDamage(Hit(15f, "BasicAttack"));
		// 30 - 15 = 15 is below 20; one step is enough for the switch.
		EngineLoop.Step();
		Assert.Same(nme.behaviorList[0], nme.currentBehavior);
	}

	[Fact]
	public void Damage_IsBlockedByImmunityButItsWeakness_AndAShieldTakesThePowerHitThatBreaksIt()
	{
		BuildScene();
		scr_AggroCylinder zone = Room();
		scr_NmeMain nme = Enemy(zone, new Vector3(8f, 0f, 0f), typeof(State_BurstCombatInArea));
		nme.shieldParams.useShield = true;
		nme.shieldParams.destroyOnlyByPower = true;
		EnterRoom(zone);
		nme = scr_GOList.Instance.nmes[0];

		nme.AddBuff(new Nme_BuffItem_Immunity("Immune", "Trap", 0f));
		// The immunity blocks a basic attack outright, and the shield stays.
		Assert.False(nme.ReceiveDamage(Hit(10f, "BasicAttack")));
		Assert.True(nme.GetShielded());
		// A "Trap" hit gets through the immunity, but the shield takes it and breaks.
		Assert.False(nme.ReceiveDamage(Hit(10f, "Trap")));
		Assert.False(nme.GetShielded());
		Assert.True(nme.ReceiveDamage(Hit(10f, "Trap")));
		// Immunity still blocks basic attacks once the shield is gone.
		Assert.False(nme.ReceiveDamage(Hit(10f, "BasicAttack")));
		// Only one hit landed: 30 - 10 = 20.
		Assert.Equal(20f, nme.healthParameters.realHealth);
	}

	[Fact]
	public void Buffs_EndAfterTheirTime_AndAllEndAtDeath()
	{
		BuildScene();
		scr_AggroCylinder zone = Room();
		Enemy(zone, new Vector3(8f, 0f, 0f), typeof(State_BurstCombatInArea));
		EnterRoom(zone);
		scr_NmeMain nme = scr_GOList.Instance.nmes[0];

		float speed = nme.movingParameters.Speed;
		nme.AddBuff(new Nme_BuffItem_SpeedItem("Haste", 2f, 0.5f));
		// A factor of 2 doubles the speed at once.
		Assert.Equal(speed * 2f, nme.movingParameters.Speed);
		// 0.6 s exceeds the buff's 0.5 s.
		EngineLoop.RunFor(0.6f);
		Assert.Null(nme.GetBuff("Haste"));
		Assert.Equal(speed, nme.movingParameters.Speed);

		int ended = 0;
		foreach (string name in new[] { "A", "B", "C" })
			nme.AddBuff(new Nme_BuffItem_SpeedItem(name, 1f)).endCallback = b => ended++;
		// 100 exceeds the 30 health, so death ends each buff and its callback runs once.
		nme.ReceiveDamage(Hit(100f, "BasicAttack"));
		Assert.Equal(3, ended);
	}
}
