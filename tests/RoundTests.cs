using System.Linq;
using UnityEngine;
using Xunit;

// Scores, match rules and rounds, the results screen and the editor's test level: one test per job.
public class RoundTests : GameTest
{
	static string Text(GameObject go) { return go.GetComponent<UILabel>().text; }

	// Kills and suicides: seat 1's bullet kills seat 0's ship (+1 kill and score for the killer,
	// +1 death for the victim, a "+1 killer" label where the ship died); seat 0's self-destruct
	// is a suicide (-1 score, "-1 name"); the score box lists the players sorted by score.
	[Fact]
	public void AKillScoresForTheKillerAndASuicideAgainstTheSuicide()
	{
		InGameScene.StartLocalMatch(2, 0);
		var players = scriptMatchData.GetPlayerList();
		scriptRemotePlayer p1 = players[0], p2 = players[1];
		scriptRocketShip victim = InGameScene.Ship(0), killer = InGameScene.Ship(1);
		InGameScene.Player(1).SetGun1(0);
		// The ships stand 150 units apart on the same x with no velocity, so the shot has a fixed
		// path to the victim.
		InGameScene.Put(killer, new Vector3(0f, -300f, 0f), Vector3.zero);
		InGameScene.Put(victim, new Vector3(0f, -150f, 0f), Vector3.zero);
		// Almost no health left, so one hit kills.
		victim.m_health = 0.01f;
		InGameScene.Press(1, "buttonWeapon1", true);
		Engine.RunUntil(() => victim == null, 60);
		InGameScene.Press(1, "buttonWeapon1", false);
		// One more frame, so the scores and labels catch up with the death.
		Engine.Run(1);
		Assert.True(victim == null);
		Assert.Equal((1, 1, 0, 0), (p2.m_kills, p2.m_score, p2.m_deaths, p2.m_suicides));
		Assert.Equal((0, 0, 1, 0), (p1.m_kills, p1.m_score, p1.m_deaths, p1.m_suicides));
		// The player list itself is re-sorted by score, so p2 now comes first.
		Assert.Equal(new[] { p2, p1 }, players);
		Assert.Equal("[00FF00]+1 [-][00FF00]PLAYER 2[-]", p1.m_lastKilledByWithColor);
		Assert.Equal("[00FF00]PLAYER 2[-]\n[FF0000]PLAYER 1[-]", Text(InGameScene.Hud(0, "scoreBoxPlayers")));
		// Scores are padded to two characters: " 1", " 0", "-1".
		Assert.Equal(" 1\n 0", Text(InGameScene.Hud(0, "scoreBoxScores")));
		Assert.Contains(InGameScene.All<UILabel>(), l => l.text == p1.m_lastKilledByWithColor);

		// Seat 0 respawns and lives past 0.5 s before suicide is pressed.
		Engine.RunUntil(() => InGameScene.Ship(0) != null && InGameScene.Ship(0).m_aliveTimeS > 0.5f, 300);
		InGameScene.Press(0, "buttonSuicide");
		Engine.RunUntil(() => InGameScene.Ship(0) == null, 60);
		Engine.Run(1);
		Assert.Equal((0, -1, 1, 1), (p1.m_kills, p1.m_score, p1.m_deaths, p1.m_suicides));
		Assert.Equal("[FF0000]-1 [-][FF0000]PLAYER 1[-]", p1.m_lastKilledByWithColor);
		Assert.Equal(" 1\n-1", Text(InGameScene.Hud(0, "scoreBoxScores")));
		Assert.Contains(InGameScene.All<UILabel>(), l => l.text == p1.m_lastKilledByWithColor);
		Assert.Empty(Engine.Exceptions);
	}

	// That player shoots seat 0's ship down (the ship remembers the hit as it does a bullet's).
	static void Kill(string killer = "0", int killerIndex = 1)
	{
		Engine.RunUntil(() => InGameScene.Ship(0) != null && InGameScene.Ship(0).m_health > 0f, 300);
		scriptRocketShip ship = InGameScene.Ship(0);
		// A player ID string and an index; GetPlayerWithID("0", 1) later returns that same player.
		ship.m_lastHitByPlayer = killer;
		ship.m_lastHitByPlayerIndex = killerIndex;
		ship.m_health = 0f;
		Engine.Run(2);
	}

	static float Alpha(string sprite) { return InGameScene.Hud(0, sprite).GetComponent<UIWidget>().alpha; }

	// Match rules on the server: a match over level 1, an empty slot and level 2 with score target 1
	// and a 1-minute limit. The labels show the target and the time counting down; the first kill
	// ends round 1 ("round over"), the loading screen brings level 2 (the empty slot skipped) and
	// the scores go to the totals; with both rules off nothing ends the round; when the time runs
	// out the match is over and the results screen follows.
	[Fact]
	public void TheScoreTargetOrTheTimeLimitEndsTheRoundThenTheNextLevelOrTheResultsFollow()
	{
		scriptMatchData.sm_scoreTarget = 1;
		scriptMatchData.sm_timeLimitM = 1;
		// The match is then restarted over the slots [1, 0, 2]; the 0 slot is skipped, so there
		// are 2 levels.
		InGameScene.StartLocalMatch(2, 0);	// the players; then the match restarted over three slots
		scriptMatchData.sm_levels = new[] { 1, 0, 2 };
		scriptMatchData.sm_levelNames[2] = "SECOND";
		scriptMatchData.InitMatch(true);
		scriptMatchData.ClearRemotePlayersStatistics();
		Engine.LoadScene("sceneLoadingScreen");
		Engine.RunUntil(() => InGameScene.Ship(0) != null, 300);
		Engine.RunSeconds(0.5f);
		Assert.Equal("SCORE TARGET 1", Text(InGameScene.Hud(0, "LabelMatchRules")));
		// 60 s minus the 0.5 s played is 59.5 s, shown as 00:59.
		Assert.Equal("TIME 00:59", Text(InGameScene.Hud(0, "LabelMatchTimeLeft")));
		Assert.Equal("LEVEL 1 of 2 - \"LEVEL\"", Text(InGameScene.Hud(0, "LabelLevelAofB")));
		Assert.True(InGameScene.Hud(0, "SpriteRoundOver").activeSelf);
		Assert.False(InGameScene.Hud(0, "SpriteMatchOver").activeSelf);
		// The sprite is active from the start but fully transparent until the round ends.
		Assert.Equal(0f, Alpha("SpriteRoundOver"));

		Kill();
		Assert.Equal(1f, Alpha("SpriteRoundOver"));
		Assert.Equal("sceneInGame", Application.loadedLevelName);
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "sceneLoadingScreen", 400));
		Assert.True(Engine.RunUntil(() => InGameScene.Ship(0) != null, 300));
		Assert.Equal((2, 1), (scriptMatchData.sm_level, scriptMatchData.sm_runningLevelNumber));
		scriptRemotePlayer p2 = scriptMatchData.GetPlayerWithID("0", 1);
		// The round score resets with the new level, and the kill moves into the totals.
		Assert.Equal((0, 1, 1), (p2.m_score, p2.m_scoreAccum, p2.m_killsAccum));
		Engine.Run(2);
		Assert.Equal("LEVEL 2 of 2 - \"SECOND\"", Text(InGameScene.Hud(0, "LabelLevelAofB")));
		// On the last level the match-over sprite takes the round-over one's place.
		Assert.True(InGameScene.Hud(0, "SpriteMatchOver").activeSelf);
		Assert.False(InGameScene.Hud(0, "SpriteRoundOver").activeSelf);

		scriptMatchData.sm_scoreTarget = 0;
		scriptMatchData.sm_timeLimitM = 0;
		Kill();
		// 70 s is past the 1-minute limit, yet with both rules off the round goes on.
		scriptGameController.sm_timeSinceLevelLoadS = 70f;	// the clock put forward, as the server's sync does
		Engine.RunSeconds(1f);
		Assert.Equal((1, 0f), (p2.m_score, Alpha("SpriteMatchOver")));
		scriptMatchData.sm_timeLimitM = 1;
		// 2 s before the limit; the sprite shows between 1.5 and 2.5 s later.
		scriptGameController.sm_timeSinceLevelLoadS = 58f;
		Engine.Run(4);
		Assert.Equal("TIME 00:01", Text(InGameScene.Hud(0, "LabelMatchTimeLeft")));
		Engine.RunSeconds(1.5f);
		Assert.Equal(0f, Alpha("SpriteMatchOver"));
		Engine.RunSeconds(1f);
		Assert.Equal(1f, Alpha("SpriteMatchOver"));
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "sceneResultsScreen", 400));
		Assert.Equal(new[] { "sceneInGame", "sceneLoadingScreen", "sceneResultsScreen" }, Engine.LoadedScenes.Skip(Engine.LoadedScenes.Count - 3));
		// One kill in each round adds up to 2 in the totals.
		Assert.Equal((2, 2), (p2.m_scoreAccum, p2.m_killsAccum));
		Assert.Empty(Engine.Exceptions);
	}

	// Results after a match with a remote player who won it: the table by accumulated score, the
	// match added to the local profile with its gun and ship usage and saved, no "you won"; chat
	// lines roll in 15 rows, a line from another peer shows; Continue disconnects and goes back
	// to the look-for screen. Then an AI host (a tie: "you won" shows) says its lines after 2 s and
	// continues to the host screen by itself after 4 s.
	[Fact]
	public void ResultsShowTheTableSaveTheProfileChatAndContinue()
	{
		Engine.RegisterScene(RoundScenes.RESULTS, RoundScenes.BuildResults);
		scriptMatchData.sm_scoreTarget = 1;
		InGameScene.StartLocalMatch(1, 0);
		// The colour 0x0000ff gives the "[0000FF]REMOTE" label.
		scriptMatchData.AddRemotePlayer("REMOTE", "FI", "1", 0, 0, 0, 0, 0f, 0x0000ff);
		scriptPlayer player = InGameScene.Player(0);
		player.SetGun1(4);
		InGameScene.Press(0, "buttonWeapon1", true);
		Engine.Run(30);
		InGameScene.Press(0, "buttonWeapon1", false);
		InGameScene.Press(0, "buttonSuicide");
		Engine.Run(2);
		// The remote player gets the kill, meets score target 1 and wins, so no "you won" shows.
		Kill("1", 0);
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == RoundScenes.RESULTS, 600));
		Engine.Run(1);
		Assert.Equal("[0000FF]REMOTE[-]\n[FF0000]PLAYER 1[-]", Text(GameObject.Find("LabelPlayers")));
		Assert.Equal(("1\n0", "0\n1", "0\n1", "1\n-1"), (Text(GameObject.Find("LabelKills")), Text(GameObject.Find("LabelSuicides")), Text(GameObject.Find("LabelDeaths")), Text(GameObject.Find("LabelTotal"))));
		Assert.Null(GameObject.Find("YouWon"));
		PlayerPrefs.Reload();
		Assert.Equal((1, 1, 0, 1), (PlayerPrefs.GetInt("deaths-0"), PlayerPrefs.GetInt("suicides-0"), PlayerPrefs.GetInt("kills-0"), PlayerPrefs.GetInt("matchesPlayed-0")));
		Assert.Equal(scriptMatchData.sm_totalPlayTimeS, PlayerPrefs.GetFloat("playTimeS-0"), 3);
		Assert.InRange(PlayerPrefs.GetInt("gunFired-0-4"), 2, 6);
		Assert.InRange(PlayerPrefs.GetFloat("gunWieldTimeS-0-4"), 0.4f, scriptMatchData.sm_totalPlayTimeS);
		Assert.InRange(PlayerPrefs.GetFloat("rocketShipUsageTimeS-0-" + player.GetRocketShipType()), 1f, scriptMatchData.sm_totalPlayTimeS);

		UIInput chat = GameObject.Find("InputChat").GetComponent<UIInput>();
		for (int i = 1; i <= 8; i++)
		{
			chat.selected = true;
			chat.text = "line " + i;
			chat.Submit();
		}
		GameObject.Find("ResultsScreenManager").GetComponent<NetworkView>().RPC("RPCChatLine", RPCMode.All, "hi from REMOTE");
		string[] rows = Text(GameObject.Find("LabelChatText")).Split('\n');
		Assert.Equal(15, rows.Length);
		Assert.Equal(("<[FF0000]PLAYER 1[-]>", "line 2", "line 8", "hi from REMOTE"), (rows[0], rows[1], rows[13], rows[14]));
		Assert.Equal("", chat.text);
		scriptWaitScreenManager.sm_goBack = scriptWaitScreenManager.GO_BACK_TO_LOOK_FOR_A_GAME;
		UICamera.Click(GameObject.Find("ButtonContinue"));
		Engine.Run(1);
		Assert.Equal(("sceneServerScreenLookForAGame", false), (Application.loadedLevelName, Network.isServer));

		// With the statistics cleared the scores tie at 0, and "you won" shows for the host.
		scriptMatchData.ClearRemotePlayersStatistics();
		Network.InitializeServer(0, 25000, false);
		scriptWaitScreenManager.sm_aiControlledHost = true;
		scriptWaitScreenManager.sm_goBack = scriptWaitScreenManager.GO_BACK_TO_HOST_A_GAME;
		Engine.LoadScene(RoundScenes.RESULTS);
		// At 1.9 s the chat is still empty; by 2.1 s the host's lines are in.
		Engine.RunSeconds(1.9f);
		Assert.NotNull(GameObject.Find("YouWon"));
		Assert.Equal("", Text(GameObject.Find("LabelChatText")).Trim());
		Engine.RunSeconds(0.2f);
		Assert.StartsWith("<[FF0000]PLAYER 1[-]>\nThanks for playing!\n<[FF0000]PLAYER 1[-]>\nSee you again.", Text(GameObject.Find("LabelChatText")));
		Assert.Equal(RoundScenes.RESULTS, Application.loadedLevelName);
		// About 4.1 s in, it has moved on to the host screen by itself.
		Engine.RunSeconds(2f);
		Assert.Equal((HostScenes.HOST, true), (Application.loadedLevelName, scriptServerScreenHostAGameManager.sm_aiHostPassthrough));
		Assert.Empty(Engine.Exceptions);
	}

	// Test level: the editor's TEST hands its level over and goes through the loading screen to
	// sceneTestLevel, whose test server starts the server; the level is built from the editor's
	// level in test mode: no rules, no round labels, no clock, no scores or usage statistics.
	// Exit returns through the loading screen to the editor with the level kept to restore.
	[Fact]
	public void TheTestLevelPlaysTheEditorsLevelWithoutRulesAndExitReturnsToTheEditor()
	{
		RoundScenes.RegisterTestLevel();
		string level = scriptLevelData.BUILT_IN_LEVELS[0];
		scriptGameController.sm_testLevel = level;
		scriptLoadingScreenManager.sm_loadNextSceneName = RoundScenes.TEST_LEVEL;
		Engine.LoadScene("sceneLoadingScreen");
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == RoundScenes.TEST_LEVEL && InGameScene.Ship(0) != null, 300));
		Assert.True(Network.isServer);
		// The test level is handed over and cleared, and the editor keeps it as its backup.
		Assert.Equal((null, level), (scriptGameController.sm_testLevel, scriptEditorController.sm_levelBackup));
		Assert.Equal(10, scriptLand.sm_instances.Count);
		// The ship spawned at one of the player spawn points.
		Assert.Contains(scriptSpawnPoint.sm_instancesPlayer, sp => sp.position.x == InGameScene.Ship(0).transform.position.x);
		Engine.RunSeconds(2f);
		foreach (string name in new[] { "LabelMatchRules", "LabelMatchTimeLeft", "LabelLevelAofB", "SpriteRound1", "SpriteRoundOver", "SpriteMatchOver" })
			Assert.False(InGameScene.Hud(0, name).activeInHierarchy, name);
		Assert.Equal((0f, 0f), (scriptMatchData.sm_timeS, scriptMatchData.sm_totalPlayTimeS));
		Assert.Equal("", Text(InGameScene.Hud(0, "scoreBoxPlayers")));
		// In test mode no ship usage time is counted for the profile.
		Assert.Equal(0f, scriptPlayerProfiles.sm_matchRocketShipUsageTimeS[InGameScene.Player(0).m_usedPlayerProfileID, InGameScene.Ship(0).m_type]);

		InGameScene.Press(0, "buttonExit");
		// Exit reaches the editor within 10 frames, through the loading screen.
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == EditorScenes.EDITOR, 10));
		Assert.Equal(new[] { "sceneLoadingScreen", RoundScenes.TEST_LEVEL, "sceneLoadingScreen", EditorScenes.EDITOR }, Engine.LoadedScenes);
		Assert.Equal(level, scriptEditorController.sm_levelBackup);
		Assert.False(Network.isServer);
		Assert.Empty(Engine.Exceptions);
	}
}
