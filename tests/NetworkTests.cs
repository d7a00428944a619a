using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using UnityEngine;
using Xunit;
using static HostScenes;
using static NetScenes;
using LFG = scriptServerScreenLookForAGameManager;
using NM = scriptNetworkManager;
using PTS = scriptPlayTypeSelectionManager;
using WS = scriptWaitScreenManager;

// LAN discovery, hosting, joining, match making and the lobby. The sniffer's datagrams stay on
// loopback: the host's broadcast reaches a test socket on the searchers' port, and servers'
// datagrams are sent to the searching sniffer from addresses 127.0.0.n (the sniffer keeps one
// server per address).
public class NetworkTests : GameTest
{
	/// <summary>
	/// The port the searching sniffer listens on. The hosting test binds its own socket there to
	/// catch the host's broadcast.
	/// </summary>
	const int SEARCH_PORT = 22043;
	/// <summary>
	/// The first field of each datagram. Datagrams from any other game name are dropped.
	/// </summary>
	const string GAME = "MULTISPACEv108";
	const string UNDETERMINED = "NETWORK: Undetermined NAT capabilities. Please wait. Testing more...";
	const string PROBLEM = "NETWORK: Problem determining NAT capabilities. Restarting connection test...";

	public NetworkTests()
	{
		NetScenes.Register();
		scriptPlayerProfiles.InitProfiles();
		scriptPlayerProfiles.sm_names[0] = "ANN";
		scriptPlayerProfiles.sm_kills[0] = 3;
		scriptPlayerProfiles.sm_colors[0] = new Color(1f, 0f, 0f);
		PTS.sm_mode = PTS.MODE_INTERNET;
		scriptServerScreenHostAGameManager.sm_matchName = "FRIDAY";
		NM.NNUKE_sm_serverPort = 25010;
		scriptMatchData.sm_levels = new[] { 2, 0, 0 };
		scriptMatchData.BackupMatchData();
		Engine.Build(() =>	// the start-up scene's persistent managers
		{
			StartScenes.BuildNetworkManagers();
			StartScenes.BuildSoundManagers();
		});
	}

	public override void Dispose()
	{
		// Closing the sniffer frees port 22043 for the next test's sockets.
		scriptLANSniffer.NNUKE_EndSearching();	// closes the sniffer's socket, whichever it is
		base.Dispose();
	}

	// Runs frames, with real time between them for the sockets, until done (at most 3 s, fewer
	// frames than the 5 s after which the sniffer forgets a server).
	static void Until(Func<bool> done)
	{
		Stopwatch watch = Stopwatch.StartNew();
		// A 20 ms sleep per step means at most about 150 steps in 3 s. At 60 frames a second that
		// is 2.5 s of game time, inside the sniffer's 5 s.
		while (!done() && watch.ElapsedMilliseconds < 3000)
		{
			System.Threading.Thread.Sleep(20);
			Engine.Step();
		}
		Assert.True(done());
	}

	static int LanGames() { return scriptLANSniffer.NNUKE_GetGamesList().Count; }

	// A server's datagram from 127.0.0.n to the searchers' port.
	static void Datagram(int n, string message)
	{
		using UdpClient server = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0." + n), 0));
		byte[] bytes = Encoding.ASCII.GetBytes(message);
		server.Send(bytes, bytes.Length, new IPEndPoint(IPAddress.Loopback, SEARCH_PORT));
	}

	static string Receive(UdpClient socket)
	{
		// The timeout is in microseconds: 3000000 is 3 s.
		Assert.True(socket.Client.Poll(3000000, SelectMode.SelectRead));
		IPEndPoint from = null;
		return Encoding.ASCII.GetString(socket.Receive(ref from));
	}

	// The look-for screen's list, "title / text" per item, after a tap on its refresh button.
	static string[] Listed()
	{
		Click("ButtonRefresh");
		Engine.Step();
		List<string> items = new List<string>();
		// Items are named "ListItem 0", "ListItem 1" and so on. Reading stops at the first missing
		// number.
		for (string i; GameObject.Find(i = "Content/ListItem " + items.Count) != null; )
			items.Add(Text(i + "/UILabel-Title") + " / " + Text(i + "/UILabel-Text"));
		return items.ToArray();
	}

	static LFG OpenLookForLan()
	{
		Engine.LoadScene(LOOK);
		Engine.Step();	// the first visit preselects match making
		// The selector order is LAN, MATCH MAKING, DIRECT, so Previous moves from match making to
		// LAN.
		Click("LocationSelector/ButtonPrevious");
		Engine.Step();
		Assert.Equal(scriptLANSniffer.MODE_SEARCH, scriptLANSniffer.sm_mode);
		return GameObject.Find("LookForAGameManager").GetComponent<LFG>();
	}

	static void OpenLobby(int mode)
	{
		WS.sm_mode = mode;
		Engine.LoadScene(WAIT);
		Engine.Step();
	}

	static string[] MatchInfo()
	{
		return new[] { "Name", "ScoreTarget", "TimeLimit", "Levels" }.Select(n => Text("LabelMatchInfo" + n)).ToArray();
	}

	// An RPC arriving from another peer: the network layer calls the lobby's [RPC] method.
	static void FromOtherPeer(string rpc, params object[] args)
	{
		WS wait = GameObject.Find("WaitScreenManager").GetComponent<WS>();
		// The RPC methods are private and found by name, so renaming one breaks this only at run
		// time.
		typeof(WS).GetMethod(rpc, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(wait, args);
	}

	static void Chat(string line)
	{
		Click("InputChat");
		GameObject.Find("InputChat").GetComponent<UIInput>().text = line;
		UICamera.Submit();
	}

	static bool Checked(string name) { return GameObject.Find(name).GetComponent<UICheckbox>().isChecked; }

	// Job 1: hosting on LAN starts the server and opens the lobby; the match is broadcast once a
	// second to the searchers' port, also after the start-up scene's managers are made again (the
	// duplicates go); leaving the lobby stops the broadcast.
	[Fact]
	public void HostingALanMatchBroadcastsItUntilTheHostLeaves()
	{
		using UdpClient searcher = new UdpClient(new IPEndPoint(IPAddress.Loopback, SEARCH_PORT));
		Engine.LoadScene(HOST);
		Engine.Step();	// the first visit preselects match making
		Click("LocationSelector/ButtonPrevious");
		Engine.Step();
		Click("ButtonHost");
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == WAIT, 1000));
		Assert.True(Network.isServer);
		// Building the start-up managers again creates duplicates. The broadcast must still arrive
		// after they are removed.
		Engine.Build(StartScenes.BuildNetworkManagers);
		// 1.1 s covers at least one broadcast at once a second.
		Engine.RunSeconds(1.1f);
		// Datagram fields: game;match name;players;max players;host comment;port.
		Assert.Equal(GAME + ";FRIDAY;1;8;ANN (3)^00^N^OSX^N;25010", Receive(searcher));
		Assert.Equal("[FF0000]ANN[-]", Text("LabelPlayers"));
		Assert.Equal("MY IP = 127.0.0.1:25010", Text("LabelMyIP"));
		// Drained so the poll after leaving sees only datagrams sent after Exit.
		while (searcher.Available > 0)
			Receive(searcher);

		Click("ButtonExit");
		Engine.Step();
		Assert.Equal(HOST, Application.loadedLevelName);
		Assert.False(Network.isServer);
		// Two seconds covers two broadcast periods, so silence here means the broadcast stopped.
		Engine.RunSeconds(2f);
		Assert.False(searcher.Client.Poll(100000, SelectMode.SelectRead));
		Assert.Empty(Engine.Exceptions);
	}

	// Job 2: other games, full servers and servers the country/OS filters refuse are dropped; the
	// rest are listed a page at a time (a cleared page leaves no removed items in the list's data);
	// choosing one stops listening, connects to its address and port and opens the lobby as a client.
	[Fact]
	public void LanMatchesAreFoundFilteredPagedAndJoined()
	{
		// Two matches per page, so the three kept servers fill a page and a half.
		OpenLookForLan().m_matchesPerBatch = 2;
		Datagram(5, "SPACEWARv2;OTHER;1;8;BOB^00^N^OSX^N;25000");
		Datagram(6, GAME + ";CROWDED;8;8;CAT^00^N^OSX^N;25000");
		Datagram(7, GAME + ";ABROAD;1;8;DAN^SE^Y^OSX^N;25000");
		Datagram(2, GAME + ";ALPHA;1;8;EVE (3)^00^N^OSX^N;25010");
		Datagram(3, GAME + ";BETA;2;4;FAY^00^N^WIN^N;25011");
		Datagram(4, GAME + ";GAMMA;3;8;GUS^00^Y^OSX^Y;25012");
		// Of six datagrams only ALPHA, BETA and GAMMA are kept: one other game, one full server
		// and one the filters refuse are dropped.
		Until(() => LanGames() == 3);
		Assert.Equal(new[] { "ALPHA (1/8) / Hosted by EVE (3)", "BETA (2/4) / Hosted by FAY" }, Listed());
		Assert.Equal("1 - 2", Text("LabelMatchListSelector"));
		Click("ButtonNextMatches");
		Engine.Step();
		// The second page is labelled "3 - 4" even though it holds only GAMMA.
		Assert.Equal(("3 - 4", "GAMMA (3/8)"), (Text("LabelMatchListSelector"), Text("ListItem 0/UILabel-Title")));
		Assert.Null(GameObject.Find("ListItem 1"));
		ScrollableListManager list = GameObject.Find("ScrollableListMatches").GetComponent<ScrollableListManager>();
		ScrollableListData page = list.m_scrollableListData;
		list.Clear();
		Engine.Step();
		list.Initialize(page, 0);
		// Unity's != null is false for destroyed objects, so this proves the data still points at
		// live items after Clear.
		Assert.All(page.m_categories[0], item => Assert.True((Transform)item != null));
		Click("ButtonPrevMatches");

		Click("Content/ListItem 1");
		Engine.Step();
		Assert.Equal(WAIT, Application.loadedLevelName);
		Assert.Equal(new[] { "127.0.0.3:25011" }, Network.ConnectAttempts);
		Assert.Equal(scriptLANSniffer.MODE_IDLE, scriptLANSniffer.sm_mode);
		Assert.Equal((WS.MODE_CLIENT, WS.GO_BACK_TO_LOOK_FOR_A_GAME), (WS.sm_mode, WS.sm_goBack));
		Assert.Empty(Engine.Exceptions);
	}

	// A listed server that fills up leaves the list; servers silent for 5 s are forgotten.
	[Fact]
	public void ServersThatFillUpOrFallSilentLeaveTheList()
	{
		OpenLookForLan();
		Datagram(2, GAME + ";ALPHA;1;2;EVE^00^N^OSX^N;25010");
		Datagram(3, GAME + ";BETA;1;8;FAY^00^N^OSX^N;25011");
		Until(() => LanGames() == 2);
		// Lets the list take in both servers before ALPHA's next datagram.
		Engine.Step();
		// ALPHA now reports 2 of 2 players, so it is full and leaves the list.
		Datagram(2, GAME + ";ALPHA;2;2;EVE^00^N^OSX^N;25010");
		Until(() => LanGames() == 1);
		Assert.Equal(new[] { "BETA (1/8) / Hosted by FAY" }, Listed());
		// Five silent seconds are enough for the sniffer to forget BETA.
		Engine.RunSeconds(5f);
		Assert.Empty(Listed());
		Assert.Empty(Engine.Exceptions);
	}

	// Job 3: the host picks a system match-making server, then its own (an address the game replaces
	// becomes this machine; it is saved), and registers the match with its filter comment; the
	// look-for screen lists it while the filters let it through, and joining connects to it.
	[Fact]
	public void MatchMakingRegistersTheMatchAndListsItForJoining()
	{
		// HERE fills slot0 and THERE fills slot1 of the system box.
		NM.sm_systemMatchMakingServers.Add(new scriptMatchMakingServer { m_screenName = "HERE", m_mmsIP = "127.0.0.2", m_mmsPort = 23467 });
		NM.sm_systemMatchMakingServers.Add(new scriptMatchMakingServer { m_screenName = "THERE", m_mmsIP = "127.0.0.4", m_mmsPort = 23468, m_natFacilitatorIP = "127.0.0.5", m_natFacilitatorPort = 50007 });
		Engine.LoadScene(HOST);
		Engine.Step();
		Click("connectionSelectionBoxSystem/slot1/button");
		Engine.Step();
		Assert.Equal(("127.0.0.4", 23468, "127.0.0.5", 50007), (MasterServer.ipAddress, MasterServer.port, Network.natFacilitatorIP, Network.natFacilitatorPort));
		GameObject.Find("connectionSelectionBoxPersonal/slot0/root/input").GetComponent<UIInput>().text = "176.31.32.114";
		Click("connectionSelectionBoxPersonal/slot0/button");
		Engine.Step();
		// The typed address becomes this machine, with the ports 23466 and 50005.
		Assert.Equal(("127.0.0.1", 23466, "127.0.0.1", 50005), (MasterServer.ipAddress, MasterServer.port, Network.natFacilitatorIP, Network.natFacilitatorPort));

		Click("ButtonHost");
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == WAIT, 1000));
		// Reloads the saved prefs to show that the replaced address was written, not only held in
		// memory.
		PlayerPrefs.Reload();
		Assert.Equal("127.0.0.1", PlayerPrefs.GetString("matchMakingServer-0"));
		MasterServer.RequestHostList(GAME);
		HostData host = Assert.Single(MasterServer.PollHostList());
		Assert.Equal(("FRIDAY", "ANN (3)^00^N^OSX^N", 25010, 8), (host.gameName, host.comment, host.port, host.playerLimit));

		LFG.sm_modePrevious = LFG.MODE_MATCH_MAKING_SERVER;
		Engine.LoadScene(LOOK);
		Engine.RunSeconds(2.1f);	// the empty list refreshes itself every 2 s
		Assert.Equal("FRIDAY (1/8)", Text("ListItem 0/UILabel-Title"));
		// The host advertised OSX, so a searcher on WIN with the OS filter on sees nothing.
		NM.NNUKE_sm_operatingSystem = "WIN";	// as a searcher on another system sees it
		scriptSaveGameManager.sm_acceptConnectionsOnlyFromMyOS = true;
		Assert.Empty(Listed());
		NM.NNUKE_sm_operatingSystem = "OSX";
		Assert.Equal(new[] { "FRIDAY (1/8) / Hosted by ANN (3)" }, Listed());
		Click("Content/ListItem 0");
		Engine.Step();
		Assert.Equal((WAIT, "127.0.0.1:25010"), (Application.loadedLevelName, Network.ConnectAttempts.Single()));
		Assert.Empty(Engine.Exceptions);
	}

	// Job 4: the direct tab's addresses are kept as typed; Join connects to the chosen one, or with
	// no address there shows the error box for 5 s. Back from the lobby the tab shows them again.
	[Fact]
	public void DirectConnectKeepsTheAddressesAndJoinsTheChosenOne()
	{
		Engine.LoadScene(LOOK);
		Engine.Step();	// the first visit preselects match making
		Click("LocationSelector/ButtonNext");
		Engine.Step();
		Assert.NotNull(GameObject.Find("connectionSelectionBoxDirect/slot5/root"));
		Assert.Null(GameObject.Find("connectionSelectionBoxDirect/slot6/root"));
		Click("ButtonJoin");
		Assert.Equal("Error connecting to the server: \"Empty connect target\"", Text("ErrorBox/text"));
		// 5.1 s runs just past the box's 5 s display time.
		Engine.RunSeconds(5.1f);
		Assert.Null(GameObject.Find("ErrorBox"));

		Click("connectionSelectionBoxDirect/slot1/root/input");
		GameObject.Find("connectionSelectionBoxDirect/slot1/root/input").GetComponent<UIInput>().text = "127.0.0.1";
		UICamera.Submit();
		Click("connectionSelectionBoxDirect/slot1/button");
		Assert.Equal("127.0.0.1", scriptSaveGameManager.sm_myDirectConnectServerList[1]);
		Click("ButtonJoin");
		Engine.Step();
		// A direct connect uses port 25002, not the 25010 set in the constructor.
		Assert.Equal((WAIT, "127.0.0.1:25002"), (Application.loadedLevelName, Network.ConnectAttempts.Single()));

		Click("ButtonExit");
		Engine.Run(2);
		Assert.Equal(LOOK, Application.loadedLevelName);
		Assert.Equal("DIRECT", Text("LocationSelector/Label"));
		Assert.Equal("127.0.0.1", Text("connectionSelectionBoxDirect/slot1/root/name"));
		Assert.Empty(Engine.Exceptions);
	}

	// Job 5, host: the lobby lists every peer that answered RPCSendNameAndID, with its score, and the
	// match info; chat rolls after 15 rows; a player who leaves is removed; Start stops the broadcast
	// and goes through the loading screen to the match.
	[Fact]
	public void LobbyListsPlayersChatsAndStartsTheMatch()
	{
		// A 0 counts as no level, so { 2, 0, 100 } shows two levels.
		scriptMatchData.sm_levels = new[] { 2, 0, 100 };
		NM.NNUKE_StartServer(false, 8, "FRIDAY", "ANN (3)");
		OpenLobby(WS.MODE_SERVER);
		Assert.Null(GameObject.Find("CheckBoxAIHost"));
		NetworkView view = GameObject.Find("WaitScreenManager").GetComponent<NetworkView>();
		view.RPC("RPCJoinedGame", RPCMode.All, "BOB", "SE", "1", 0, 2, 1, 6, 60f, 0x00ff00);
		Engine.Step();
		Assert.Equal(("[FF0000]ANN[-]\n[00FF00]BOB[-]", "3\n5"), (Text("LabelPlayers"), Text("LabelTotalScores")));
		Assert.Equal(new[] { "FRIDAY", "10", "5min", "2" }, MatchInfo());

		for (int i = 1; i <= 8; i++)
			Chat("line " + i);
		string[] rows = Text("LabelChatText").Split('\n');
		Assert.Equal(15, rows.Length);
		Assert.Equal(("line 1", "<[FF0000]ANN[-]>", "line 8"), (rows[0], rows[1], rows[14]));
		Assert.Equal("", GameObject.Find("InputChat").GetComponent<UIInput>().text);

		// NetworkPlayer's constructor is private. Index 1 stands for BOB.
		NetworkPlayer bob = (NetworkPlayer)typeof(NetworkPlayer).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(int) }, null).Invoke(new object[] { 1 });
		Engine.Broadcast("OnPlayerDisconnected", bob);
		Engine.Step();
		Assert.Equal("[FF0000]ANN[-]", Text("LabelPlayers"));

		Click("ButtonPlay");
		// Only 10 frames are allowed, so the host's loading screen must move on at once.
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "sceneInGame", 10));
		Assert.Equal(new[] { WAIT, LOADING, "sceneInGame" }, Engine.LoadedScenes);
		Assert.Equal((0, "0"), (WS.sm_spawnPointID, scriptMatchData.sm_networkPlayerToString));
		Assert.Equal(scriptLANSniffer.MODE_IDLE, scriptLANSniffer.sm_mode);
		Assert.Empty(Engine.Exceptions);
	}

	// Job 5, client: the match info shows "?" until the server's RPCMatchData fills scriptMatchData;
	// the server's RPCStartGame starts the match at the spawn point it chose.
	[Fact]
	public void ClientGetsTheMatchFromTheServerAndStartsWithIt()
	{
		OpenLobby(WS.MODE_CLIENT);
		Assert.Equal(new[] { "???", "?", "?", "?" }, MatchInfo());
		Assert.Null(GameObject.Find("ButtonPlay"));
		// Three levels, each given as id, name, data bytes and rotate flag. Then the match name,
		// the score target 0 shown as "OFF", 4 max players, pick-ups, teams, own-bullet
		// collisions, and a 12 minute time limit.
		FromOtherPeer("RPCMatchData", 3, "DUNES", Encoding.ASCII.GetBytes("cam;0;0;1600;"), true,
			0, "---", new byte[1], false, -100, "DARK CAVE / S", Encoding.ASCII.GetBytes("cam;1;"), false,
			"SATURDAY", 0, 4, false, true, true, 12);
		Assert.Equal(new[] { "SATURDAY", "OFF", "12min", "2" }, MatchInfo());
		Assert.Equal(new[] { 3, 0, -100 }, scriptMatchData.sm_levels);
		Assert.Equal(new[] { "DUNES", "---", "DARK CAVE / S" }, scriptMatchData.sm_levelNames);
		Assert.Equal(new[] { "cam;0;0;1600;", "", "cam;1;" }, scriptMatchData.sm_levelData);
		Assert.Equal(new[] { true, false, false }, scriptMatchData.sm_levelRotate180);
		Assert.Equal((4, false, true, true, 0), (scriptMatchData.sm_maxPlayers, scriptMatchData.sm_pickUps,
			scriptMatchData.sm_teams, scriptMatchData.sm_ownBulletsCollideWithEachOthers, scriptMatchData.sm_level));

		// The server chooses spawn point 2, and the client must start there.
		FromOtherPeer("RPCStartGame", 2);
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "sceneInGame", 200));
		Assert.Equal(2, WS.sm_spawnPointID);
		Assert.Empty(Engine.Exceptions);
	}

	// Job 5, AI-controlled host: lightweight mode turns the cameras off, drops to 10 fps and pauses
	// the music and background until Esc. Auto hosting announces itself; "GOGO" from a player starts
	// the countdown (posted at 10 s and 5 s), then the match.
	[Fact]
	public void AIHostLightweightModeAndCountdownToTheMatch()
	{
		PTS.sm_profile1AI = true;
		NM.NNUKE_StartServer(false, 8, "FRIDAY", "ANN (3)");
		scriptBGMManager.Play(0);
		AudioSource music = GameObject.Find("BGMManager").GetComponent<AudioSource>();
		OpenLobby(WS.MODE_SERVER);
		// Collected before lightweight mode, so the same cameras are checked when they are turned
		// off and back on.
		Camera[] cameras = (Camera[])UnityEngine.Object.FindObjectsOfType(typeof(Camera));
		Click("CheckBoxLightweight");
		Engine.Run(5);
		Assert.All(cameras, c => Assert.False(c.enabled));
		Assert.Equal((10, 0, false), (Application.targetFrameRate, QualitySettings.vSyncCount, music.isPlaying));
		// A background change made while paused must not show until lightweight mode ends.
		scriptEditorController.sm_backgroundID = 2;
		Engine.Step();
		Assert.Null(GameObject.Find("Background2"));
		// Esc is held for two frames so the lobby reads it while pressed.
		Input.SetKey(KeyCode.Escape, true);
		Engine.Run(2);
		Input.SetKey(KeyCode.Escape, false);
		Assert.False(Checked("CheckBoxLightweight"));
		Assert.All(cameras, c => Assert.True(c.enabled));
		Assert.Equal((60, true), (Application.targetFrameRate, music.isPlaying));
		Assert.NotNull(GameObject.Find("Background2"));

		Click("CheckBoxAIHost");
		Engine.Step();
		Assert.Contains("MATCH AUTO HOSTING IS ON,", Text("LabelChatText"));
		FromOtherPeer("RPCChatLine", "gogo!");
		// 60 * 7 frames is 7 s at 60 frames a second. That is enough to reach the 5 s notice of
		// the countdown.
		Assert.True(Engine.RunUntil(() => Text("LabelChatText").Contains("Match will begin in 5s"), 60 * 7));
		Assert.Contains("gogo!\n<[FF0000]ANN[-]>\nOk, let's begin!", Text("LabelChatText"));
		Assert.Contains("Match will begin in 10s", Text("LabelChatText"));
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "sceneInGame", 60 * 6));
		Assert.Empty(Engine.Exceptions);
	}

	// Job 6: the lobby's NETWORK label shows the connection test's message; after an error the test
	// runs again 3 s later.
	[Fact]
	public void ConnectionTestIsShownAndRepeatedAfterAnError()
	{
		OpenLobby(WS.MODE_CLIENT);
		Assert.Equal(UNDETERMINED, Text("LabelNetworkInfo"));
		Engine.Step();
		Assert.Equal(PROBLEM, Text("LabelNetworkInfo"));
		int frames = 0;
		while (Text("LabelNetworkInfo") == PROBLEM && frames++ < 400)
			Engine.Step();
		Assert.Equal(UNDETERMINED, Text("LabelNetworkInfo"));
		// 180 frames is the 3 s wait at 60 frames a second, with one frame of slack on each side.
		Assert.InRange(frames, 179, 181);
		Engine.Step();
		Assert.Equal(PROBLEM, Text("LabelNetworkInfo"));
		// A client shows no port after its address.
		Assert.Equal("MY IP = 127.0.0.1", Text("LabelMyIP"));
	}

	// Job 7: the look-for screen's filter window shows the "only my country / OS" settings when it
	// opens and keeps the changed ones when it closes.
	[Fact]
	public void FilterWindowLoadsAndSavesTheOptions()
	{
		scriptSaveGameManager.sm_acceptConnectionsOnlyFromMyOS = true;
		Engine.LoadScene(LOOK);
		Engine.Step();
		Click("ButtonFilter");
		Engine.Step();
		Assert.Equal((false, true), (Checked("CheckBoxCountry"), Checked("CheckBoxOS")));
		Assert.Equal("ONLY MY OS\n(OSX)", Text("FilterWindow/LabelOS"));
		Click("CheckBoxCountry");
		Click("CheckBoxOS");
		Click("FilterWindow/ButtonClose");
		Assert.Null(GameObject.Find("FilterWindow"));
		Assert.Equal((true, false), (scriptSaveGameManager.sm_acceptConnectionsOnlyFromMyCountry, scriptSaveGameManager.sm_acceptConnectionsOnlyFromMyOS));
		Assert.Empty(Engine.Exceptions);
	}
}
