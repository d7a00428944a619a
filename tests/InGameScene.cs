using System.Collections.Generic;
using UnityEngine;

// The in-game scene as sceneInGame held it (the scene and its prefabs are Unity assets that are not
// part of the source), and a local match started the way the host screen starts one. Art is blank:
// materials by name, quads. BuildPrefabs() makes the prefabs (level items, land piece, ships,
// bullets, effects, HUD labels); Build(p) the scene objects in the order the scene's script
// order required; StartLocalMatch(...) plays from the loading screen until the level is live.
public static class InGameScene
{
	public sealed class Prefabs
	{
		public Transform m_base, m_baseBuilding, m_repairShop, m_repairShopBuilding, m_polygon, m_vertex, m_landPiece, m_rubble, m_explosion;
		public Transform[] m_physicsObjects = new Transform[16], m_decorations = new Transform[12], m_spawnPoints = new Transform[2], m_ships = new Transform[4];
		public Dictionary<int, Transform> m_bullets = new Dictionary<int, Transform>();	// by gun ID
		public Transform m_effectHeal, m_effectMegathrust, m_effectElectrifierHit, m_effectElectrifierZap;
		public GameObject m_shipIndicator, m_shipLabel, m_distanceLabel;
	}

	// gun ID -> scriptBullet type, radius, lifetime, destroys land
	static readonly int[,] BULLETS = { { 0, 0, 20, 2, 0 }, { 1, 1, 100, 5, 1 }, { 2, 2, 30, 5, 0 }, { 3, 3, 30, 1, 0 }, { 4, 4, 50, 3, 1 },
		{ 5, 5, 60, 2, 1 }, { 91, 14, 40, 2, 1 }, { 6, 6, 50, 6, 1 }, { 7, 7, 80, 60, 1 }, { 9, 9, 150, 2, 0 }, { 11, 11, 100, 1, 0 },
		{ 92, 17, 50, 5, 1 }, { 93, 20, 20, 3, 0 }, { 94, 21, 50, 3, 1 } };

	public static Prefabs BuildPrefabs()
	{
		Prefabs p = new Prefabs();
		Engine.Build(() =>
		{
			p.m_explosion = Prefab(Go("Explosion", null, "Effect"));
			p.m_base = BasePrefab("Base", 0);
			p.m_repairShop = BasePrefab("RepairShop", 1);
			p.m_baseBuilding = Prefab(Solid(Go("BaseBuilding", null, "BaseBuilding"), new Vector3(60f, 80f, 60f)));
			p.m_repairShopBuilding = Prefab(Solid(Go("RepairShopBuilding", null, "BaseBuilding"), new Vector3(60f, 80f, 60f)));
			p.m_polygon = Prefab(Go("Polygon", null, "Polygon")).gameObject.AddComponent<scriptEditorPolygon>().transform;
			GameObject vertex = Solid(Go("Vertex", null, "PolygonVertex"), new Vector3(20f, 20f, 20f));
			vertex.AddComponent<scriptEditorPolygonVertex>();
			p.m_vertex = Prefab(vertex);
			GameObject rubble = Go("Rubble", null, "Rubble");
			rubble.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionZ;
			rubble.AddComponent<SphereCollider>().radius = 5f;
			rubble.AddComponent<scriptLandRubble>();
			p.m_rubble = Prefab(rubble);
			GameObject land = Go("PieceOfLand", null, "Land");
			land.layer = 8;
			land.AddComponent<MeshFilter>();
			land.AddComponent<MeshCollider>();
			land.AddComponent<MeshRenderer>();
			land.AddComponent<scriptLand>().m_prefabRubble = p.m_rubble;
			p.m_landPiece = Prefab(land);
			for (int i = 0; i < 2; i++)
			{
				GameObject sp = Solid(Go("SpawnPoint" + i, null, "SpawnPoint"), Vector3.one);
				sp.GetComponent<Collider>().isTrigger = true;
				sp.AddComponent<scriptSpawnPoint>().m_type = i;
				p.m_spawnPoints[i] = Prefab(sp);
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
			for (int i = 0; i < BULLETS.GetLength(0); i++)
				p.m_bullets[BULLETS[i, 0]] = BulletPrefab(i, p.m_explosion);
			p.m_effectHeal = Prefab(Go("EffectHeal", null, "Heal"));
			SphereCollider heal = p.m_effectHeal.gameObject.AddComponent<SphereCollider>();
			heal.radius = 150f;
			heal.isTrigger = true;
			p.m_effectMegathrust = Prefab(Go("EffectMegathrust", null, "Effect"));
			p.m_effectElectrifierHit = Prefab(Go("EffectElectrifierHit", null, "Effect"));
			p.m_effectElectrifierZap = Prefab(Go("EffectElectrifierZap", null, "Effect"));
			p.m_shipIndicator = Prefab(Widget<UISprite>(Go("ShipIndicator"), "Icon").transform.parent.gameObject).gameObject;
			p.m_shipLabel = Prefab(Widget<UILabel>(Go("ShipLabel"), "label").transform.parent.gameObject).gameObject;
			p.m_distanceLabel = Prefab(Widget<UILabel>(Go("DistanceLabel"), "label").transform.parent.gameObject).gameObject;
		});
		return p;
	}

	static Transform BasePrefab(string name, int type)
	{
		GameObject b = Solid(Go(name, null, "Base"), Vector3.one);
		b.AddComponent<scriptBase>().m_type = type;
		return Prefab(b);
	}

	static Transform PhysicsObjectPrefab(int type, Transform explosion)
	{
		GameObject go = Go("PhysicsObject" + type, null, "PhysicsObject");
		go.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionZ;
		go.GetComponent<Rigidbody>().isKinematic = true;	// still in the editor; the game sets it when it creates one
		SphereCollider c = go.AddComponent<SphereCollider>();
		c.isTrigger = type == scriptEditorPhysicsObject.TYPE_GRAVITY_FIELD;
		if (scriptEditorPhysicsObject.ALLOCATE_VIEW_ID[type])
			go.AddComponent<NetworkView>();
		go.AddComponent<MeshFilter>().sharedMesh = Quad();
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material("PhysicsObject" + type);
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
		if (type == 13 || type == 14)
		{
			// The turret's gun: a piece of its own whose hits the turret takes.
			GameObject gun = Go("Weapon", go.transform, "CollisionTransmitter");
			gun.transform.localPosition = new Vector3(0f, 0.5f, 0f);
			gun.AddComponent<SphereCollider>().radius = 0.3f;
			gun.AddComponent<scriptCollisionTransmitter>();
			po.m_subPieces = new Transform[] { gun.transform };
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
		rs.m_explosionPrefabPlayer = rs.m_explosionPrefabEnemy = rs.m_explosionPrefabSuicide = explosion;
		rs.m_materialsCamouflageMyself = new[] { new Material("CamouflageMyself") };
		rs.m_materialsCamouflageOthers = new[] { new Material("CamouflageOthers") };
		rs.m_materialsWarpMyself = new[] { new Material("WarpMyself") };
		rs.m_materialsWarpOthers = new[] { new Material("WarpOthers") };
		rs.m_prefabParticleSystemThrust = Particles("Thrust");
		rs.m_prefabParticleSystemThrustNoFuel = Particles("ThrustNoFuel");
		Go("Visualization", go.transform).AddComponent<MeshRenderer>().sharedMaterial = new Material("Ship" + type);
		return Prefab(go);
	}

	static Transform BulletPrefab(int row, Transform explosion)
	{
		GameObject go = Go("Bullet" + BULLETS[row, 0], null, "Bullet");
		go.AddComponent<Rigidbody>().useGravity = false;
		go.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionZ;
		SphereCollider c = go.AddComponent<SphereCollider>();
		c.radius = 5f;
		c.isTrigger = BULLETS[row, 1] != scriptBullet.TYPE_RUBBER_BALL;
		go.AddComponent<NetworkView>();
		scriptBullet b = go.AddComponent<scriptBullet>();
		b.m_type = BULLETS[row, 1];
		b.m_explosionRadius = BULLETS[row, 2];
		b.m_lifeTimeS = BULLETS[row, 3];
		b.m_destroyLand = BULLETS[row, 4] != 0;
		b.m_explodesOnCollision = b.m_type != scriptBullet.TYPE_RUBBER_BALL;
		b.m_explosionPrefab = explosion;
		return Prefab(go);
	}

	static Transform Particles(string name)
	{
		GameObject go = Go(name, null, "Effect");
		go.AddComponent<ParticleSystem>();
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
		l.m_physicsObjectPrefabs = l.m_physicsObjectPrefabsLowQuality = l.m_physicsObjectPrefabsLowestQuality = p.m_physicsObjects;
		l.m_decorationPrefabs = p.m_decorations;
		l.m_spawnPointPrefabs = p.m_spawnPoints;
		l.m_cameras = cameras;
		return l;
	}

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
		m.m_physicMaterials[scriptLand.TYPE_RUBBER].bounciness = 1f;
		m.m_materialsLowQuality = m.m_materialsLowestQuality = m.m_materials;
		return m;
	}

	public static scriptGameController Build(Prefabs p)
	{
		// The seats' players start before the controller: they find their HUD labels, which the controller's Start then sets.
		scriptPlayer[] players = new scriptPlayer[4];
		for (int i = 0; i < 4; i++)
			players[i] = Go("Player" + i).AddComponent<scriptPlayer>();
		GameObject controller = Go("GameController");
		controller.AddComponent<NetworkView>();
		scriptGameController gc = controller.AddComponent<scriptGameController>();
		gc.m_rocketShip1Prefab = p.m_ships[0];
		gc.m_rocketShip2Prefab = p.m_ships[1];
		gc.m_rocketShip3Prefab = p.m_ships[2];
		gc.m_rocketShip4Prefab = p.m_ships[3];
		gc.m_prefabBulletMachineGun = p.m_bullets[0];
		gc.m_prefabBulletBigRocket = p.m_bullets[1];
		gc.m_prefabBulletRubberBall = p.m_bullets[2];
		gc.m_prefabBulletFlamer = p.m_bullets[3];
		gc.m_prefabBulletMiniRocket = p.m_bullets[4];
		gc.m_prefabBulletClusterBomb = p.m_bullets[5];
		gc.m_prefabBulletClusterBombFragment = p.m_bullets[91];
		gc.m_prefabBulletSeekerMissile = p.m_bullets[6];
		gc.m_prefabBulletMine = p.m_bullets[7];
		gc.m_prefabBulletImpulseGun = p.m_bullets[9];
		gc.m_prefabBulletMegathrust = p.m_bullets[11];
		gc.m_prefabBulletFireball = p.m_bullets[92];
		gc.m_prefabBulletTurretGun = p.m_bullets[93];
		gc.m_prefabBulletTurretRocket = p.m_bullets[94];
		gc.m_prefabEffectHeal = p.m_effectHeal;
		gc.m_prefabEffectMegathrust = p.m_effectMegathrust;
		gc.m_prefabEffectElectrifierHit = p.m_effectElectrifierHit;
		gc.m_prefabEffectElectrifierZap = p.m_effectElectrifierZap;
		gc.m_clearCamera = Go("ClearCamera").AddComponent<Camera>().gameObject;
		gc.m_players = new scriptPlayer[4];
		Transform[] cameras = new Transform[4];
		Transform[] lights = new Transform[4];
		for (int i = 0; i < 4; i++)
		{
			gc.m_players[i] = Seat(players[i], i, p);
			cameras[i] = gc.m_players[i].m_camera;
			lights[i] = gc.m_players[i].m_light;
		}
		for (int i = 0; i < 4; i++)
		{
			scriptCameraLightManager clm = cameras[i].GetComponent<scriptCameraLightManager>();
			clm.m_showLight = lights[i];
			clm.m_ignoreLights = System.Array.FindAll(lights, l => l != lights[i]);
		}
		scriptPlayerInputInitializer init = Go("PlayerInputInitializer").AddComponent<scriptPlayerInputInitializer>();
		for (int i = 0; i < 4; i++)
			Set(init, "m_playerInput" + (i + 1), gc.m_players[i].GetComponent<scriptPlayerInput>());
		gc.m_polygonManager = PolygonManager(p).transform;
		gc.m_levelItemPrefabs = LevelItemPrefabs(p, cameras).transform;
		Go("NavigationEngine").AddComponent<scriptNavigationEngine>().m_gameController = gc;
		scriptLightweightModeManager lw = Go("LightweightModeManager").AddComponent<scriptLightweightModeManager>();
		GameObject lightweight = Go("LightweightCamera");
		lightweight.AddComponent<Camera>();
		lightweight.SetActive(false);
		Set(lw, "m_cameras", System.Array.ConvertAll(cameras, c => c.gameObject));
		Set(lw, "m_cameraLightweight", lightweight);
		return gc;
	}

	// One seat: the player with its input and path finder, game and background cameras, light and HUD.
	static scriptPlayer Seat(scriptPlayer player, int i, Prefabs p)
	{
		scriptPlayerInput input = player.gameObject.AddComponent<scriptPlayerInput>();
		player.m_aStar = player.gameObject.AddComponent<scriptAStar>();
		string joy = "Joy" + (i + 1) + " - ";
		input.m_keyBasePlayer = KeyCode.Joystick1Button0 + 20 * i;
		input.NGUIAxisNameHorizontal = "Horizontal";
		input.NGUIAxisNameVertical = "Vertical";
		input.AxisThrusting = joy + "Axis3";
		input.AxisTurning = joy + "AxisX";
		input.AxisChangingShips = joy + "Axis4";
		input.AxisChangingWeapon1 = joy + "Axis6";
		input.AxisChangingWeapon2 = joy + "Axis7";
		input.AxisShooting1 = i == 0 ? "Fire" : joy + "Axis5";
		input.AxisShooting2 = i == 0 ? "Keyboard - Vertical" : joy + "Axis5";
		if (i == 0)
		{
			input.AxisThrustingAlt = "Keyboard - Vertical";
			input.AxisTurningAlt = "Keyboard - Horizontal";
		}
		GameObject cam = Go("Camera" + i);
		cam.transform.position = new Vector3(0f, 0f, -1100f);
		cam.AddComponent<Camera>().orthographicSize = 1600f;
		cam.AddComponent<scriptCameraLightManager>();
		player.m_camera = cam.transform;
		GameObject background = Go("BackgroundCamera" + i);
		background.transform.position = new Vector3(0f, 0f, -1000f);
		background.AddComponent<Camera>();
		player.m_backgroundCamera = background.transform;
		scriptBackgroundManager bm = Go("Background Manager " + i).AddComponent<scriptBackgroundManager>();
		bm.m_backgroundCamera = background.transform;
		for (int b = 0; b < bm.m_backgrounds.Length; b++)
			bm.m_backgrounds[b] = Go("Background" + b, bm.transform);
		player.m_backgroundManager = bm.transform;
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
		Widget<UISlicedSprite>(panel.gameObject, "healthBox").transform.localScale = new Vector3(200f, 20f, 1f);
		Widget<UISlicedSprite>(panel.gameObject, "fuelBox").transform.localScale = new Vector3(200f, 20f, 1f);
		UIAtlas atlas = Go("Atlas", root).AddComponent<UIAtlas>();
		atlas.texture = new Texture2D(1024, 1024);
		foreach (Transform anchor in new[] { bottomRight, bottomLeft })
		{
			string side = anchor == bottomRight ? "Right" : "Left";
			Transform turning = Go("Panel, Turning - " + (side == "Right" ? "Left" : "Right"), anchor == bottomRight ? bottomLeft : bottomRight).transform;
			Held(Go("Pivot - Turn Left", turning.transform), "buttonTurnLeft", "OnButtonMessageLeft");
			Held(Go("Pivot - Turn Right", turning.transform), "buttonTurnRight", "OnButtonMessageRight");
			Button(turning, "buttonSuicide", "OnButtonMessageSuicide");
			Transform weapons = Go("Panel, Weapons - " + side, anchor).transform;
			Held(Go("Pivot - Thrust", weapons), "buttonThrust", "OnButtonMessageThrust");
			for (int w = 1; w <= 2; w++)
			{
				Transform pivot = Go("Pivot - Weapon " + w, weapons).transform;
				Held(pivot.gameObject, "buttonWeapon" + w, "OnButtonMessageWeapon" + w);
				Button(pivot, "buttonWeapon" + w + "_down", "OnButtonMessageWeapon" + w + "Down");
				Button(pivot, "buttonWeapon" + w + "_up", "OnButtonMessageWeapon" + w + "Up");
				Widget<UISlicedSprite>(pivot.gameObject, "gunOverheatBox" + w).transform.localScale = new Vector3(40f, 40f, 1f);
				Widget<UISprite>(pivot.gameObject, "iconWeapon" + w).atlas = atlas;
			}
		}
		Transform scoreBox = Go("scoreBoxPanel", top).transform;
		Go("scoreBoxBox", scoreBox);
		Widget<UILabel>(scoreBox.gameObject, "scoreBoxPlayers");
		Widget<UILabel>(scoreBox.gameObject, "scoreBoxScores");
		foreach (string name in new[] { "LabelMatchTimeLeft", "LabelMatchRules", "LabelLevelAofB" })
			Widget<UILabel>(top.gameObject, name);
		foreach (string name in new[] { "SpriteRound1", "SpriteRound2", "SpriteRound3", "SpriteRoundOver", "SpriteMatchOver", "SpriteWarningHealthLow", "SpriteWarningFuelLow" })
			Widget<UISprite>(top.gameObject, name);
		Button(top, "buttonExit", "OnButtonMessageExit");
		Transform infoBox = Go("infoBoxPanel", center).transform;
		Widget<UILabel>(infoBox.gameObject, "infoBoxTitle");
		Widget<UILabel>(infoBox.gameObject, "infoBoxText");
		Button(center, "buttonShip_down", "OnButtonMessageShipDown");
		Button(center, "buttonShip_up", "OnButtonMessageShipUp");
		GameObject controls = Go("Controls", root);
		UICheckbox checkbox = Go("CheckBoxInFlightGUI", center).AddComponent<UICheckbox>();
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

	static void Held(GameObject parent, string name, string message)
	{
		GameObject b = Go(name, parent.transform);
		Message(b, UIButtonMessage.Trigger.OnPress, message);
		Message(b, UIButtonMessage.Trigger.OnRelease, message + "Release");
	}

	static void Button(Transform parent, string name, string message)
	{
		Message(Go(name, parent), UIButtonMessage.Trigger.OnClick, message);
	}

	static void Message(GameObject b, UIButtonMessage.Trigger trigger, string message)
	{
		UIButtonMessage m = b.AddComponent<UIButtonMessage>();
		m.trigger = trigger;
		m.functionName = message;
	}

	// ---- the match ----

	// The start-up scene's persistent managers that the match uses (sound), when not there yet.
	public static void Managers()
	{
		if (scriptSFXManager.sm_this != null)
			return;
		Engine.Build(() =>
		{
			scriptSFXManager sfx = Go("SFXManager").AddComponent<scriptSFXManager>();
			sfx.m_prefabAudioSourceSinglePlayer = StartScenes.AudioSourcePrefab("AudioSourceSinglePlayer");
			sfx.m_prefabAudioSourceMultiPlayer = StartScenes.AudioSourcePrefab("AudioSourceMultiPlayer");
			sfx.m_sfxTable = StartScenes.Clips("sfx", 57, 0.5f);
			GameObject bgm = Go("BGMManager");
			bgm.AddComponent<AudioSource>();
			bgm.AddComponent<scriptBGMManager>().m_bgmTable = StartScenes.Clips("bgm", 8, 60f);
		});
	}

	// The loading screen and the in-game scene, built when the game loads them.
	public static Prefabs Register()
	{
		Prefabs p = BuildPrefabs();
		Engine.RegisterScene("sceneLoadingScreen", () =>
			Go("LoadingScreenManager").AddComponent<scriptLoadingScreenManager>().m_desktopHelp = Go("DesktopHelp").transform);
		Engine.RegisterScene("sceneInGame", () => Build(p));
		return p;
	}

	// A local match as the host screen starts one: profiles 0.. for the humans, bots after them, the
	// level (built-in ID, a home-made text for ID -1..-10, or generator parameters for ID <= -100),
	// a local server, the players registered, then the loading screen; runs until the ships can fire (0.5 s).
	public static scriptGameController StartLocalMatch(int humans, int bots, int levelID = 1, string custom = null)
	{
		Managers();
		Register();
		scriptPlayTypeSelectionManager.sm_mode = scriptPlayTypeSelectionManager.MODE_LOCAL_MULTIPLAYER;
		scriptPlayTypeSelectionManager.sm_localPlayerCount = humans;
		scriptPlayTypeSelectionManager.sm_aiBotsCount = bots;
		scriptPlayTypeSelectionManager.sm_profileID1 = 0;
		scriptPlayTypeSelectionManager.sm_profileID2 = 1;
		scriptPlayTypeSelectionManager.sm_profileID3 = 2;
		scriptPlayTypeSelectionManager.sm_profileID4 = 3;
		scriptPlayTypeSelectionManager.sm_profile1AI = scriptPlayTypeSelectionManager.sm_profile2AI = false;
		scriptPlayTypeSelectionManager.sm_profile3AI = scriptPlayTypeSelectionManager.sm_profile4AI = false;
		for (int i = 0; i < 4; i++)
		{
			scriptPlayerProfiles.InitializeProfile(i, true);
			scriptPlayerProfiles.sm_names[i] = "PLAYER " + (i + 1);
			scriptPlayerProfiles.sm_colors[i] = new Color(i == 0 ? 1f : 0f, i == 1 ? 1f : 0f, i >= 2 ? 1f : 0f);
		}
		scriptGameController.sm_testLevel = null;
		scriptMatchData.sm_levels = new[] { levelID, 0, 0 };
		scriptMatchData.sm_levelNames[0] = "LEVEL";
		scriptMatchData.sm_levelGeneratorParameters[0] = levelID <= -100 ? custom : string.Empty;
		if (levelID < 0 && levelID > -100)
			scriptPlayerProfiles.sm_levels[-levelID - 1] = custom;
		scriptMatchData.InitMatch(true);
		for (int i = 0; i < 3; i++)
			scriptMatchData.sm_levelData[i] = scriptPlayerProfiles.GetLevelDataForDistribution(scriptMatchData.sm_levels[i], scriptMatchData.sm_levelGeneratorParameters[i]);
		Network.InitializeServer(0, 25000, false);
		scriptMatchData.ResetPlayerList();
		for (int i = 0; i < humans + bots; i++)
		{
			int profileID = scriptPlayTypeSelectionManager.GetProfileIndexForLocalPlayer(i);
			int deaths, suicides, kills, color;
			float playTimeS;
			scriptPlayerProfiles.GetPlayerDSKPC(profileID, out deaths, out suicides, out kills, out playTimeS, out color);
			scriptMatchData.AddRemotePlayer(scriptPlayerProfiles.GetPlayerName(profileID), scriptNetworkManager.NNUKE_sm_countryCode, Network.player.ToString(), i, deaths, suicides, kills, playTimeS, color);
		}
		scriptMatchData.sm_networkPlayerToString = Network.player.ToString();
		scriptMatchData.ClearRemotePlayersStatistics();
		scriptWaitScreenManager.sm_mode = scriptWaitScreenManager.MODE_SERVER;
		scriptLoadingScreenManager.sm_loadNextSceneName = "sceneInGame";
		Engine.LoadScene("sceneLoadingScreen");
		Engine.RunUntil(() => scriptGameController.sm_this != null && scriptGameController.sm_this.m_gameIsOn && Ship(0) != null && Ship(0).m_aliveTimeS >= 0.5f, 90);
		return scriptGameController.sm_this;
	}

	// ---- what tests look at ----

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

	// Places the ship (and its idea of where it was) at pos with a velocity.
	public static void Put(scriptRocketShip ship, Vector3 pos, Vector3 velocity, float angle = 0f)
	{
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

	public static GameObject Go(string name, GameObject parent) { return Go(name, parent.transform); }

	static Transform Prefab(GameObject go) { return Engine.MakePrefab(go.transform); }

	// A box collider of that size (the transform's scale) with a renderer, as editor-selectable objects have.
	static GameObject Solid(GameObject go, Vector3 size)
	{
		go.transform.localScale = size;
		go.AddComponent<Collider>();
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(go.name);
		return go;
	}

	static T Widget<T>(GameObject parent, string name) where T : Component { return Go(name, parent.transform).AddComponent<T>(); }

	public static Mesh Quad()
	{
		Mesh m = new Mesh();
		m.vertices = new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(0.5f, 0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f) };
		m.uv = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(1f, 1f), new Vector2(0f, 1f) };
		m.triangles = new[] { 0, 1, 2, 0, 2, 3 };
		return m;
	}

	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);
	}
}
