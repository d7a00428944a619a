/*
 * Tests the play type selection scene: each test loads it, clicks its selectors and buttons by
 * path, steps the engine so the scene reacts, and checks the scene's objects along with the static
 * fields of the manager and the player profiles. Those statics outlive a scene load, which is how
 * a choice made on one visit is checked on the next.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static HostScenes;
using PTS = scriptPlayTypeSelectionManager;

public class PlayTypeSelectionTests : GameTest
{
	/// <summary>
	/// xUnit builds a new instance for every test, so this reset runs before each one. Slots 1 and
	/// 4 get empty names, which the profile selectors skip, and slot 2 (CARL) is red, so its label
	/// reads [FF0000]CARL[-].
	/// </summary>
	public PlayTypeSelectionTests()
	{
		Register();
		scriptPlayerProfiles.InitProfiles();
		new[] { "ANNA", "", "CARL", "DORA", "" }.CopyTo(scriptPlayerProfiles.sm_names, 0);
		scriptPlayerProfiles.sm_colors[2] = new Color(1f, 0f, 0f);
		scriptPlayerProfiles.sm_selectedPlayerProfile = new int[4];
		PTS.sm_mode = PTS.MODE_INTERNET;
		PTS.sm_previousLocalPlayerCount = 1;
		PTS.sm_aiBotsCount = 0;
		PTS.sm_profile1AI = PTS.sm_profile2AI = PTS.sm_profile3AI = PTS.sm_profile4AI = false;
	}

	/// <summary>
	/// GameObject.Find returns null when no active object has the name, so Get also tells whether a
	/// widget is shown.
	/// </summary>
	static GameObject Get(string name) { return GameObject.Find(name); }

	// Internet / local mode, player and bot counts with the selector layout, one profile per player
	// from the valid ones (colour coded), Play, and the profiles preselected on the next visit.
	[Fact]
	public void ModeCountsAndProfilesGoToTheHostScreenAndArePreselectedNextTime()
	{
		scriptPlayerProfiles.sm_selectedPlayerProfile[0] = 2;
		Engine.LoadScene(PLAY_TYPE);
		Engine.Step();
		Assert.Equal("[FF0000]CARL[-]", Text("Profile1Selector/Label"));
		Assert.Equal(new[] { false, true, true, false }, new[] { "ButtonPlay", "ButtonHostAGame", "ButtonLookForAGame", "PlayerCountSelector" }.Select(n => Get(n) != null));

		Click("ModeSelector/ButtonNext");
		Engine.Step();
		Click("AICountSelector/ButtonNext");
		Click("AICountSelector/ButtonNext");
		Engine.Step();
		Assert.Equal(PTS.MODE_LOCAL_MULTIPLAYER, PTS.sm_mode);
		Assert.Null(Get("ButtonHostAGame"));
		Assert.Null(Get("Profile2Selector"));
		Assert.Equal(2, PTS.sm_aiBotsCount);
		// With one local player and two bots, seat 2 is a bot seat.
		Assert.Equal(12, PTS.GetProfileIndexForLocalPlayer(2));
		Assert.True(PTS.IsLocalPlayerAIControlled(2));

		Click("PlayerCountSelector/ButtonNext");
		Click("PlayerCountSelector/ButtonNext");
		Engine.Step();
		// The selectors start from the zeroed profile array. One Next moves the second player from
		// slot 0 past empty slot 1 to CARL (2). Two Nexts move the third player from 0 to 2 and
		// then to 3.
		Click("Profile2Selector/ButtonNext");
		Click("Profile3Selector/ButtonNext");
		Click("Profile3Selector/ButtonNext");
		Engine.Step();
		Assert.Equal(3, PTS.sm_localPlayerCount);
		Assert.Equal(0, PTS.sm_aiBotsCount);
		Assert.Null(Get("AICountSelector"));
		Assert.Null(Get("Profile4Selector"));
		Assert.Equal(new Vector3(0f, -164.5907f, 0f), Get("Profile3Selector").transform.localPosition);
		Assert.Equal(new[] { 2, 2, 3 }, scriptPlayerProfiles.sm_selectedPlayerProfile.Take(3));
		Assert.Equal(new[] { 2, 2, 3 }, new[] { PTS.GetProfileIndexForLocalPlayer(0), PTS.GetProfileIndexForLocalPlayer(1), PTS.GetProfileIndexForLocalPlayer(2) });

		Click("ButtonPlay");
		Engine.Step();
		Assert.Equal(HOST, Application.loadedLevelName);
		Assert.Equal(scriptServerScreenHostAGameManager.MODE_LOCAL, scriptServerScreenHostAGameManager.sm_mode);

		Engine.LoadScene(PLAY_TYPE);
		Engine.Step();
		Assert.Equal(3, PTS.sm_localPlayerCount);
		// Each label is an eight-character colour tag, the name and "[-]", so Substring(8, 4)
		// keeps just the four-letter name.
		Assert.Equal(new[] { "CARL", "CARL", "DORA" }, new[] { 1, 2, 3 }.Select(i => Text("Profile" + i + "Selector/Label").Substring(8, 4)));
		Assert.Empty(Engine.Exceptions);
	}

	// Two players: tablet, vertical and horizontal split with their sprite; the AI checkboxes.
	[Fact]
	public void TwoPlayerSplitModesAndAICheckboxes()
	{
		// A remembered count of 2 brings up the two-player split selector. The first mode is
		// checked without a click and each later one after a Next.
		Application.platform = RuntimePlatform.Android;
		PTS.sm_mode = PTS.MODE_LOCAL_MULTIPLAYER;
		PTS.sm_previousLocalPlayerCount = 2;
		PTS.sm_rotateOtherScreen180 = true;
		Engine.LoadScene(PLAY_TYPE);
		UISprite sprite = Get("SpriteSplitMode").GetComponent<UISprite>();
		string[] sprites = { "splitTablet", "splitVertical", "splitHorizontal" };
		// Only the first, tablet mode keeps the rotate flag that was set beforehand; the vertical
		// and horizontal modes clear it.
		bool[] vertical = { false, true, false }, rotated = { true, false, false };
		for (int i = 0; i < 3; i++)
		{
			if (i > 0) Click("2PModeSelector/ButtonNext");
			Engine.Step();
			Assert.Equal(sprites[i], sprite.spriteName);
			Assert.Equal(vertical[i], PTS.sm_verticalSplit);
			Assert.Equal(rotated[i], PTS.sm_rotateOtherScreen180);
		}

		Click("Profile2Selector/CheckBoxAI");
		Engine.Step();
		Assert.True(PTS.IsLocalPlayerAIControlled(1));
		Assert.False(PTS.IsLocalPlayerAIControlled(0));
	}

	// Back goes to the main menu, Host and Look for a game to their screens; all leave one local
	// player and remember the count for the next visit.
	[Fact]
	public void BackHostAndLookLoadTheirScenes()
	{
		// Each pass reloads the scene from internet mode with two remembered players, so every
		// button starts from the same state.
		string[] buttons = { "ButtonBack", "ButtonHostAGame", "ButtonLookForAGame" };
		string[] scenes = { "sceneMainMenu", HOST, "sceneServerScreenLookForAGame" };
		for (int i = 0; i < 3; i++)
		{
			PTS.sm_mode = PTS.MODE_INTERNET;
			PTS.sm_previousLocalPlayerCount = 2;
			Engine.LoadScene(PLAY_TYPE);
			Engine.Step();
			Click(buttons[i]);
			Engine.Step();
			Assert.Equal(scenes[i], Application.loadedLevelName);
			Assert.Equal(1, PTS.sm_localPlayerCount);
			// Leaving resets the current count to one, while the remembered count stays at two.
			Assert.Equal(2, PTS.sm_previousLocalPlayerCount);
		}
	}
}
