using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using PT = scriptPlayTypeSelectionManager;
using MD = scriptMatchData;

// The in-game scene as sceneInGame held it (the scene and its prefabs are Unity assets that are not
// part of the source), and a local match started the way the host screen starts one. Art is blank:
// materials by name, quads. BuildPrefabs() makes the prefabs (level items, land piece, ships,
// bullets, effects, HUD labels); Build(p) the scene objects in the order the scene's script
// order required; StartLocalMatch(...) plays from the loading screen until the level is live.
public static class InGameScene
{
	/// <summary>
	/// The array sizes are the type counts: 16 physics object types, 12 decorations, 2 spawn point
	/// types and 4 ships.
	/// </summary>
	public sealed class Prefabs
	{
		public Transform m_base, m_baseBuilding, m_repairShop, m_repairShopBuilding, m_polygon, m_vertex, m_landPiece, m_rubble, m_explosion;
		public Transform[] m_physicsObjects = new Transform[16], m_decorations = new Transform[12], m_spawnPoints = new Transform[2], m_ships = new Transform[4];
		public Dictionary<int, Transform> m_bullets = new Dictionary<int, Transform>();	// by gun ID
		public Dictionary<string, Transform> m_effects = new Dictionary<string, Transform>();	// Heal, Megathrust, ElectrifierHit, ElectrifierZap
		public GameObject m_shipIndicator, m_shipLabel, m_distanceLabel;
	}

	// By gun ID: the controller's field, the scriptBullet type, explosion radius, lifetime and whether it destroys land.
	static readonly (int gun, string field, int type, float radius, float life, bool land)[] BULLETS = {
		(0, "MachineGun", 0, 20, 2, false), (1, "BigRocket", 1, 100, 5, true), (2, "RubberBall", 2, 30, 5, false), (3, "Flamer", 3, 30, 1, false),
		(4, "MiniRocket", 4, 50, 3, true), (5, "ClusterBomb", 5, 60, 2, true), (91, "ClusterBombFragment", 14, 40, 2, true), (6, "SeekerMissile", 6, 50, 6, true),
		(7, "Mine", 7, 80, 60, true), (9, "ImpulseGun", 9, 150, 2, false), (11, "Megathrust", 11, 100, 1, false), (92, "Fireball", 17, 50, 5, true),
		(93, "TurretGun", 20, 20, 3, false), (94, "TurretRocket", 21, 50, 3, true) };

	public static Prefabs BuildPrefabs()
	{
		Prefabs p = new Prefabs();
		Engine.Build(() =>
		{
			// The explosion is built first because physics objects, ships and bullets all
			// reference it.
			p.m_explosion = Prefab(Go("Explosion", null, "Effect"));
			p.m_base = Prefab(Solid(Go("Base", null, "Base"), Vector3.one));
			p.m_base.gameObject.AddComponent<scriptBase>().m_type = scriptBase.TYPE_BASE;
			p.m_repairShop = Prefab(Solid(Go("RepairShop", null, "Base"), Vector3.one));
			p.m_repairShop.gameObject.AddComponent<scriptBase>().m_type = scriptBase.TYPE_REPAIR_SHOP;
			p.m_baseBuilding = Prefab(Solid(Go("BaseBuilding", null, "BaseBuilding"), new Vector3(60f, 80f, 60f)));
			p.m_repairShopBuilding = Prefab(Solid(Go("RepairShopBuilding", null, "BaseBuilding"), new Vector3(60f, 80f, 60f)));
			p.m_polygon = Prefab(Go("Polygon", null, "Polygon"));
			p.m_polygon.gameObject.AddComponent<scriptEditorPolygon>();
			p.m_vertex = Prefab(Solid(Go("Vertex", null, "PolygonVertex"), new Vector3(20f, 20f, 20f)));
			p.m_vertex.gameObject.AddComponent<scriptEditorPolygonVertex>();
			GameObject rubble = Go("Rubble", null, "Rubble");
			rubble.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionZ;
			rubble.AddComponent<SphereCollider>().radius = 5f;
			rubble.AddComponent<MeshRenderer>();
			rubble.AddComponent<scriptLandRubble>();
			p.m_rubble = Prefab(rubble);
			GameObject land = Go("PieceOfLand", null, "Land");
			// Land goes on layer 8, the same layer ShipPrefab gives the ships.
			land.layer = 8;
			land.AddComponent<MeshFilter>();
			land.AddComponent<MeshCollider>();
			land.AddComponent<MeshRenderer>();
			// Land holds the rubble prefab, so rubble has to be built before it.
			land.AddComponent<scriptLand>().m_prefabRubble = p.m_rubble;
			p.m_landPiece = Prefab(land);
			for (int i = 0; i < 2; i++)
			{
				p.m_spawnPoints[i] = Prefab(Solid(Go("SpawnPoint" + i, null, "SpawnPoint"), Vector3.one));
				p.m_spawnPoints[i].GetComponent<Collider>().isTrigger = true;
				// In each of these loops the array index is also the type given to the object.
				p.m_spawnPoints[i].gameObject.AddComponent<scriptSpawnPoint>().m_type = i;
			}
			for (int i = 0; i < 12; i++)
			{
				GameObject d = Solid(Go("Decoration" + i, null, "Decoration"), Vector3.one);
				d.AddComponent<MeshFilter>().sharedMesh = Quad();
				d.AddComponent<scriptDecoration>().m_type = i;
				p.m_decorations[i] = Prefab(d);
			}
			for (int i = 0; i < 16; i++)
				p.m_physicsObjects[i] = PhysicsObjectPrefab(i, p.m_explosion);
			for (int i = 0; i < 4; i++)
				p.m_ships[i] = ShipPrefab(i, p.m_explosion);
			foreach (var b in BULLETS)
				p.m_bullets[b.gun] = BulletPrefab(b.gun, b.type, b.radius, b.life, b.land, p.m_explosion);
			foreach (string e in new[] { "Heal", "Megathrust", "ElectrifierHit", "ElectrifierZap" })
				p.m_effects[e] = Prefab(Go("Effect" + e, null, e == "Heal" ? "Heal" : "Effect"));
			SphereCollider heal = p.m_effects["Heal"].gameObject.AddComponent<SphereCollider>();	// heals whom it touches
			heal.radius = 150f;
			heal.isTrigger = true;
			p.m_shipIndicator = Label<UISprite>("ShipIndicator", "Icon");
			p.m_shipLabel = Label<UILabel>("ShipLabel", "label");
			p.m_distanceLabel = Label<UILabel>("DistanceLabel", "label");
		});
		return p;
	}

	static Transform PhysicsObjectPrefab(int type, Transform explosion)
	{
		// Types 13 and 14 are turrets.
		bool turret = type == 13 || type == 14;
		GameObject go = Go("PhysicsObject" + type, null, "PhysicsObject");
		go.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionZ;
		go.GetComponent<Rigidbody>().isKinematic = true;	// still in the editor; the game sets it when it creates one
		if (!turret && type != 10)	// the fireball emitter has none: its fireballs start inside it
			go.AddComponent<SphereCollider>().isTrigger = type == scriptEditorPhysicsObject.TYPE_GRAVITY_FIELD;
		// ALLOCATE_VIEW_ID is indexed by type, so every type 0-15 must be within its length.
		if (scriptEditorPhysicsObject.ALLOCATE_VIEW_ID[type])
			go.AddComponent<NetworkView>();
		go.AddComponent<MeshFilter>().sharedMesh = Quad();
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(go.name);
		scriptEditorPhysicsObject po = go.AddComponent<scriptEditorPhysicsObject>();
		po.m_type = type;
		po.m_divideIntoThree = type == 0;
		po.m_destroyLand = type == 7;
		if (type == 7 || type == 8 || type == 12)
			po.m_explosionPrefab = explosion;
		if (type == 10)
			go.AddComponent<scriptFireballEmitter>();
		if (type == 11)
			go.AddComponent<scriptGravityField>();
		if (turret)
		{
			// The turret's foot and its gun are pieces of their own whose hits the turret takes.
			GameObject piece = null;
			// After the loop, piece is the Weapon. Only the Weapon is raised 0.5 and listed in
			// m_subPieces, while the Foot stays at the origin.
			foreach (string name in new[] { "Foot", "Weapon" })
			{
				piece = Go(name, go.transform, "CollisionTransmitter");
				piece.AddComponent<SphereCollider>().radius = 0.4f;
				piece.AddComponent<scriptCollisionTransmitter>();
			}
			piece.transform.localPosition = new Vector3(0f, 0.5f, 0f);
			po.m_subPieces = new Transform[] { piece.transform };
		}
		return Prefab(go);
	}

	static Transform ShipPrefab(int type, Transform explosion)
	{
		GameObject go = Go("RocketShip" + type, null, "Player");
		go.layer = 8;
		go.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionZ;
		go.AddComponent<SphereCollider>().radius = 25f;
		go.AddComponent<NetworkView>();
		go.AddComponent<NetworkRigidbody>();
		scriptRocketShip rs = go.AddComponent<scriptRocketShip>();
		rs.m_type = type;
		// Player, enemy and suicide explosions all share the one explosion prefab.
		rs.m_explosionPrefabPlayer = rs.m_explosionPrefabEnemy = rs.m_explosionPrefabSuicide = explosion;
		rs.m_materialsCamouflageMyself = new[] { new Material("CamouflageMyself") };
		rs.m_materialsCamouflageOthers = new[] { new Material("CamouflageOthers") };
		rs.m_materialsWarpMyself = new[] { new Material("WarpMyself") };
		rs.m_materialsWarpOthers = new[] { new Material("WarpOthers") };
		rs.m_prefabParticleSystemThrust = Prefab(Go("Thrust", null, "Effect"));
		rs.m_prefabParticleSystemThrust.gameObject.AddComponent<ParticleSystem>();
		rs.m_prefabParticleSystemThrustNoFuel = Prefab(Go("ThrustNoFuel", null, "Effect"));
		rs.m_prefabParticleSystemThrustNoFuel.gameObject.AddComponent<ParticleSystem>();
		Go("Visualization", go.transform).AddComponent<MeshRenderer>().sharedMaterial = new Material("Ship" + type);
		return Prefab(go);
	}

	// Bullets fly straight (no gravity); their colliders are triggers, but the rubber ball is solid and does not explode on contact.
	static Transform BulletPrefab(int gun, int type, float radius, float life, bool land, Transform explosion)
	{
		GameObject go = Go("Bullet" + gun, null, "Bullet");
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.useGravity = false;
		body.constraints = RigidbodyConstraints.FreezePositionZ;
		SphereCollider c = go.AddComponent<SphereCollider>();
		// Every bullet has the same 5-unit contact collider. Its explosion radius is set
		// separately from BULLETS.
		c.radius = 5f;
		c.isTrigger = type != scriptBullet.TYPE_RUBBER_BALL;
		go.AddComponent<NetworkView>();
		scriptBullet b = go.AddComponent<scriptBullet>();
		b.m_type = type;
		b.m_explosionRadius = radius;
		b.m_lifeTimeS = life;
		b.m_destroyLand = land;
		// This mirrors the trigger flag, so only the rubber ball bounces instead of exploding.
		b.m_explodesOnCollision = c.isTrigger;
		b.m_explosionPrefab = explosion;
		return Prefab(go);
	}

	// ---- the scene ----

	// The level item prefabs (as the editor's scene holds them too); the cameras are moved by the level's "cam".
	public static scriptLevelItemPrefabs LevelItemPrefabs(Prefabs p, params Transform[] cameras)
	{
		scriptLevelItemPrefabs l = Go("LevelItemPrefabs").AddComponent<scriptLevelItemPrefabs>();
		l.m_baseBasePrefab = p.m_base;
		l.m_baseBaseBuildingPrefab = p.m_baseBuilding;
		l.m_baseRepairShopPrefab = p.m_repairShop;
		l.m_baseRepairShopBuildingPrefab = p.m_repairShopBuilding;
		l.m_polygonPrefab = p.m_polygon;
		l.m_polygonVertexPrefab = p.m_vertex;
		// All three quality levels share one array.
		l.m_physicsObjectPrefabs = l.m_physicsObjectPrefabsLowQuality = l.m_physicsObjectPrefabsLowestQuality = p.m_physicsObjects;
		l.m_decorationPrefabs = p.m_decorations;
		l.m_spawnPointPrefabs = p.m_spawnPoints;
		l.m_cameras = cameras;
		return l;
	}

	// "Polygon Manager": the land piece and a material per land type (rubber bounces).
	public static scriptPolygonManager PolygonManager(Prefabs p)
	{
		scriptPolygonManager m = Go("Polygon Manager").AddComponent<scriptPolygonManager>();
		m.m_pieceOfLandPrefab = p.m_landPiece;
		m.m_materials = new Material[11];
		m.m_physicMaterials = new PhysicMaterial[11];
		for (int i = 0; i < 11; i++)
		{
			m.m_materials[i] = new Material("Land" + i);
			m.m_physicMaterials[i] = new PhysicMaterial("Land" + i);
		}
		// TYPE_RUBBER indexes the 11 land materials, so it must be below 11.
		m.m_physicMaterials[scriptLand.TYPE_RUBBER].bounciness = 1f;
		m.m_materialsLowQuality = m.m_materialsLowestQuality = m.m_materials;
		return m;
	}

	// The controller first (its Awake sets up the players the HUD and input initializer read), then the 4 seats;
	// but the seats' players start before the controller: they find their HUD labels, which the controller's Start then sets.
	public static scriptGameController Build(Prefabs p)
	{
		// The players' objects are created before the controller's, which is what makes them start
		// first.
		scriptPlayer[] players = new scriptPlayer[4];
		for (int i = 0; i < 4; i++)
			players[i] = Go("Player" + i).AddComponent<scriptPlayer>();
		GameObject controller = Go("GameController");
		controller.AddComponent<NetworkView>();
		scriptGameController gc = controller.AddComponent<scriptGameController>();
		for (int i = 0; i < 4; i++)
			Set(gc, "m_rocketShip" + (i + 1) + "Prefab", p.m_ships[i]);
		foreach (var b in BULLETS)
			Set(gc, "m_prefabBullet" + b.field, p.m_bullets[b.gun]);
		foreach (KeyValuePair<string, Transform> e in p.m_effects)
			Set(gc, "m_prefabEffect" + e.Key, e.Value);
		gc.m_clearCamera = Go("ClearCamera").AddComponent<Camera>().gameObject;
		gc.m_players = new scriptPlayer[4];
		for (int i = 0; i < 4; i++)
			gc.m_players[i] = Seat(players[i], i, p);
		// The seats are built above, so every player already has its camera and light.
		Transform[] cameras = System.Array.ConvertAll(gc.m_players, pl => pl.m_camera);
		Transform[] lights = System.Array.ConvertAll(gc.m_players, pl => pl.m_light);
		for (int i = 0; i < 4; i++)
		{
			scriptCameraLightManager clm = cameras[i].GetComponent<scriptCameraLightManager>();
			clm.m_showLight = lights[i];
			// Each camera shows its own seat's light and ignores the other three.
			clm.m_ignoreLights = System.Array.FindAll(lights, l => l != lights[i]);
		}
		scriptPlayerInputInitializer init = Go("PlayerInputInitializer").AddComponent<scriptPlayerInputInitializer>();
		for (int i = 0; i < 4; i++)
			Set(init, "m_playerInput" + (i + 1), gc.m_players[i].GetComponent<scriptPlayerInput>());
		gc.m_polygonManager = PolygonManager(p).transform;
		// The same seat cameras go to the level item prefabs, so the level's "cam" moves them.
		gc.m_levelItemPrefabs = LevelItemPrefabs(p, cameras).transform;
		Go("NavigationEngine").AddComponent<scriptNavigationEngine>().m_gameController = gc;
		scriptLightweightModeManager lw = Go("LightweightModeManager").AddComponent<scriptLightweightModeManager>();
		GameObject lightweight = Go("LightweightCamera");
		lightweight.AddComponent<Camera>();
		// The lightweight camera starts inactive.
		lightweight.SetActive(false);
		Set(lw, "m_cameras", System.Array.ConvertAll(cameras, c => c.gameObject));
		Set(lw, "m_cameraLightweight", lightweight);
		return gc;
	}

	// One seat: the player with its input and path finder, game and background cameras, light and HUD.
	// Seat 0 has the keyboard's axes (scriptPlayerInputInitializer's names), the others a gamepad's.
	static scriptPlayer Seat(scriptPlayer player, int i, Prefabs p)
	{
		scriptPlayerInput input = player.gameObject.AddComponent<scriptPlayerInput>();
		player.m_aStar = player.gameObject.AddComponent<scriptAStar>();
		// For example, seat 1 gets "Joy2 - Axis3" for thrusting.
		string joy = "Joy" + (i + 1) + " - Axis";
		// Unity has 20 KeyCodes per joystick, so seat 1 starts at Joystick2Button0 and seat 3 at
		// Joystick4Button0.
		input.m_keyBasePlayer = KeyCode.Joystick1Button0 + 20 * i;
		input.AxisThrusting = joy + "3";
		input.AxisTurning = joy + "X";
		input.AxisChangingShips = joy + "4";
		input.AxisChangingWeapon1 = joy + "6";
		input.AxisChangingWeapon2 = joy + "7";
		input.AxisShooting1 = i == 0 ? "Fire" : joy + "5";
		input.AxisShooting2 = i == 0 ? "Keyboard - Vertical" : joy + "5";
		// The gamepad seats have no alternate axes.
		input.AxisThrustingAlt = i == 0 ? "Keyboard - Vertical" : null;
		input.AxisTurningAlt = i == 0 ? "Keyboard - Horizontal" : null;
		GameObject cam = Go("Camera" + i);
		cam.transform.position = new Vector3(0f, 0f, -1100f);
		cam.AddComponent<Camera>().orthographicSize = 1600f;
		cam.AddComponent<scriptCameraLightManager>();
		player.m_camera = cam.transform;
		player.m_backgroundCamera = Go("BackgroundCamera" + i).transform;
		// The background camera sits at z -1000, in front of the game camera at -1100.
		player.m_backgroundCamera.position = new Vector3(0f, 0f, -1000f);
		player.m_backgroundCamera.gameObject.AddComponent<Camera>();
		player.m_backgroundManager = BackgroundManager("Background Manager " + i, player.m_backgroundCamera).transform;
		player.m_light = Go("Light" + i).transform;
		BuildHud(i, player, p);
		return player;
	}

	// The seat's UI root with the children the HUD scripts look up by name; buttons send their NGUI messages.
	static void BuildHud(int i, scriptPlayer player, Prefabs p)
	{
		Transform root = Go("UI Root " + i).transform;
		root.gameObject.AddComponent<UIRoot>();
		root.gameObject.AddComponent<scriptHUDManager>();
		Transform camera = Go("Camera", root).transform;
		camera.gameObject.AddComponent<Camera>().orthographicSize = 1f;
		camera.gameObject.AddComponent<UICamera>();
		Transform bottom = Anchor(camera, "Anchor, bottom", UIAnchor.Side.Bottom);
		Transform bottomRight = Anchor(camera, "Anchor, bottom-right", UIAnchor.Side.BottomRight);
		Transform bottomLeft = Anchor(camera, "Anchor, bottom-left", UIAnchor.Side.BottomLeft);
		Transform top = Anchor(camera, "Anchor, top", UIAnchor.Side.Top);
		Transform center = Anchor(camera, "Anchor, center", UIAnchor.Side.Center);
		Transform panel = Go("Panel", bottom).transform;
		Widget<UISlicedSprite>(panel, "healthBox").transform.localScale = new Vector3(200f, 20f, 1f);
		Widget<UISlicedSprite>(panel, "fuelBox").transform.localScale = new Vector3(200f, 20f, 1f);
		UIAtlas atlas = Go("Atlas", root).AddComponent<UIAtlas>();
		atlas.texture = new Texture2D(1024, 1024);
		foreach (string side in new[] { "Right", "Left" })
		{
			// The weapons on one side, turning on the other; the profile's handedness picks a pair.
			Transform turning = Go("Panel, Turning - " + (side == "Right" ? "Left" : "Right"), side == "Right" ? bottomLeft : bottomRight).transform;
			Held(Go("Pivot - Turn Left", turning).transform, "buttonTurnLeft", "OnButtonMessageLeft");
			Held(Go("Pivot - Turn Right", turning).transform, "buttonTurnRight", "OnButtonMessageRight");
			Button(turning, "buttonSuicide", "OnButtonMessageSuicide");
			Transform weapons = Go("Panel, Weapons - " + side, side == "Right" ? bottomRight : bottomLeft).transform;
			Held(Go("Pivot - Thrust", weapons).transform, "buttonThrust", "OnButtonMessageThrust");
			for (int w = 1; w <= 2; w++)
			{
				Transform pivot = Go("Pivot - Weapon " + w, weapons).transform;
				Held(pivot, "buttonWeapon" + w, "OnButtonMessageWeapon" + w);
				Button(pivot, "buttonWeapon" + w + "_down", "OnButtonMessageWeapon" + w + "Down");
				Button(pivot, "buttonWeapon" + w + "_up", "OnButtonMessageWeapon" + w + "Up");
				Widget<UISlicedSprite>(pivot, "gunOverheatBox" + w).transform.localScale = new Vector3(40f, 40f, 1f);
				Widget<UISprite>(pivot, "iconWeapon" + w).atlas = atlas;
			}
		}
		Transform scoreBox = Go("scoreBoxPanel", top).transform;
		Go("scoreBoxBox", scoreBox);
		foreach (string name in new[] { "scoreBoxPlayers", "scoreBoxScores" })
			Widget<UILabel>(scoreBox, name);
		foreach (string name in new[] { "LabelMatchTimeLeft", "LabelMatchRules", "LabelLevelAofB" })
			Widget<UILabel>(top, name);
		foreach (string name in new[] { "SpriteRound1", "SpriteRound2", "SpriteRound3", "SpriteRoundOver", "SpriteMatchOver", "SpriteWarningHealthLow", "SpriteWarningFuelLow" })
			Widget<UISprite>(top, name);
		Button(top, "buttonExit", "OnButtonMessageExit");
		Transform infoBox = Go("infoBoxPanel", center).transform;
		Widget<UILabel>(infoBox, "infoBoxTitle");
		Widget<UILabel>(infoBox, "infoBoxText");
		Button(center, "buttonShip_down", "OnButtonMessageShipDown");
		Button(center, "buttonShip_up", "OnButtonMessageShipUp");
		GameObject controls = Go("Controls", root);
		UICheckbox checkbox = Go("CheckBoxInFlightGUI", center).AddComponent<UICheckbox>();
		// The checkbox reports to Controls, the object that gets scriptPlayerControlButtons below.
		checkbox.eventReceiver = controls;
		checkbox.functionName = "OnCheckboxControlsVisible";
		foreach (string name in new[] { "UILabel", "UISlicedSprite", "UISprite", "ouyaRoot" })
			Go(name, checkbox.transform);
		foreach (string zoom in new[] { "Out", "In" })
		{
			GameObject b = Go("buttonZoom" + zoom, center);
			Message(b, UIButtonMessage.Trigger.OnPress, "OnButtonZoom" + zoom + "Press");
			Message(b, UIButtonMessage.Trigger.OnRelease, "OnButtonZoom" + zoom + "Release");
			foreach (string name in new[] { "Background", "Image", "ouyaRoot" })
				Go(name, b.transform);
		}
		// This component is added last, after every HUD child it looks up by name exists.
		scriptPlayerControlButtons buttons = controls.AddComponent<scriptPlayerControlButtons>();
		buttons.m_player = player;
		buttons.m_loadingScreen = Go("LoadingScreen", root).transform;
		buttons.PrefabShipIndicator = p.m_shipIndicator;
		buttons.PrefabShipLabel = p.m_shipLabel;
		buttons.PrefabDistanceLabel = p.m_distanceLabel;
	}

	static Transform Anchor(Transform camera, string name, UIAnchor.Side side)
	{
		GameObject go = Go(name, camera);
		go.AddComponent<UIAnchor>().side = side;
		return go.transform;
	}

	// A button held down (its message on press, "...Release" on release) or tapped.
	static void Held(Transform parent, string name, string message)
	{
		GameObject b = Go(name, parent);
		Message(b, UIButtonMessage.Trigger.OnPress, message);
		Message(b, UIButtonMessage.Trigger.OnRelease, message + "Release");
	}

	static void Button(Transform parent, string name, string message)
	{
		Message(Go(name, parent), UIButtonMessage.Trigger.OnClick, message);
	}

	static void Message(GameObject b, UIButtonMessage.Trigger trigger, string message)
	{
		// Each call adds its own UIButtonMessage, so one object can carry both press and release
		// messages.
		UIButtonMessage m = b.AddComponent<UIButtonMessage>();
		m.trigger = trigger;
		m.functionName = message;
	}

	// ---- the match ----

	// The start-up scene's persistent managers that the match uses (sound), when not there yet.
	public static void Managers()
	{
		// This builds the sound managers at most once, since they persist across scenes.
		if (scriptSFXManager.sm_this == null)
			Engine.Build(StartScenes.BuildSoundManagers);
	}

	// The loading screen and the in-game scene, built when the game loads them.
	public static Prefabs Register()
	{
		// Every call makes fresh prefabs, and the registered scene builds from the ones captured
		// here.
		Prefabs p = BuildPrefabs();
		Engine.RegisterScene(HostScenes.LOADING, HostScenes.BuildLoadingScreen);
		Engine.RegisterScene("sceneInGame", () => Build(p));
		return p;
	}

	// A local match as the host screen starts one: profiles 0.. for the humans, bots after them, the
	// level (built-in ID, a home-made text for ID -1..-10, or generator parameters for ID <= -100),
	// a local server, the players registered, then the loading screen; the level starts in a frame with
	// no fixed step, so its ships are made before Update; runs until the ships can fire (0.5 s).
	// The 2-player split (sm_verticalSplit, sm_rotateOtherScreen180) is the caller's; for other counts
	// both are cleared, as the play-type screen leaves them.
	public static scriptGameController StartLocalMatch(int humans, int bots, int levelID = 1, string custom = null)
	{
		Managers();
		// Register runs on every match, so each match has its own prefabs.
		Register();
		if (humans != 2)
			PT.sm_verticalSplit = PT.sm_rotateOtherScreen180 = false;
		PT.sm_mode = PT.MODE_LOCAL_MULTIPLAYER;
		PT.sm_localPlayerCount = humans;
		PT.sm_aiBotsCount = bots;
		PT.sm_profileID1 = 0;
		PT.sm_profileID2 = 1;
		PT.sm_profileID3 = 2;
		PT.sm_profileID4 = 3;
		PT.sm_profile1AI = PT.sm_profile2AI = false;
		PT.sm_profile3AI = PT.sm_profile4AI = false;
		for (int i = 0; i < 4; i++)
		{
			scriptPlayerProfiles.InitializeProfile(i, true);
			scriptPlayerProfiles.sm_names[i] = "PLAYER " + (i + 1);
			// Seat 0 is red, seat 1 green, and seats 2 and 3 blue.
			scriptPlayerProfiles.sm_colors[i] = new Color(i == 0 ? 1f : 0f, i == 1 ? 1f : 0f, i >= 2 ? 1f : 0f);
		}
		scriptGameController.sm_testLevel = null;
		// Only slot 0 has a level. Slots 1 and 2 are 0.
		MD.sm_levels = new[] { levelID, 0, 0 };
		MD.sm_levelNames[0] = "LEVEL";
		MD.sm_levelGeneratorParameters[0] = levelID <= -100 ? custom : string.Empty;
		if (levelID < 0 && levelID > -100)
			scriptPlayerProfiles.sm_levels[-levelID - 1] = custom;
		MD.InitMatch(true);
		// Level data is computed for all three slots, the empty ones included.
		for (int i = 0; i < 3; i++)
			MD.sm_levelData[i] = scriptPlayerProfiles.GetLevelDataForDistribution(MD.sm_levels[i], MD.sm_levelGeneratorParameters[i]);
		// The server allows 0 connections on port 25000 without NAT, so only local players take
		// part.
		Network.InitializeServer(0, 25000, false);
		MD.ResetPlayerList();
		for (int i = 0; i < humans + bots; i++)
		{
			// The player indices run humans first, then bots, and each index is mapped to its
			// profile.
			int profileID = PT.GetProfileIndexForLocalPlayer(i);
			int deaths, suicides, kills, color;
			float playTimeS;
			scriptPlayerProfiles.GetPlayerDSKPC(profileID, out deaths, out suicides, out kills, out playTimeS, out color);
			// Every player, bot or human, is registered under this machine's own network player.
			MD.AddRemotePlayer(scriptPlayerProfiles.GetPlayerName(profileID), scriptNetworkManager.NNUKE_sm_countryCode, Network.player.ToString(), i, deaths, suicides, kills, playTimeS, color);
		}
		MD.sm_networkPlayerToString = Network.player.ToString();
		MD.ClearRemotePlayersStatistics();
		scriptWaitScreenManager.sm_mode = scriptWaitScreenManager.MODE_SERVER;
		scriptLoadingScreenManager.sm_loadNextSceneName = "sceneInGame";
		Engine.LoadScene("sceneLoadingScreen");
		Engine.RunUntil(() => Application.loadedLevelName == "sceneInGame", 10);
		// This frame has no fixed step, so the level's ships exist before any Update.
		Engine.Step(0f);
		Engine.RunUntil(() => scriptGameController.sm_this != null && scriptGameController.sm_this.m_gameIsOn && Ship(0) != null && Ship(0).m_aliveTimeS >= 0.5f, 90);
		return scriptGameController.sm_this;
	}

	// ---- what tests look at and do ----

	public static scriptPlayer Player(int seat) { return scriptGameController.sm_this.m_players[seat]; }

	public static scriptRocketShip Ship(int seat)
	{
		Transform t = Player(seat).m_rocketShip;
		return t != null ? t.GetComponent<scriptRocketShip>() : null;
	}

	// The seat's HUD object of that name that is showing (an inactive one when none is).
	public static GameObject Hud(int seat, string name)
	{
		GameObject found = null;
		foreach (Transform t in Player(seat).m_uiRoot.GetComponentsInChildren<Transform>(true))
			if (t.name == name && (found == null || t.gameObject.activeInHierarchy))
				found = t.gameObject;
		return found;
	}

	// A finger on (true) or off (false) a HUD button, or a tap (null).
	public static void Press(int seat, string button, bool? down = null)
	{
		GameObject b = Hud(seat, button);
		if (down.HasValue)
			UICamera.Press(b, down.Value);
		else
			UICamera.Click(b);
	}

	// Places the ship (and its idea of where it was) at pos with a velocity and heading.
	public static void Put(scriptRocketShip ship, Vector3 pos, Vector3 velocity, float angle = 0f)
	{
		// The old position is set too, so it agrees with the new one.
		ship.transform.position = ship.m_oldPosition = pos;
		ship.transform.rotation = Quaternion.Euler(0f, 0f, angle);
		ship.GetComponent<Rigidbody>().velocity = velocity;
	}

	public static List<T> All<T>() where T : Object { return new List<T>(Object.FindObjectsOfType<T>()); }

	// ---- building blocks ----

	public static GameObject Go(string name, Transform parent = null, string tag = null)
	{
		GameObject go = new GameObject(name);
		if (tag != null)
			go.tag = tag;
		go.transform.parent = parent;
		return go;
	}

	// scriptBackgroundManager (stars and backgrounds) on a background camera, with the backgrounds it switches between.
	public static scriptBackgroundManager BackgroundManager(string name, Transform camera)
	{
		scriptBackgroundManager bm = Go(name).AddComponent<scriptBackgroundManager>();
		bm.m_backgroundCamera = camera;
		// The number of backgrounds comes from the length of the component's own array.
		for (int b = 0; b < bm.m_backgrounds.Length; b++)
			bm.m_backgrounds[b] = Go("Background" + b, bm.transform);
		return bm;
	}

	static Transform Prefab(GameObject go) { return Engine.MakePrefab(go.transform); }

	// A box collider of that size (the transform's scale) with a renderer, as editor-selectable objects have.
	static GameObject Solid(GameObject go, Vector3 size)
	{
		go.transform.localScale = size;
		go.AddComponent<Collider>();
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(go.name);
		return go;
	}

	static T Widget<T>(Transform parent, string name) where T : Component { return Go(name, parent).AddComponent<T>(); }

	// A HUD label prefab: a root with the named widget under it.
	static GameObject Label<T>(string name, string child) where T : Component
	{
		GameObject root = Go(name);
		Widget<T>(root.transform, child);
		return Prefab(root).gameObject;
	}

	static Mesh Quad()
	{
		Mesh m = new Mesh();
		m.vertices = new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(0.5f, 0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f) };
		m.uv = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(1f, 1f), new Vector2(0f, 1f) };
		// The quad is two triangles, 0-1-2 and 0-2-3, over a unit square centred on the origin.
		m.triangles = new[] { 0, 1, 2, 0, 2, 3 };
		return m;
	}

	static void Set(object target, string field, object value)
	{
		// If the field name matches nothing, GetField returns null and SetValue throws a
		// NullReferenceException, so a renamed field fails the build loudly.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}
}
