using System.Linq;
using UnityEngine;
using Xunit;
using static HostScenes;
using PTS = scriptPlayTypeSelectionManager;
using WS = scriptWaitScreenManager;

public class LocalMatchStartTests : GameTest
{
	public LocalMatchStartTests()
	{
		Register();
		scriptPlayerProfiles.InitProfiles();
		PTS.sm_mode = PTS.MODE_LOCAL_MULTIPLAYER;
		PTS.sm_localPlayerCount = 1;
		PTS.sm_aiBotsCount = 0;
		PTS.sm_profileID1 = 0;
		// Static fields outlive a test, and xUnit runs this constructor before every test, so each
		// shared value is reset here.
		scriptServerScreenHostAGameManager.sm_levelDataCollectorThread = null;
		scriptMatchData.sm_levels = new int[3];
		scriptMatchData.sm_levelGeneratorParameters = new[] { "", "", "" };
		// The backup is taken after the level arrays are set, so it holds these values and not
		// ones left by an earlier test.
		scriptMatchData.BackupMatchData();
		WS.sm_mode = WS.MODE_CLIENT;
	}

	// Runs frames (the level data is collected on a worker thread) until that scene is loaded.
	static void RunUntilLoaded(string scene)
	{
		// The cap is counted in frames, so a generation that never finishes fails the assert
		// instead of hanging.
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == scene, 100000));
	}

	/// <summary>
	/// Calls m_late after every Update of each frame. A test can then see state that lasts only
	/// between frames while RunUntil drives them.
	/// </summary>
	class LateProbe : MonoBehaviour
	{
		public System.Action m_late;
		void LateUpdate() { m_late(); }
	}

	// The generator window's selectors give the level name and settings; Host generates the level on
	// the worker thread (a result box shows meanwhile) into a level string that the editor's loader
	// reads back into land, bases, spawn points, turrets and UFOs.
	[Fact]
	public void GeneratedLevelReadsBackIntoLandBasesSpawnPointsTurretsAndUFOs()
	{
		Engine.LoadScene(HOST);
		Engine.Step();
		Click("ButtonLevel3");
		Click("ButtonLevel-NextCategory");
		Click("ButtonLevel-USE");
		// Cancel leaves the level selection window open. Only the second USE closes it.
		Click("buttonCancel");
		Assert.NotNull(GameObject.Find("LevelSelectionWindow"));
		Click("ButtonLevel-USE");
		Assert.Null(GameObject.Find("LevelSelectionWindow"));
		// Theme is clicked twice, so it advances two places.
		foreach (string s in new[] { "Theme", "Theme", "Players", "GunTurrets", "UFOs" })
			Click("GeneratorSettingsWindow/" + s + "/ButtonNext");
		Click("buttonGenerate");
		Assert.Null(GameObject.Find("GeneratorSettingsWindow"));
		// A generated level is stored as -100, with the selectors' positions kept as its parameter
		// string.
		Assert.Equal((-100, "DARK CAVE / S", "0;3;2;1;0;1"), (scriptMatchData.sm_levels[2], scriptMatchData.sm_levelNames[2], scriptMatchData.sm_levelGeneratorParameters[2]));
		Assert.Equal("DARK CAVE / S", Text("ButtonLevel3/Label"));

		Engine.Step();
		bool boxShown = false;
		// The result is ORed in each frame, so one frame with the box shown is enough for the
		// check below.
		new GameObject("Probe").AddComponent<LateProbe>().m_late = () => boxShown |= GameObject.Find("QuickResultBox/Root") != null;
		Click("ButtonHost");
		RunUntilLoaded(LOADING);
		Assert.True(boxShown);
		string level = scriptMatchData.sm_levelData[2];
		Assert.StartsWith("cam;0.000;0.000;1600.000;scr;1;1;gra;60;", level);

		Network.Disconnect();
		Transform items = null;
		InGameScene.Prefabs prefabs = InGameScene.BuildPrefabs();
		Engine.Build(() => items = EditorScenes.LevelItems(prefabs));
		scriptEditorController.LoadLevelFromString(level, items);
		string[] words = level.Split(';');
		// Each "aA" record carries its land type three words later. For "aA;x;y;5" the type is 5.
		// Both sides are sorted so placement order does not matter.
		int[] types = words.Select((w, i) => w == "aA" ? int.Parse(words[i + 3]) : -1).Where(t => t >= 0).OrderBy(t => t).ToArray();
		Assert.Equal(types, scriptLand.sm_instances.Select(t => t.GetComponent<scriptLand>().m_type).OrderBy(t => t));
		Assert.Equal(3, scriptBase.sm_instances.Count);
		Assert.Equal(3, scriptSpawnPoint.sm_instancesPlayer.Count);
		var objects = ((scriptEditorPhysicsObject[])Object.FindObjectsOfType(typeof(scriptEditorPhysicsObject))).GroupBy(p => p.m_type).ToDictionary(g => g.Key, g => g.Count());
		Assert.InRange(objects[13], 1, 2);
		Assert.False(objects.ContainsKey(14));
		Assert.InRange(objects[15], 2, 4);
		Assert.Empty(Engine.Exceptions);
	}

	// Start with a local player and two AI bots: the local server starts, the players and bots are
	// registered with their profiles, and the loading screen goes straight on to the game.
	[Fact]
	public void StartRegistersPlayersAndBotsAndGoesThroughTheLoadingScreenToTheGame()
	{
		scriptPlayerProfiles.sm_names[1] = "BEA";
		scriptPlayerProfiles.sm_kills[1] = 5;
		scriptPlayerProfiles.sm_colors[1] = new Color(0f, 0f, 1f);
		PTS.sm_profileID1 = 1;
		PTS.sm_aiBotsCount = 2;
		scriptMatchData.sm_levels = new[] { 2, 0, 0 };
		scriptMatchData.BackupMatchData();
		Engine.LoadScene(HOST);
		Engine.Step();
		Assert.Equal("LOCAL MULTIPLAYER", Text("LabelHostAGame"));
		Assert.Equal("START", Text("ButtonHost/Label"));
		Assert.Null(GameObject.Find("LocationSelector"));

		Click("ButtonHost");
		RunUntilLoaded("sceneInGame");
		// The middle entry proves the loading screen was passed through, not skipped.
		Assert.Equal(new[] { HOST, LOADING, "sceneInGame" }, Engine.LoadedScenes);
		Assert.True(Network.isServer);
		Assert.Equal(WS.GO_BACK_TO_HOST_A_GAME, WS.sm_goBack);
		Assert.Equal("0", scriptMatchData.sm_networkPlayerToString);
		var players = scriptMatchData.GetPlayerList();
		Assert.Equal(new[] { "BEA", "Boomer", "MEGA BLASTER" }, players.Select(p => p.m_name));
		Assert.Equal(new[] { 0, 1, 2 }, players.Select(p => p.m_localPlayerIndex));
		// Colours are 0xRRGGBB. The profile's Color(0, 0, 1) becomes 0x0000ff.
		Assert.Equal(new[] { 0x0000ff, 0xff0000, 0x00dfff }, players.Select(p => p.m_color));
		Assert.All(players, p => Assert.Equal(("0", 0), (p.m_iD, p.m_score)));
		Assert.Equal(new[] { "", "", "" }, scriptMatchData.sm_levelData);
		Assert.Empty(Engine.Exceptions);
	}

	// The loading screen waits 120 frames with the help shown on the first visit, 3 frames later,
	// none for a server, then loads the next scene.
	[Fact]
	public void LoadingScreenWaitsItsFramesThenLoadsTheNextScene()
	{
		scriptLoadingScreenManager.sm_loadNextSceneName = "sceneResultsScreen";
		scriptLoadingScreenManager.sm_visits = 0;
		// Steps until the scene changes: 120 waiting frames plus the loading one gives 121; 3 + 1
		// gives 4; a server loads on its first step, giving 1.
		int[] frames = { 121, 4, 1 };
		for (int visit = 0; visit < 3; visit++)
		{
			if (visit == 2)
				WS.sm_mode = WS.MODE_SERVER;
			Engine.LoadScene(LOADING);
			Assert.Equal(visit == 0, GameObject.Find("DesktopHelp") != null);
			int n = 0;
			// Capped at 200, so a screen that never moves on fails the assert instead of looping
			// forever.
			while (Application.loadedLevelName == LOADING && n < 200)
			{
				Engine.Step();
				n++;
			}
			Assert.Equal(("sceneResultsScreen", frames[visit]), (Application.loadedLevelName, n));
		}
	}
}
