// Job 4: the avatar and its powers, from the avatar's Update on the input stand-in's keys and mouse
// to movement, shots, dashes, damage and death.
using System;
using System.Collections.Generic;
using System.Reflection;
using LoF;
using UnityEngine;
using Xunit;
using static TestScenes;

public class Job4_AvatarTests : GameTest
{
	[Fact]
	public void AvatarMovesShootsAnEnemyAndDashesOnTheKeysAndMouse()
	{
		scr_Avatar avatar = StartScene();
		Vector3 start = avatar.tr.position;
		Hold(KeyCode.W, 0.5f);
		// Up the screen is forward and right on the isometric ground.
		Vector3 moved = avatar.tr.position - start;
		Assert.True(moved.x > 1f && Mathf.Abs(moved.x - moved.z) < 0.01f, "moved " + moved);

		// Three shots of 1 damage in half a second, 0.2 s apart, fly to the enemy and hit it.
		scr_NmeMain nme = Enemy(avatar.tr.position + new Vector3(4f, 0f, 0f), 10f);
		Aim(nme.tr.position);
		Hold(KeyCode.Mouse0, 0.5f);
		EngineLoop.RunFor(0.5f);
		Assert.Equal(7f, nme.healthParameters.realHealth);

		Vector3 target = avatar.tr.position + new Vector3(-4f, 0f, 0f);
		Aim(target);
		Hold(KeyCode.Space, 0f);
		EngineLoop.RunFor(1f);
		Assert.Equal(1, avatar.numberOfMobilityCharge);
		Assert.True((avatar.tr.position - target).magnitude < 0.2f, "at " + avatar.tr.position);

		// The glyph: the boomerang blade is thrown at the enemy and comes back.
		Aim(nme.tr.position);
		Hold(KeyCode.Mouse1, 0f);
		Assert.Equal(0, avatar.numberOfRelicCharge);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<scr_BoomerangProjectile>());
		EngineLoop.RunFor(3f);
		Assert.Null(UnityEngine.Object.FindObjectOfType<scr_BoomerangProjectile>());
		Assert.Equal(5f, nme.healthParameters.realHealth);
	}

	// Each hero's own basic attack: the beam, the slash and the flames.
	[Theory]
	[InlineData(CharacterEnum.BigMo)]
	[InlineData(CharacterEnum.Mukai)]
	[InlineData(CharacterEnum.Rasimov)]
	public void EachHerosBasicAttackHurtsTheEnemy(CharacterEnum hero)
	{
		scr_Avatar avatar = StartScene(hero);
		scr_NmeMain nme = Enemy(avatar.tr.position + new Vector3(2f, 0f, 0f), 10f);
		Aim(nme.tr.position);
		Hold(KeyCode.Mouse0, 0.5f);
		EngineLoop.RunFor(0.5f);
		Assert.True(nme.healthParameters.realHealth < 10f, hero + " left the enemy at " + nme.healthParameters.realHealth);
	}

	// With no charge left a dash spends a power point; with none of either it is refused.
	[Theory]
	[InlineData(0, false)]
	[InlineData(1, true)]
	public void DashWithoutChargeSpendsPowerOrIsRefused(int powers, bool dashes)
	{
		scr_Avatar avatar = StartScene();
		// Power points as a pickup gives them.
		scr_ResourceManager.Instance.SetResourceChanges(resourceType.Power, powers);
		for (int i = 0; i < 2; i++)
			Dash(avatar, new Vector3(3f, 0f, 0f));
		Assert.Equal(0, avatar.numberOfMobilityCharge);
		Vector3 before = avatar.tr.position;
		Dash(avatar, new Vector3(3f, 0f, 0f));
		Assert.Equal(0, avatar.powers);
		Assert.Equal(dashes, (avatar.tr.position - before).magnitude > 2.8f);
	}

	// A hit takes health and leaves the avatar invulnerable for a while; the hit that takes the
	// last health kills it, and a dead avatar no longer moves.
	[Fact]
	public void HitsTakeHealthExceptWhileInvulnerableAndKillAtZero()
	{
		scr_Avatar avatar = StartScene();
		Shoot(avatar, 3);
		Assert.Equal(3, avatar.health);
		Shoot(avatar, 3);
		Assert.Equal(3, avatar.health);
		EngineLoop.RunFor(1f);
		Shoot(avatar, 3);
		Assert.Equal(0, avatar.health);
		Assert.True(avatar.GetDeath());
		Vector3 at = avatar.tr.position;
		Hold(KeyCode.W, 0.5f);
		Assert.Equal(at, avatar.tr.position);
	}

	// A mobility power bought in the talent tree turns the dash into a jump that lands on the
	// target and hurts the enemies around it.
	[Fact]
	public void JumpPowerLandsOnTheTargetAndHurtsTheEnemiesAround()
	{
		scr_Avatar avatar = StartScene();
		scr_MobilityManager mobility = scr_PowerInfoManager.instance.mobility;
		mobility.SetActive(mobility.jump);
		scr_NmeMain nme = Enemy(avatar.tr.position + new Vector3(4f, 0f, 0f), 10f);
		Dash(avatar, new Vector3(3f, 0f, 0f));
		EngineLoop.RunFor(1f);
		Assert.True((avatar.tr.position - nme.tr.position).magnitude < 1.5f, "at " + avatar.tr.position);
		Assert.Equal(1, avatar.numberOfMobilityCharge);
		Assert.Equal(7f, nme.healthParameters.realHealth);
	}

	// Statuses that enemies set: a stun stops the avatar; inverted controls turn its movement
	// around, for good when given no duration.
	[Fact]
	public void StunStopsAndInvertedControlsTurnTheMovement()
	{
		scr_Avatar avatar = StartScene();
		avatar.SetStunned(1f);
		Vector3 at = avatar.tr.position;
		Hold(KeyCode.W, 0.5f);
		Assert.Equal(at, avatar.tr.position);
		EngineLoop.RunFor(1f);

		avatar.SetInvertedControls(0f);
		EngineLoop.RunFor(1f);
		at = avatar.tr.position;
		Hold(KeyCode.W, 0.5f);
		Vector3 moved = avatar.tr.position - at;
		Assert.True(moved.x < -1f && moved.z < -1f, "moved " + moved);
	}

	static void Hold(KeyCode key, float seconds)
	{
		Input.SetKey(key, true);
		EngineLoop.Step();
		EngineLoop.RunFor(seconds);
		Input.SetKey(key, false);
		EngineLoop.Step();
	}

	static void Aim(Vector3 ground)
	{
		Input.SetMousePosition(scr_GOList.Instance.GetCameraScript().MyCamera.WorldToScreenPoint(ground));
	}

	static void Dash(scr_Avatar avatar, Vector3 by)
	{
		Aim(avatar.tr.position + by);
		Hold(KeyCode.Space, 0f);
		EngineLoop.RunFor(0.5f);
	}

	// An enemy's shot, as its ranged attack fires it, flying into the avatar.
	static void Shoot(scr_Avatar avatar, int damage)
	{
		GameObject go = Prefab("EnemyShot");
		go.layer = Layer.ProjectileEnemy;
		go.AddComponent<SphereCollider>().isTrigger = true;
		scr_Projectile shot = Add<scr_Projectile>(go);
		shot.basicParam = new ProjectileBasicData(10f, damage, false, false, false, 2f);
		Vector3 from = avatar.tr.position + new Vector3(0f, 1f, -3f);
		UnityEngine.Object.Instantiate(go, from, Quaternion.LookRotation(Vector3.forward));
		EngineLoop.RunFor(0.5f);
	}

	// What the Start scene holds for the avatar's path: the session's managers, the camera and
	// the avatar prefab; then the avatar is put in a combat room as the level does.
	static scr_Avatar StartScene(CharacterEnum hero = CharacterEnum.Aeon)
	{
		GameObject main = new GameObject("Main");
		main.SetActive(false);
		Add<scr_main>(main);
		scr_DevManager dev = Add<scr_DevManager>(Child(main, "DevManager"));
		// The PC build: the PC interface and the keyboard and mouse controls.
		dev.forcePcInterface = true;
		dev.forcePcControls = true;
		Add<scr_SaveManager>(Child(main, "SaveManager"));
		// The boot that the game manager's Start runs is job 1's, not on this path.
		Add<scr_GameManager>(Child(main, "GameManager")).enabled = false;
		Add<scr_StatsManager>(Child(main, "StatsManager"));
		Add<scr_GOList>(Child(main, "GOList"));
		scr_Player player = Add<scr_Player>(Child(main, "Player"));
		player.rewardManagerPrefab = Prefab("RewardManager");
		Add<scr_LevelUnlockManager>(player.rewardManagerPrefab);
		player.aeonPrefab = HeroPrefab(CharacterEnum.Aeon);
		player.bigMoPrefab = HeroPrefab(CharacterEnum.BigMo);
		player.mukaiPrefab = HeroPrefab(CharacterEnum.Mukai);
		player.rasimovPrefab = HeroPrefab(CharacterEnum.Rasimov);
		PowerInfoManager(Child(main, "PowerInfoManager"));
		Add<scr_PerformanceManager>(Child(main, "PerformanceManager"));
		Add<scr_ResourceManager>(Child(main, "ResourceManager"));
		Add<scr_ScoreManager>(Child(main, "ScoreManager"));
		Add<LoF_AudioManager>(Child(main, "AudioManager"));
		Add<scr_Analytic>(Child(main, "Analytic"));
		Add<scr_VideoManager>(Child(main, "VideoManager"));
		Add<ControlsPrefManager>(Child(main, "ControlsPrefManager"));
		Add<scr_ChallengeData>(Child(main, "ChallengeData"));
		scr_BasicAttackGroupProjectile group = Add<scr_BasicAttackGroupProjectile>(Child(main, "BasicAttackGroupProjectile"));
		group.rasimovProjectilePrefab = ProjectilePrefab<scr_BasicAttackProjectile_Rasimov>();
		scr_Pooler pooler = Add<scr_Pooler>(Child(main, "Pooler"));
		pooler.poolableProjPrefabs.Add(new poolable { prefab = player.aeonPrefab.GetComponent<scr_Avatar_Aeon>().projectilePrefab });
		pooler.poolableProjPrefabs.Add(new poolable { prefab = group.rasimovProjectilePrefab });
		scr_MiscellaneousManager misc = Add<scr_MiscellaneousManager>(Child(main, "MiscellaneousManager"));
		misc.healthBarPrefabs = new[] { HealthBarPrefab() };
		misc.standardPushback = misc.specialPushback = ScriptableObject.CreateInstance<scr_Pushback>();
		PanelManager(Child(main, "PanelManager"));
		FloatingTextManager(Child(main, "FloatingTextManager"));
		Add<UIPanel>(Child(main, "Vignette")).gameObject.AddComponent<scr_Vigneting>();
		scr_OffScreen_Indicator_Manager indicators = Add<scr_OffScreen_Indicator_Manager>(Child(main, "OffScreenIndicators"));
		indicators.indicatorContainer = indicators.gameObject;
		indicators.indicatorPrefab = Prefab("Indicator");
		Add<scr_OffScreen_Indicator>(indicators.indicatorPrefab);
		UserInput(Child(main, "UserInput"));
		Camera(Child(main, "Camera"));
		main.SetActive(true);

		EngineLoop.Step();
		// A new run, as GameManager.InitializePowerStatus and the character selection start it
		// (the unlocks and the talent tree are job 2's): powers reset and the avatar's resources.
		scr_GOList.Instance.currentCharacter = hero;
		scr_PowerInfoManager powers = scr_PowerInfoManager.instance;
		powers.relics.InitializeManager(false);
		foreach (scr_PowerManager manager in new scr_PowerManager[] { powers.mobility, powers.passive, powers.attack })
		{
			manager.PreInit();
			manager.RefreshStatus();
		}
		scr_GOList.Instance.GetCurrentAvatarScript().StartGame();
		// The gym, the program's state that puts the avatar in play without a level: it adds the
		// HUD and enables the avatar. The level's room entry is job 3's; its combat room is made
		// current here as the level does.
		scr_GameManager.Instance.currentGameState = new scr_Gym(0);
		CombatRoom();
		EngineLoop.RunFor(1f);
		return scr_GOList.Instance.GetCurrentAvatarScript();
	}

	// A combat room with its floor, made current as the level does when the avatar enters it.
	static scr_Room CombatRoom()
	{
		GameObject go = new GameObject("Room");
		go.SetActive(false);
		GameObject floor = Child(go, "Floor");
		floor.layer = Layer.Ground;
		floor.tag = "ground";
		floor.AddComponent<BoxCollider>().size = new Vector3(40f, 1f, 40f);
		floor.transform.position = new Vector3(0f, -0.5f, 0f);
		scr_Room room = Add<scr_Room>(go);
		go.SetActive(true);
		room.myConfig = new scr_RoomConfig(1) { roomType = roomTypeEnum.Combat };
		scr_GOList.Instance.rooms.Add(room);
		scr_GOList.Instance.currentActiveRoom = room;
		return room;
	}

	// An enemy as its prefab holds it, spawned at a position.
	static scr_NmeMain Enemy(Vector3 position, float health)
	{
		GameObject go = Prefab("Enemy");
		go.tag = "nme";
		go.layer = Layer.EnemyGround;
		go.AddComponent<Rigidbody>();
		go.AddComponent<CapsuleCollider>();
		CapsuleCollider hitbox = go.AddComponent<CapsuleCollider>();
		hitbox.isTrigger = true;
		hitbox.radius = 0.6f;
		scr_NmeMain nme = Add<scr_NmeMain>(go);
		nme.generalParameters.dontShowIndicator = true;
		nme.behaviorList.Add(Add<scr_BehaviorState>(go));
		for (int i = 0; i < 4; i++)
			nme.healthParameters.healths.Add(health);
		return UnityEngine.Object.Instantiate(go, position, Quaternion.identity).GetComponent<scr_NmeMain>();
	}

	static GameObject HealthBarPrefab()
	{
		GameObject go = Prefab("HealthBar");
		Add<scr_HealthBar_V2>(go).fill = Child(go, "Fill").transform;
		return go;
	}

	static void PanelManager(GameObject go)
	{
		scr_PanelManager panels = Add<scr_PanelManager>(go);
		panels.container2d = Child(go, "Container2D");
		panels.sidebars = Add<scr_Panel_Cinematic>(Child(go, "Sidebars"));
		panels.sidebars.forSideBars = true;
		Add<UIPanel>(panels.sidebars.gameObject);
		panels.blackSlider = Add<scr_Panel_BlackSlider>(Child(go, "BlackSlider"));
		Resources.assets["Panels/Panel_Level"] = LevelPanelPrefab();
	}

	// The HUD of a room; every reference of the prefab is set.
	static GameObject LevelPanelPrefab()
	{
		GameObject go = Prefab("Panel_Level");
		Add<UIPanel>(go);
		scr_PanelLevel level = Add<scr_PanelLevel>(go);
		Wire(level, go, 0);
		level.hudGlyphScript = Add<scr_HUDGlyphs>(Child(go, "Glyphs"));
		level.hudMobilityScript = Add<scr_HUDMobility>(Child(go, "Mobility"));
		level.hudComponents.resourcesKey.Add(Child(go, "Key1"));
		level.hudComponents.resourcesKey.Add(Child(go, "Key2"));
		level.hudMobilityScript.icon = level.hudMobilityScript.gameObject.AddComponent<MeshRenderer>();
		scr_PromptTarget prompt = Add<scr_PromptTarget>(go);
		Wire(prompt, go, 0);
		return go;
	}

	static void FloatingTextManager(GameObject go)
	{
		scr_FloatingTextManager texts = Add<scr_FloatingTextManager>(go);
		texts.parameters.myPanel = Add<UIPanel>(Child(go, "Panel"));
		texts.floatingTextPrefab = Prefab("FloatingText");
		scr_FloatingText text = Add<scr_FloatingText>(texts.floatingTextPrefab);
		Wire(text, text.gameObject, 0);
		foreach (resourceType type in Enum.GetValues(typeof(resourceType)))
			texts.floatingTextType.Add(new FloatingResourcesParameters { myType = type });
	}

	static void UserInput(GameObject go)
	{
		Deserialize(BootScenes.UserInput(go), 0);
		foreach (string side in new[] { "LeftController", "RightController" })
		{
			ControllerScript stick = Add<ControllerScript>(Child(go, side));
			stick.background = Add<UIWidget>(Child(stick.gameObject, "Background"));
			stick.knob = Add<UIWidget>(Child(stick.gameObject, "Knob"));
		}
	}

	static void Camera(GameObject go)
	{
		go.AddComponent<Camera>();
		scr_CameraScript cam = Add<scr_CameraScript>(go);
		cam.defaultInGameOffset = new Vector3(-10f, 14f, -10f);
		cam.defaultInGameAngle = new Vector3(45f, 45f, 0f);
		cam.cursor = Add<scr_Cursor>(Child(go, "Cursor"));
		cam.cursor.cursor = Add<UISprite>(cam.cursor.gameObject);
		Wire(cam, go, 0);
	}

	static void PowerInfoManager(GameObject go)
	{
		scr_PowerInfoManager powers = Add<scr_PowerInfoManager>(go);
		foreach (object manager in new object[] { powers.passive, powers.attack, powers.mobility, powers.relics })
			foreach (FieldInfo f in manager.GetType().GetFields())
			{
				scr_Power power = f.GetValue(manager) as scr_Power;
				if (power != null)
				{
					power.internalName = f.Name;
					// The materials and effects that a power holds per hero.
					foreach (FieldInfo g in power.GetType().GetFields())
						if (g.FieldType == typeof(Material[]))
							g.SetValue(power, new[] { Mat(), Mat(), Mat(), Mat() });
				}
				scr_Relic relic = f.GetValue(manager) as scr_Relic;
				if (relic != null)
					relic.internalName = f.Name;
			}
		powers.relics.relicDamageBoost = new float[6];
		scr_MobilityJump jump = powers.mobility.jump;
		jump.jumpHeight = 4f;
		jump.downSpeed = -16f;
		jump.impactDamage = 3f;
		jump.impactRadius = 2f;
		jump.startFX = jump.landFX = Prefab("JumpFX");
		scr_RelicBoomerang boomerang = powers.relics.relicBoomerang;
		boomerang.projectile = Prefab("Boomerang");
		boomerang.projectile.AddComponent<SphereCollider>().isTrigger = true;
		Add<scr_BoomerangProjectile>(boomerang.projectile);
		boomerang.projectileSpeed = 12f;
		boomerang.damageTier1 = 2;
		boomerang.minDistanceToBack = 1f;
		boomerang.delayBetweenDamage = 1f;
		boomerang.tierForMiniBlade = 3;
	}

	// A hero's prefab: the body and its controller, the hands, and the hero's own basic attack.
	static GameObject HeroPrefab(CharacterEnum hero)
	{
		GameObject go = Prefab(hero.ToString());
		go.layer = Layer.Character;
		go.tag = "Player";
		go.AddComponent<CharacterController>();
		GameObject hand = Child(go, "ShootingHand");
		scr_Avatar avatar;
		BasicAttack attack;
		switch (hero)
		{
		case CharacterEnum.BigMo:
			scr_Avatar_BigMo bigMo = Add<scr_Avatar_BigMo>(go);
			bigMo.beam = Add<scr_BasicAttackProjectile_BigMo>(Child(hand, "Beam"));
			bigMo.beam.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			bigMo.beam.beam = Child(bigMo.beam.gameObject, "Ray");
			bigMo.beam.beamCollider = Child(bigMo.beam.gameObject, "RayCollider");
			CapsuleCollider ray = bigMo.beam.beamCollider.AddComponent<CapsuleCollider>();
			ray.isTrigger = true;
			ray.radius = 0.3f;
			ray.height = 1f;
			ray.direction = 2;
			ray.center = new Vector3(0f, 0f, 0.5f);
			bigMo.basicAttackParameters.dotDamageTiers1 = 1f;
			bigMo.basicAttackParameters.dotDamageDelayTiers1 = 0.2f;
			bigMo.basicAttackParameters.maxDistanceTiers1 = 8f;
			avatar = bigMo;
			attack = bigMo.basicAttackParameters;
			break;
		case CharacterEnum.Mukai:
			scr_Avatar_Mukai mukai = Add<scr_Avatar_Mukai>(go);
			mukai.slash = Add<scr_BasicAttackProjectile_Mukai>(Child(hand, "Slash"));
			SphereCollider reach = mukai.slash.gameObject.AddComponent<SphereCollider>();
			reach.enabled = false;
			reach.radius = 1.5f;
			reach.center = new Vector3(0f, 0f, 1.5f);
			mukai.slash.sphereColliders = new[] { reach };
			mukai.slash.slashFxDummy = mukai.slash.transform;
			mukai.attackSpirit = Child(go, "Spirit");
			scr_MukaiAttackSpirit spirit = Add<scr_MukaiAttackSpirit>(mukai.attackSpirit);
			Wire(spirit, mukai.attackSpirit, 0);
			spirit.avatar = mukai;
			avatar = mukai;
			attack = mukai.basicAttackParameters;
			break;
		case CharacterEnum.Rasimov:
			scr_Avatar_Rasimov rasimov = Add<scr_Avatar_Rasimov>(go);
			rasimov.shadowTrail = Child(go, "ShadowTrail");
			rasimov.chargingBigMesh = Child(hand, "BigShot");
			rasimov.chargedBigFx = Child(hand, "BigShotCharged");
			rasimov.basicAttackParameters.muzzle = Child(hand, "Muzzle").AddComponent<ParticleSystem>();
			rasimov.baseLevelUpEssence = new[] { 10 };
			// Only flames: the big shot would take a minute to charge.
			rasimov.timeBetweenProjectileAcquisition = 60f;
			avatar = rasimov;
			attack = rasimov.basicAttackParameters;
			break;
		default:
			scr_Avatar_Aeon aeon = Add<scr_Avatar_Aeon>(go);
			aeon.projectilePrefab = ProjectilePrefab<scr_BasicAttackProjectile_Aeon>();
			avatar = aeon;
			attack = aeon.basicAttackParameters;
			break;
		}
		avatar.currentCharacter = hero;
		avatar.playerSpeed = 6f;
		avatar.startingHealth = 6;
		avatar.animator = Add<Animator>(Child(go, "Model"));
		GameObject body = Child(avatar.animator.gameObject, "Body");
		body.AddComponent<MeshRenderer>();
		avatar.meshes.Add(body);
		avatar.originalMat = Mat();
		avatar._ShootingHand = hand.transform;
		avatar.teleportParameters.leftHandDummy = Child(go, "LeftHand");
		avatar.teleportParameters.rightHandDummy = hand;
		avatar.relicMaterialisationShotDummy = avatar.relicMaterialisationSummonDummy = hand;
		avatar.mobilityParameters.chargePerRoom = 2;
		avatar.mobilityParameters.speed = 20f;
		avatar.mobilityParameters.findSuitableTargetPrecision = 8;
		avatar.invincibilityTimeOnHit = 1f;
		avatar.timeChangeSpeed = 2f;
		avatar.timeChangeSpeedShadowWalk = 2f;
		avatar.bulletTimeFactor = 0.2f;
		avatar.invertedControlsFX = Prefab("Confused");
		Add<scr_Follower>(avatar.invertedControlsFX);
		attack.delayBetweenShot = 0.2f;
		attack.maxRange = 12f;
		attack.projectileSpeed = 20f;
		attack.damage = 1;
		return go;
	}

	static GameObject ProjectilePrefab<T>() where T : scr_BasicAttackProjectile
	{
		GameObject go = Prefab(typeof(T).Name);
		go.layer = Layer.ProjectileAlly;
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.useGravity = false;
		CapsuleCollider capsule = go.AddComponent<CapsuleCollider>();
		capsule.radius = 0.2f;
		capsule.height = 0.6f;
		capsule.direction = 2;
		Wire(Add<T>(go), go, 0);
		return go;
	}

	// Scene and prefab building: an object is held inactive while its components are added, as a
	// scene or prefab holds them; a prefab stays under an inactive holder so only its clones run.

	static GameObject prefabs;

	static GameObject Prefab(string name)
	{
		if (prefabs == null || !prefabs)
		{
			prefabs = new GameObject("[prefabs]");
			prefabs.SetActive(false);
		}
		return Child(prefabs, name);
	}

	static Material Mat()
	{
		return new Material((Shader)null);
	}

	// A component as a scene or prefab holds it: the engine's serializer leaves no serialized
	// field of a serializable class, list or array null.
	static T Add<T>(GameObject go) where T : Component
	{
		T c = go.AddComponent<T>();
		Deserialize(c, 0);
		return c;
	}

	static void Deserialize(object obj, int depth)
	{
		for (Type t = obj.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) || f.GetValue(obj) != null)
					continue;
				object value = Default(f.FieldType, depth);
				if (value != null)
					f.SetValue(obj, value);
			}
	}

	// The prefab's references to its child objects, engine components and widgets, all set as its
	// author set them: each unset one gets a child object of its own. The game's own components
	// are set by hand.
	static void Wire(object obj, GameObject owner, int depth)
	{
		for (Type t = obj.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)))
					continue;
				object value = f.GetValue(obj);
				Type type = f.FieldType;
				if (value != null && !(value is UnityEngine.Object))
				{
					if (depth < 3 && type.IsDefined(typeof(SerializableAttribute), false))
						Wire(value, owner, depth + 1);
					continue;
				}
				if ((UnityEngine.Object)value)
					continue;
				if (type == typeof(GameObject))
					f.SetValue(obj, Child(owner, f.Name));
				else if (type == typeof(Transform))
					f.SetValue(obj, Child(owner, f.Name).transform);
				else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type.Assembly != typeof(scr_Avatar).Assembly)
				{
					Component c = Child(owner, f.Name).AddComponent(type);
					Deserialize(c, 0);
					f.SetValue(obj, c);
				}
			}
	}

	static object Default(Type type, int depth)
	{
		if (type == typeof(string))
			return "";
		if (type.IsArray)
			return Array.CreateInstance(type.GetElementType(), 0);
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			return Activator.CreateInstance(type);
		if (depth >= 7 || !type.IsClass || type.IsAbstract || typeof(UnityEngine.Object).IsAssignableFrom(type) || !type.IsDefined(typeof(SerializableAttribute), false) || type.GetConstructor(Type.EmptyTypes) == null)
			return null;
		object value = Activator.CreateInstance(type);
		Deserialize(value, depth + 1);
		return value;
	}
}
