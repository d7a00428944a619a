using System.Linq;
using UnityEngine;
using Xunit;
using EC = scriptEditorController;

// The level editor (tests/EditorScenes.cs builds sceneEditor): one test per job, driven through the
// front-end's button messages, its check boxes and slider, the mouse and the keys.
public class EditorTests : GameTest
{
	EC m_editor;
	GameObject m_gui;

	// Loads the editor as the main menu does, with a level kept from before (or none).
	void Open(string level = null)
	{
		InGameScene.Managers();
		EditorScenes.Register();
		// Set before the scene loads so the editor finds the kept level as it starts; the two
		// frames after the load let it restore it.
		EC.sm_levelBackup = level;
		Engine.LoadScene(EditorScenes.EDITOR);
		Engine.Run(2);
		m_editor = Object.FindObjectOfType<EC>();
		m_gui = GameObject.Find("EditorNGUI");
	}

	// A button held for that many frames, then let go.
	void Button(string name, int frames = 1)
	{
		// Press and release are separate messages; the frames between them are how long the button
		// counts as held.
		m_gui.SendMessage("OnButtonMessage" + name);
		Engine.Run(frames);
		m_gui.SendMessage("OnButtonMessageRelease");
	}

	static void Point(Vector3 world) { Input.mousePosition = Camera.main.WorldToScreenPoint(world); }

	// A tap on that point of the level, then frames (an added object appears 6 frames after the tap).
	static void Tap(Vector3 world, int after = 1)
	{
		Point(world);
		Input.SetMouseButton(0, true);
		Engine.Step();
		Input.SetMouseButton(0, false);
		Engine.Run(after);
	}

	/// <summary>
	/// Seven frames after the tap step cover the six an added object needs.
	/// </summary>
	static void Add(Vector3 world) { Tap(world, 7); }

	// Press, move the pointer, let go.
	static void Drag(Vector3 from, Vector3 to)
	{
		Point(from);
		Input.SetMouseButton(0, true);
		// The press lands on 'from' in its own frame before the pointer moves, so the drag picks
		// up what is there.
		Engine.Step();
		Point(to);
		Engine.Run(2);
		// The release gets a frame of its own after the pointer has settled on 'to'.
		Input.SetMouseButton(0, false);
		Engine.Step();
	}

	static void Click(string name)
	{
		Assert.True(UICamera.Click(GameObject.Find(name)));
		Engine.Step();
	}

	static string Text(string name) { return GameObject.Find(name).GetComponent<UILabel>().text; }

	/// <summary>
	/// Fails unless exactly one object carries the tag.
	/// </summary>
	static T One<T>(string tag) where T : Component { return Assert.Single(GameObject.FindGameObjectsWithTag(tag)).GetComponent<T>(); }

	/// <summary>
	/// Positions are rounded to two decimals, so float noise in the transforms doesn't fail the
	/// comparison.
	/// </summary>
	static void At(float x, float y, Transform t) { Assert.Equal((x, y), (Mathf.Round(t.position.x * 100f) / 100f, Mathf.Round(t.position.y * 100f) / 100f)); }

	// Add: a mode button, then taps on empty space: a polygon vertex by vertex (its land from the
	// third vertex on, rebuilt with each), a player spawn point, a base with its building 50 above,
	// a physics object and a decoration.
	[Fact]
	public void TapsInTheAddModesPlaceAPolygonSpawnPointBaseObjectAndDecoration()
	{
		Open();
		Button("Polygon");
		Vector3[] corners = { new Vector3(-1200f, -600f), new Vector3(-400f, -600f), new Vector3(-400f, 0f), new Vector3(-1200f, 0f) };
		int[] landVertices = { 0, 0, 3, 4 };
		for (int i = 0; i < 4; i++)
		{
			Add(corners[i]);
			scriptEditorPolygon polygon = m_editor.m_selectedObject.GetComponent<scriptEditorPolygon>();
			Assert.Equal(i + 1, polygon.m_vertices.Count);
			Assert.Equal(landVertices[i], polygon.m_land == null ? 0 : polygon.m_land.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
		}
		Assert.Equal(("CREATE POLYGON", "Now place the other vertices"), (Text("LabelNoteTitle"), Text("LabelNoteText")));
		// Polygon and land sit at the centre of the four corners: ((-1200 + -400) / 2, (-600 + 0)
		// / 2) = (-800, -300).
		At(-800f, -300f, One<Transform>("Polygon"));
		At(-800f, -300f, One<Transform>("Land"));

		Button("SpawnPoint");
		Add(new Vector3(0f, 500f));
		Button("Base");
		Add(new Vector3(600f, -500f));
		Button("Physics");
		Add(new Vector3(1200f, 300f));
		Button("Decorations");
		Add(new Vector3(-1200f, 600f));

		scriptSpawnPoint spawn = One<scriptSpawnPoint>("SpawnPoint");
		At(0f, 500f, spawn.transform);
		Assert.Equal(new[] { spawn.transform }, scriptSpawnPoint.sm_instancesPlayer);
		scriptBase b = One<scriptBase>("Base");
		At(600f, -500f, b.transform);
		Assert.Equal((0, 45f), (b.m_type, b.m_scale));
		At(600f, -450f, b.m_building);
		Assert.Same(b.m_building, One<Transform>("BaseBuilding"));
		scriptEditorPhysicsObject po = One<scriptEditorPhysicsObject>("PhysicsObject");
		At(1200f, 300f, po.transform);
		Assert.Equal((0, 45f), (po.m_type, po.m_scale));
		scriptDecoration d = One<scriptDecoration>("Decoration");
		At(-1200f, 600f, d.transform);
		Assert.Equal((0, 45f), (d.m_type, d.m_scale));
		Assert.Equal("CREATE A DECORATION", Text("LabelNoteTitle"));
		Assert.Empty(Engine.Exceptions);
	}

	// One object of every kind, as GetLevelAsString writes them.
	const string LEVEL = "cam;100.000;-50.000;1200.000;scr;1;0;gra;45.5;bim;2;bgm;3;"
		+ "aA;-800.000;-300.000;3;2.500;4;-400.000;-300.000;400.000;-300.000;400.000;300.000;-400.000;300.000;"
		+ "a1+;-600.000;-200.000;0;a1+;300.000;500.000;1;a2;600.000;-500.000;0;60.000;b;620.000;-430.000;a2;900.000;-500.000;1;40.000;!b;"
		+ "a3+;1200.000;300.000;7;50.000;30.000;1;a3+;1200.000;-300.000;11;200.000;0.000;2;"
		+ "a4;-1200.000;600.000;5;7.000;80.000;45.000;-1.000;1.000;";

	// Level string: what LoadLevelFromString makes of every kind of object (here as the editor
	// restores a kept level), GetLevelAsString writes back the same.
	[Fact]
	public void ALevelStringLoadsIntoEveryKindOfObjectAndIsWrittenBackTheSame()
	{
		Open(LEVEL);
		Camera cam = Camera.main;
		Assert.Equal((100f, -50f, 1200f), (cam.transform.position.x, cam.transform.position.y, cam.orthographicSize));
		Assert.Equal((true, false, 45.5f, 2, 3), (EC.sm_scrollX, EC.sm_scrollY, EC.sm_gravity, EC.sm_backgroundID, EC.sm_bgmID));
		scriptEditorPolygon polygon = One<scriptEditorPolygon>("Polygon");
		At(-800f, -300f, polygon.transform);
		Assert.Equal((3, 2.5f, 4), (polygon.m_type, polygon.m_depth, polygon.m_vertices.Count));
		At(-400f, 0f, polygon.m_vertices[2]);
		scriptLand land = One<scriptLand>("Land");
		Assert.Equal((3, 350), (land.m_type, land.GetComponent<Renderer>().material.renderQueue));
		Assert.Equal(4, land.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
		At(300f, 500f, Assert.Single(scriptSpawnPoint.sm_instancesUFO));
		At(-600f, -200f, Assert.Single(scriptSpawnPoint.sm_instancesPlayer));
		scriptBase[] bases = scriptBase.sm_instances.Select(t => t.GetComponent<scriptBase>()).OrderBy(b => b.m_type).ToArray();
		// The base written with "b;620.000;-430.000" comes back with its building there; the one
		// ending in "!b" has none.
		Assert.Equal(new[] { (0, 60f, true), (1, 40f, false) }, bases.Select(b => (b.m_type, b.m_scale, b.m_building != null)));
		At(620f, -430f, bases[0].m_building);
		scriptEditorPhysicsObject[] objects = Object.FindObjectsOfType<scriptEditorPhysicsObject>().OrderBy(o => o.m_type).ToArray();
		// A last field of 1 comes back as gravity on, 2 as static.
		Assert.Equal(new[] { (7, 50f, true, false), (11, 200f, false, true) }, objects.Select(o => (o.m_type, o.m_scale, o.m_useGravity, o.m_isStatic)));
		Assert.Equal(30f, objects[0].transform.rotation.eulerAngles.z, 3);
		scriptDecoration d = One<scriptDecoration>("Decoration");
		Assert.Equal((5, 7f, 80f, -1f, 1f), (d.m_type, d.m_depth, d.m_scale, d.m_flipX, d.m_flipY));
		Assert.Equal((1f, 0f), (d.GetComponent<MeshFilter>().mesh.uv[0].x, d.GetComponent<MeshFilter>().mesh.uv[1].x));

		// Every number goes back with three decimals, so the written string equals the loaded one
		// character for character.
		Assert.Equal(LEVEL, EC.GetLevelAsString(m_editor.m_levelItemPrefabs));
		Assert.Empty(Engine.Exceptions);
	}

	// Select (the nearest object under the pointer; land stands for its polygon), drag, and edit the
	// selection: a vertex between two neighbours, type, depth, scale; rotate, flip and retype a
	// decoration; the gravity and static check boxes and type of a physics object; retype a base
	// (its building stays) and a spawn point; delete; clone. The Delete key, held over a spawn point
	// on land, deletes only the spawn point.
	[Fact]
	public void TheSelectedObjectIsMovedEditedRetypedDeletedAndCloned()
	{
		Open(LEVEL);
		Vector3 onLand = new Vector3(-800f, -400f);
		Tap(onLand);
		scriptEditorPolygon polygon = One<scriptEditorPolygon>("Polygon");
		Assert.Same(polygon.transform, m_editor.m_selectedObject);
		// Selecting the polygon turns on the renderers of all its vertex markers.
		Assert.All(polygon.m_vertices, v => Assert.True(v.GetComponent<Renderer>().enabled));
		Assert.Equal("Sand", Text("LabelType"));
		Tap(new Vector3(-600f, -200f));
		Assert.Same(scriptSpawnPoint.sm_instancesPlayer[0], m_editor.m_selectedObject);
		// The base moves by 100 in x and y and its building keeps its offset: (620 + 100, -430 +
		// 100) = (720, -330).
		Drag(new Vector3(600f, -500f), new Vector3(700f, -400f));
		scriptBase b = scriptBase.sm_instances[0].GetComponent<scriptBase>();
		At(700f, -400f, b.transform);
		At(720f, -330f, b.m_building);

		Tap(onLand);
		Click("CheckboxAddVertices");
		// With add-vertices on, tapping vertex 0 then vertex 1 puts a new vertex between them:
		// midway of (-1200, -600) and (-400, -600) is (-800, -600), now at index 1.
		Tap(polygon.m_vertices[0].position);
		Tap(polygon.m_vertices[1].position);
		Assert.Equal(5, polygon.m_vertices.Count);
		At(-800f, -600f, polygon.m_vertices[1]);
		// The land is rebuilt with the fifth vertex.
		Assert.Equal(5, polygon.m_land.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
		Tap(onLand);
		Button("TypeNext");
		// A slider value of 0.8 comes out as depth 8 below.
		GameObject.Find("SliderDepth").GetComponent<UISlider>().sliderValue = 0.8f;
		// Taken before scaling, to compare with the same offset afterwards.
		Vector3 offset = polygon.m_vertices[3].position - polygon.transform.position;
		Button("ScaleUp", 6);
		Engine.Step();
		scriptLand land = One<scriptLand>("Land");
		Assert.Equal((4, 8f, 900), (land.m_type, polygon.m_depth, land.GetComponent<Renderer>().material.renderQueue));
		// Each held frame of ScaleUp scales by 1 + 0.5 / 60, so six frames grow the offset by
		// (1.00833)^6, about 1.051.
		Assert.Equal(offset.x * Mathf.Pow(1f + 0.5f / 60f, 6), (polygon.m_vertices[3].position - polygon.transform.position).x, 0.01);

		Tap(new Vector3(-1200f, 600f));
		// Six frames of RotateLeft bring the decoration to 49 degrees; FlipX turns flip X from -1
		// to 1; TypeNext goes from type 5 to 6.
		Button("RotateLeft", 6);
		Button("FlipX");
		Button("TypeNext");
		scriptDecoration d = One<scriptDecoration>("Decoration");
		Assert.Equal((6, 7f, 80f, 1f, 1f), (d.m_type, d.m_depth, d.m_scale, d.m_flipX, d.m_flipY));
		Assert.Equal(49f, d.transform.rotation.eulerAngles.z, 0.01);

		Tap(new Vector3(1200f, 300f));
		Click("CheckboxUseGravity");
		Click("CheckboxIsStatic");
		Button("TypeNext");
		scriptEditorPhysicsObject po = m_editor.m_selectedObject.GetComponent<scriptEditorPhysicsObject>();
		// Each check box tap flips its value, gravity from true to false and static from false to
		// true; TypeNext keeps the scale of 50 and the 30-degree rotation.
		Assert.Equal((8, 50f, false, true), (po.m_type, po.m_scale, po.m_useGravity, po.m_isStatic));
		Assert.Equal(30f, po.transform.rotation.eulerAngles.z, 0.01);

		Tap(new Vector3(700f, -400f));
		Button("TypeNext");
		// The retyped base goes from 0 to 1, the same as the other, and the moved one keeps its
		// building at (720, -330).
		Assert.Equal(new[] { 1, 1 }, scriptBase.sm_instances.Select(t => t.GetComponent<scriptBase>().m_type));
		At(720f, -330f, One<Transform>("BaseBuilding"));
		Tap(new Vector3(-600f, -200f));
		Button("TypeNext");
		Engine.Step();
		// Retyping the player spawn point makes it a UFO one: none left for the player, two for
		// UFOs.
		Assert.Equal((0, 2), (scriptSpawnPoint.sm_instancesPlayer.Count, scriptSpawnPoint.sm_instancesUFO.Count));

		// In delete mode each tap removes what is under it; the land takes its polygon, vertices
		// and itself away.
		Button("Delete");
		Tap(new Vector3(300f, 500f));
		Tap(onLand);
		Assert.Empty(GameObject.FindGameObjectsWithTag("Polygon").Concat(GameObject.FindGameObjectsWithTag("PolygonVertex")).Concat(GameObject.FindGameObjectsWithTag("Land")));
		// The one left is the spawn point retyped at (-600, -200).
		At(-600f, -200f, Assert.Single(scriptSpawnPoint.sm_instancesUFO));
		// In clone mode the first tap picks the decoration and the second places a copy of it,
		// type 6 included, at the empty point.
		Button("Clone");
		Tap(new Vector3(-1200f, 600f));
		Tap(new Vector3(-1200f, -900f));
		Assert.Equal(new[] { (600f, 6), (-900f, 6) }, Object.FindObjectsOfType<scriptDecoration>().Select(x => (x.transform.position.y, x.m_type)));

		// A fresh load of the same level for the Delete key.
		Open(LEVEL);
		Point(new Vector3(-600f, -200f));
		Input.SetKey(KeyCode.Delete, true);
		Engine.Run(3);
		Input.SetKey(KeyCode.Delete, false);
		Assert.Empty(scriptSpawnPoint.sm_instancesPlayer);
		// The polygon under the spawn point is still there, exactly once.
		One<scriptEditorPolygon>("Polygon");
		Assert.Empty(Engine.Exceptions);
	}

	// After a physics object was selected, a new physics object is of its type and scale; a new
	// spawn point or base is still a player spawn point and a base.
	[Fact]
	public void AfterSelectingAPhysicsObjectOnlyNewPhysicsObjectsTakeItsType()
	{
		Open(LEVEL);
		// Selecting the physics object of type 7 and scale 50 sets what a new physics object
		// takes.
		Tap(new Vector3(1200f, 300f));
		Button("SpawnPoint");
		Add(new Vector3(1500f, 900f));
		Button("Base");
		Add(new Vector3(1500f, -900f));
		Button("Physics");
		Add(new Vector3(-1500f, -900f));
		At(1500f, 900f, scriptSpawnPoint.sm_instancesPlayer[1]);
		At(1500f, -900f, scriptBase.sm_instances[2]);
		Assert.Equal(0, scriptBase.sm_instances[2].GetComponent<scriptBase>().m_type);
		scriptEditorPhysicsObject po = Object.FindObjectsOfType<scriptEditorPhysicsObject>()[2];
		Assert.Equal((7, 50f), (po.m_type, po.m_scale));
		Assert.Empty(Engine.Exceptions);
	}

	// Pan with the buttons and the arrow keys (the light and, at 0.3, the background camera follow),
	// zoom between 500 and 3000; the background image and music buttons step once per press.
	[Fact]
	public void TheViewPansAndZoomsAndTheBackgroundAndMusicChange()
	{
		Open();
		Transform cam = Camera.main.transform;
		Button("Right", 10);
		// Each held frame moves 100 / 60 × 7, about 11.667, so ten frames give about 116.67.
		Assert.Equal(10 * 100f / 60f * 7f, cam.position.x, 0.01);
		Input.SetAxis("Keyboard - Vertical", -1f);
		Engine.Run(3);
		// Three more frames with the axis back at 0 show the camera stopped: y stays at -3 ×
		// 11.667, about -35.
		Input.SetAxis("Keyboard - Vertical", 0f);
		Engine.Run(3);
		Assert.Equal(-3 * 100f / 60f * 7f, cam.position.y, 0.01);
		Vector3 light = GameObject.Find("Light").transform.position, background = GameObject.Find("BackgroundCamera").transform.position;
		Assert.Equal((cam.position.x, cam.position.y, cam.position.x * 0.3f, cam.position.y * 0.3f), (light.x, light.y, background.x, background.y));
		// Held long enough to reach the 500 floor; 400 frames of ZoomOut likewise reach the 3000
		// ceiling.
		Button("ZoomIn", 200);
		Assert.Equal(500f, Camera.main.orthographicSize);
		Button("ZoomOut", 400);
		Assert.Equal(3000f, Camera.main.orthographicSize);

		// Held for 3 and 5 frames, each of these still steps only once.
		Button("BackgroundPrev", 3);
		Button("BGMNext", 5);
		Engine.Step();
		AudioSource music = GameObject.Find("BGMManager").GetComponent<AudioSource>();
		// The labels count from 1: background id 3 shows "BG IMAGE 4", music id 1 shows "BGM 2".
		Assert.Equal((3, "BG IMAGE 4", 1, "BGM 2", "bgm1", true), (EC.sm_backgroundID, Text("LabelBackground"), EC.sm_bgmID, Text("LabelBGM"), music.clip.name, music.isPlaying));
		// Only the chosen background object exists.
		Assert.Equal(new[] { false, false, false, true }, Enumerable.Range(0, 4).Select(i => GameObject.Find("Background" + i) != null));
		Button("BGMPrev", 3);
		Button("BGMPrev", 3);
		// Two presses of BGMPrev from 1 go to 0 and then 4; at 4 no music plays.
		Assert.Equal((4, false), (EC.sm_bgmID, music.isPlaying));
		Assert.Empty(Engine.Exceptions);
	}

	// Test: with no player spawn point the note says so and the editor stays; with one the level
	// goes to the test scene through the loading screen.
	[Fact]
	public void TestNeedsAPlayerSpawnPointThenTakesTheLevelToTheTestScene()
	{
		Open();
		// The test button goes through the loading screen, so it has to be registered.
		Engine.RegisterScene("sceneLoadingScreen", HostScenes.BuildLoadingScreen);
		Button("Test");
		Engine.Step();
		Assert.Equal(("ERROR", "The level has no player spawn points!"), (Text("LabelNoteTitle"), Text("LabelNoteText")));
		// The editor stays and nothing is handed over as sm_testLevel.
		Assert.Equal((EditorScenes.EDITOR, null), (Application.loadedLevelName, scriptGameController.sm_testLevel));

		Button("SpawnPoint");
		Add(new Vector3(0f, 500f));
		string level = EC.GetLevelAsString(m_editor.m_levelItemPrefabs);
		m_gui.SendMessage("OnButtonMessageTest");
		// Up to 200 frames for the loading screen to pass the level on.
		Engine.RunUntil(() => Application.loadedLevelName == "sceneTestLevel", 200);
		Assert.Equal(new[] { EditorScenes.EDITOR, "sceneLoadingScreen", "sceneTestLevel" }, Engine.LoadedScenes);
		// The test scene gets exactly the string GetLevelAsString writes.
		Assert.Equal(level, scriptGameController.sm_testLevel);
		Assert.Contains("a1+;0.000;500.000;0;", level);
		Assert.Empty(Engine.Exceptions);
	}

	// Main: the level is kept and the game saved on the way to the main menu; the menu's Editor
	// button brings the editor back with the level.
	[Fact]
	public void MainKeepsTheLevelAndTheEditorRestoresItOnTheWayBack()
	{
		// Registers sceneMainMenu, where Main goes, and builds the start-up objects before the
		// editor opens.
		StartScenes.Register();
		Engine.Build(StartScenes.BuildStartUp);
		Open();
		Button("Base");
		Add(new Vector3(600f, -500f));
		string level = EC.GetLevelAsString(m_editor.m_levelItemPrefabs);
		m_gui.SendMessage("OnButtonMessageMain");
		Engine.Step();
		Assert.Equal(("sceneMainMenu", level), (Application.loadedLevelName, EC.sm_levelBackup));
		// The editor's objects are gone with the scene change.
		Assert.Empty(GameObject.FindGameObjectsWithTag("Base"));
		// Reload reads PlayerPrefs back from this test's folder, so the check sees what was
		// written there.
		PlayerPrefs.Reload();
		Assert.Equal("Multispace", PlayerPrefs.GetString("gameID"));

		Assert.True(UICamera.Click(GameObject.Find("ButtonEditor")));
		Engine.Run(3);
		// Restoring the level uses up the kept copy, leaving sm_levelBackup null.
		Assert.Equal((EditorScenes.EDITOR, null), (Application.loadedLevelName, EC.sm_levelBackup));
		At(600f, -500f, One<Transform>("Base"));
		At(600f, -450f, One<Transform>("BaseBuilding"));
		Assert.Equal(level, EC.GetLevelAsString(Object.FindObjectOfType<EC>().m_levelItemPrefabs));
		Assert.Empty(Engine.Exceptions);
	}
}
