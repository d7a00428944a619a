/*
 * xUnit tests that drive the host screen through the scenes HostScenes builds. The constructor
 * registers the scenes and resets the static state that persists between tests: the play-type and
 * host manager modes, player profiles and match data. Each test opens the host scene, taps objects
 * by path, steps frames and asserts on labels, static fields or PlayerPrefs. Each test ends by
 * checking that Engine logged no exceptions.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static HostScenes;
using HAG = scriptServerScreenHostAGameManager;
using PTS = scriptPlayTypeSelectionManager;

public class HostScreenTests : GameTest
{
	public HostScreenTests()
	{
		Register();
		scriptPlayerProfiles.InitProfiles();
		// Internet mode matters only together with the first-update flag; with that flag false the
		// host screen stays in local mode.
		PTS.sm_mode = PTS.MODE_INTERNET;
		HAG.sm_mode = HAG.MODE_LOCAL;
		// "---" is the name the tests expect for an empty level slot.
		HAG.sm_levelName1 = HAG.sm_levelName2 = HAG.sm_levelName3 = "---";
		FirstUpdate(false);
		// Three level slots: ID 0 with name "---" is an empty slot, as the NONE button later
		// produces.
		scriptMatchData.sm_levels = new int[3];
		scriptMatchData.sm_levelNames = new[] { "---", "---", "---" };
		scriptMatchData.sm_levelRotate180 = new bool[3];
		scriptMatchData.sm_levelGeneratorParameters = new[] { "", "", "" };
		scriptMatchData.sm_timeLimitM = 5;
		scriptMatchData.sm_scoreTarget = 10;
		scriptMatchData.sm_maxPlayers = 8;
		// Called last, after every match value above has been set.
		scriptMatchData.BackupMatchData();
	}

	// The host screen preselects match making on its first visit in internet mode.
	static void FirstUpdate(bool first)
	{
		// The field is non-public and static, hence reflection. If the name does not match,
		// GetField returns null and SetValue throws NullReferenceException.
		typeof(HAG).GetField("sm_1stUpdate", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, first);
	}

	static Transform Find(string path) { return GameObject.Find(path).transform; }

	static void Open()
	{
		Engine.LoadScene(HOST);
		// One frame runs so the screen's first update happens before the test reads it.
		Engine.Step();
	}

	static string[] Window()
	{
		// Order is category, number, name, then icon sprite name; tests index 0 and 3 for category
		// and icon.
		return new[] { "CategoryName", "LevelNumber", "LevelName" }.Select(n => Text("LevelSelectionWindow/" + n))
			.Append(GameObject.Find("LevelIcon").GetComponent<UISprite>().spriteName).ToArray();
	}

	// Slots 1-3: browse levels and categories, use (rotated), none, cancel; the match data, the slot
	// button's label and rotate marker follow, and Play shows only with a valid level.
	[Fact]
	public void LevelWindowFillsTheSlotsAndPlayShowsWithAValidLevel()
	{
		// Profile slot 0 holds a home-made level, so the HOME MADE category has an entry.
		scriptPlayerProfiles.sm_levels[0] = "cam;0;0;1600;";
		scriptPlayerProfiles.sm_levelNames[0] = "MY CAVE;  /  2P";
		Open();
		Assert.Equal("HOST A MATCH", Text("LabelHostAGame"));
		// No level is chosen yet, so the Host button is not shown.
		Assert.Null(GameObject.Find("ButtonHost"));

		Click("ButtonLevel2");
		Assert.Equal(new[] { "BUILT-IN", "1 of 4", "GREEN VALLEY  /  2-8P", "01" }, Window());
		// Going back from level 1 of 4 wraps to 4 of 4.
		Click("ButtonLevel-PrevLevel");
		Assert.Equal(new[] { "BUILT-IN", "4 of 4", "METAL CITADEL  /  2-8P", "04" }, Window());
		// "180" uses the level rotated and closes the window; the slot button then shows the name
		// without the player-count suffix.
		Click("ButtonLevel-180");
		Assert.Null(GameObject.Find("LevelSelectionWindow"));
		Assert.Equal("METAL CITADEL", Text("ButtonLevel2/Label"));
		Assert.NotNull(GameObject.Find("ButtonLevel2/Sprite-Rotate180-Root/Sprite"));
		Engine.Step();
		Assert.Equal("HOST", Text("ButtonHost/Label"));

		Click("ButtonLevel1");
		// From BUILT-IN, NextCategory steps through these three categories in order, each with the
		// icon listed at the same index.
		string[] categories = { "HOME MADE", "GENERATOR", "BONUS" }, icons = { "00", "-100", "100" };
		for (int i = 0; i < 3; i++)
		{
			Click("ButtonLevel-NextCategory");
			Assert.Equal(new[] { categories[i], icons[i] }, new[] { Window()[0], Window()[3] });
		}
		Click("ButtonLevel-USE");
		Click("ButtonLevel3");
		Click("ButtonLevel-NONE");
		Click("ButtonLevel3");
		Click("ButtonLevel-CANCEL");
		// Slot 1 took the BONUS level (ID 100), slot 2 the rotated built-in 4, slot 3 NONE (0);
		// the final CANCEL changed nothing.
		Assert.Equal(new[] { 100, 4, 0 }, scriptMatchData.sm_levels);
		Assert.Equal(new[] { "LAVA LAKE", "METAL CITADEL", "---" }, scriptMatchData.sm_levelNames);
		Assert.Equal(new[] { false, true, false }, scriptMatchData.sm_levelRotate180);
		Assert.Equal(new[] { "LAVA LAKE", "METAL CITADEL", "---" }, new[] { 1, 2, 3 }.Select(i => Text("ButtonLevel" + i + "/Label")));

		// a home-made level its profile slot no longer holds is not a valid level
		Click("ButtonLevel1");
		// Two steps back from BONUS reach HOME MADE, so USE puts ID -1 (profile slot 0) into slot
		// 1.
		Click("ButtonLevel-PrevCategory");
		Click("ButtonLevel-PrevCategory");
		Click("ButtonLevel-USE");
		Click("ButtonLevel2");
		Click("ButtonLevel-NONE");
		Assert.Equal(new[] { -1, 0, 0 }, scriptMatchData.sm_levels);
		Engine.Step();
		Assert.NotNull(GameObject.Find("ButtonHost"));
		// Emptying profile slot 0 makes the -1 level invalid, and after one frame the Host button
		// is gone again.
		scriptPlayerProfiles.sm_levels[0] = "";
		Engine.Step();
		Assert.Null(GameObject.Find("ButtonHost"));
		Assert.Empty(Engine.Exceptions);
	}

	// Rule sliders and checkboxes, match name and port (with their refresh buttons); Back saves
	// them and returns to the play type selection.
	[Fact]
	public void RulesNameAndPortAreSavedOnBack()
	{
		Open();
		// Slider 0 turns the time limit off and gives 2 max players; 0.5 gives a score target of
		// 10.
		Find("TimeLimit/Slider").GetComponent<UISlider>().sliderValue = 0f;
		Find("ScoreTarget/Slider").GetComponent<UISlider>().sliderValue = 0.5f;
		Find("MaxPlayers/Slider").GetComponent<UISlider>().sliderValue = 0f;
		// Each tap toggles: pick-ups go from checked to unchecked, teams and own bullets from
		// unchecked to checked.
		Click("CheckBoxPickUps");
		Click("CheckBoxTeams");
		Click("CheckBoxOwnBullets");
		Engine.Step();
		Assert.Equal(new[] { "TIME LIMIT - OFF", "SCORE TARGET - 10", "MAX PLAYERS - 2" }, new[] { "TimeLimit", "ScoreTarget", "MaxPlayers" }.Select(n => Text(n + "/Label")));
		Assert.Equal((0, 10, 2), (scriptMatchData.sm_timeLimitM, scriptMatchData.sm_scoreTarget, scriptMatchData.sm_maxPlayers));
		Assert.Equal((false, true, true), (scriptMatchData.sm_pickUps, scriptMatchData.sm_teams, scriptMatchData.sm_ownBulletsCollideWithEachOthers));

		UIInput name = Find("InputMatchName").GetComponent<UIInput>(), port = Find("InputMatchPort").GetComponent<UIInput>();
		Click("InputMatchName");
		name.text = "FRIDAY";
		UICamera.Submit();
		Click("InputMatchPort");
		port.text = "25010";
		// The port is committed by deselecting the input after a frame, not by Submit as the name
		// was.
		Engine.Step();
		port.selected = false;
		Engine.Step();
		// The inputs are overwritten with junk, and the refresh buttons must restore the stored
		// values.
		port.text = "x";
		name.text = "";
		Click("ButtonRefreshPort");
		Click("ButtonRefreshName");
		Assert.Equal(("FRIDAY", "25010"), (name.text, port.text));
		Assert.Equal(25010, scriptNetworkManager.NNUKE_sm_serverPort);

		Click("ButtonBack");
		Engine.Step();
		Assert.Equal(PLAY_TYPE, Application.loadedLevelName);
		// Reloading makes the reads below come from what Back saved.
		PlayerPrefs.Reload();
		Assert.Equal("FRIDAY", PlayerPrefs.GetString("matchName"));
		// The booleans are stored as ints: pick-ups off gives 0, teams on gives 1.
		Assert.Equal(new[] { 25010, 0, 10, 2, 0, 1 }, new[] { "matchPort", "matchTimeLimit", "matchScoreTarget", "matchMaxPlayers", "matchPickUps", "matchTeams" }.Select(k => PlayerPrefs.GetInt(k)));
		Assert.Empty(Engine.Exceptions);
	}

	// First visit in internet mode: match making with its selection boxes (system servers, own
	// servers typed in); LAN closes them. The filter window reads and writes the filter options.
	[Fact]
	public void MatchMakingSelectionBoxesAndFilterWindow()
	{
		// First visit: the screen should preselect match making.
		FirstUpdate(true);
		scriptNetworkManager.sm_systemMatchMakingServers.Clear();
		scriptNetworkManager.sm_personalMatchMakingServers.Clear();
		// One system server, so slot 0 shows it and the other enabled slots show "N/A"; slot 3 is
		// beyond the 3 enabled.
		scriptNetworkManager.sm_systemMatchMakingServers.Add(new scriptMatchMakingServer { m_screenName = "EUROPE" });
		scriptSaveGameManager.sm_acceptConnectionsOnlyFromMyCountry = false;
		Open();
		Assert.Equal(HAG.MODE_MATCH_MAKING_SERVER, HAG.sm_mode);
		Assert.Equal("MATCH MAKING", Text("LocationSelector/Label"));
		Assert.Equal(new[] { "EUROPE", "N/A", "N/A" }, new[] { 0, 1, 2 }.Select(i => Text("connectionSelectionBoxSystem/slot" + i + "/root/name")));
		Assert.Null(GameObject.Find("connectionSelectionBoxSystem/slot3/root"));

		Click("connectionSelectionBoxSystem/slot1/button");
		Engine.Step();
		// Choosing a system server clears the personal choice to -1, and the reverse holds below.
		Assert.Equal((1, -1), (HAG.sm_selectedMatchMakingSystem, HAG.sm_selectedMatchMakingUser));
		Assert.NotNull(GameObject.Find("connectionSelectionBoxSystem/slot1/selectionBoxSelectedSprite/Sprite"));
		Click("connectionSelectionBoxPersonal/slot2/root/input");
		Find("connectionSelectionBoxPersonal/slot2/root/input").GetComponent<UIInput>().text = "127.0.0.7";
		Click("connectionSelectionBoxPersonal/slot2/button");
		Engine.Step();
		Assert.Equal((-1, 2), (HAG.sm_selectedMatchMakingSystem, HAG.sm_selectedMatchMakingUser));
		// The typed address is kept both in the save-game list and in the network manager's
		// personal server list at the same index.
		Assert.Equal("127.0.0.7", scriptSaveGameManager.sm_myMatchMakingServerList[2]);
		Assert.Equal("127.0.0.7", scriptNetworkManager.sm_personalMatchMakingServers[2].m_mmsIP);

		// Previous from MATCH MAKING goes to LAN, which closes the selection boxes.
		Click("LocationSelector/ButtonPrevious");
		Engine.Step();
		Assert.Equal(HAG.MODE_LOCAL, HAG.sm_mode);
		Assert.Null(GameObject.Find("connectionSelectionBoxSystem/slot0/root"));

		Click("ButtonFilter");
		Engine.Step();
		Assert.Equal("ONLY MY COUNTRY(00)", Text("FilterWindow/LabelCountry"));
		Assert.False(Find("CheckBoxCountry").GetComponent<UICheckbox>().isChecked);
		Click("CheckBoxCountry");
		Click("FilterWindow/ButtonClose");
		Assert.Null(GameObject.Find("FilterWindow"));
		// Closing the window writes the toggled country box to the save-game setting.
		Assert.True(scriptSaveGameManager.sm_acceptConnectionsOnlyFromMyCountry);
		Assert.Empty(Engine.Exceptions);
	}
}
