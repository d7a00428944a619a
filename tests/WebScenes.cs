using System;
using System.IO;
using UnityEngine;
using Xunit;
using static StartScenes;

// Tests of the game's web requests: the stand-in web server (stubs/WebServer) runs in-process on a
// free loopback port with a server-list file, and HTTP_PROXY points WWW at it for the test.
public abstract class WebTest : GameTest
{
	protected readonly WebServer m_server;
	protected readonly string m_serverListFile;
	private readonly string m_proxyBefore;

	protected WebTest()
	{
		m_serverListFile = Path.Combine(m_prefsFolder, "servers.txt");
		m_server = new WebServer(0, m_serverListFile);
		m_proxyBefore = Environment.GetEnvironmentVariable("HTTP_PROXY");
		Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + m_server.Port);
	}

	public override void Dispose()
	{
		m_server.Dispose();
		Environment.SetEnvironmentVariable("HTTP_PROXY", m_proxyBefore);
		base.Dispose();
	}

	// Lets the requests in flight finish, then runs frames for the coroutines waiting on them.
	protected static void Answered()
	{
		Assert.True(WWW.WaitForAll(10000));
		Engine.Run(2);
	}
}

// The objects the host and look-for screens held, as far as the web jobs need them (the editor:
// EditorScenes).
public static class WebScenes
{
	// Types into a field as a player does: focus it, type, leave it (its helper hands the text on).
	public static void Type(UIInput input, string text)
	{
		input.selected = true;
		Engine.Step();
		input.text = text;
		input.selected = false;
		Engine.Step();
	}

	public static UILabel LabelOf(Transform t) { return t.GetComponent<UILabel>(); }

	// A selection box of 'slots' slots, each "root/name", "root/input", "button", "button/label",
	// opened in one of 'modes'.
	public static scriptSelectionBoxNGUI SelectionBox(Transform parent, string name, int slots, GameObject handler, params string[] modes)
	{
		Transform t = Child(parent, name);
		scriptSelectionBoxNGUI box = t.gameObject.AddComponent<scriptSelectionBoxNGUI>();
		int n = modes.Length;
		box.Modes = modes;
		box.ModeTitles = modes;
		box.ModeSelectionButtonLabels = new string[n];
		box.ModeInputHandlers = new GameObject[n];
		box.ModeSelectionFunctions = new string[n];
		box.ModeInputChangedFunctions = new string[n];
		box.TextInputEnabledInMode = new bool[n];
		for (int i = 0; i < n; i++)
		{
			box.ModeSelectionButtonLabels[i] = "USE";
			box.ModeInputHandlers[i] = handler;
		}
		box.WhenClosingHandlers = new GameObject[0];
		box.WhenClosingFunctions = new string[0];
		box.ElementEnabledCount = slots;
		box.MaximumNumberOfSlotsInUI = slots;
		box.Slots = new GameObject[slots];
		for (int i = 0; i < slots; i++)
		{
			Transform slot = Child(t, "slot" + i);
			Transform slotRoot = Child(slot, "root");
			Label(slotRoot, "name", "");
			Transform input = Child(slotRoot, "input");
			input.gameObject.AddComponent<Collider>();
			input.gameObject.AddComponent<UISlicedSprite>();
			input.gameObject.AddComponent<UIButtonKeys>();
			input.gameObject.AddComponent<UIInput>().label = LabelOf(Label(input, "Label", ""));
			Button(slot, "button", -1);
			Label(slot.Find("button"), "label", "");
			box.Slots[i] = slot.gameObject;
		}
		return box;
	}

	// The names the box shows, slot by slot.
	public static string[] Names(string boxName)
	{
		scriptSelectionBoxNGUI box = GameObject.Find(boxName).GetComponent<scriptSelectionBoxNGUI>();
		string[] names = new string[box.Slots.Length];
		for (int i = 0; i < names.Length; i++)
			names[i] = box.Slots[i].transform.Find("root/name").GetComponent<UILabel>().text;
		return names;
	}

	static TwoButtonSelectorManager Selector(Transform parent, string name, params string[] items)
	{
		Transform t = Child(parent, name);
		TwoButtonSelectorManager sel = t.gameObject.AddComponent<TwoButtonSelectorManager>();
		sel.m_items = items;
		sel.m_label = LabelOf(Label(t, "Label", ""));
		return sel;
	}

	static Transform RuleSlider(Transform parent, string name)
	{
		Transform t = Child(parent, name);
		Label(t, "Label", "");
		Child(t, "Slider").gameObject.AddComponent<UISlider>();
		return t;
	}

	static Transform Checkbox(Transform parent, string name)
	{
		Transform t = Child(parent, name);
		t.gameObject.AddComponent<Collider>();
		t.gameObject.AddComponent<UICheckbox>();
		return t;
	}

	static Transform LevelButton(Transform parent, string name)
	{
		Transform t = Button(parent, name, -1);
		Child(Child(t, "Sprite-Rotate180-Root"), "Sprite").gameObject.AddComponent<UISprite>();
		return t;
	}

	static Transform ErrorBox(Transform parent)
	{
		Transform t = Child(parent, "ErrorBox");
		Label(t, "text", "");
		t.gameObject.SetActive(false);
		return t;
	}

	// The host screen: the location selector (LAN / match-making server), the system and personal
	// match-making boxes, the match name and port inputs, the rules, the level buttons and windows.
	public static void BuildHostScreen()
	{
		Transform root = Child(null, "UI Root (2D)");
		scriptServerScreenHostAGameManager host = Child(root, "HostAGameManager").gameObject.AddComponent<scriptServerScreenHostAGameManager>();
		SelectionBox(root, "connectionSelectionBoxSystem", 3, host.gameObject, "match_making");
		SelectionBox(root, "connectionSelectionBoxPersonal", 3, host.gameObject, "match_making");
		host.m_buttonColorAdder = Child(root, "ButtonColorAdder").gameObject.AddComponent<scriptAddSelectionColorToButtons>();
		host.m_labelHostAGame = Label(root, "LabelHostAGame", "");
		host.m_labelHostButtonLabel = Label(root, "LabelHostButton", "");
		host.m_matchNameInput = TextInput(root, "InputMatchName", "", host.gameObject, "OnMessageDoChangeName");
		host.m_labelMatchName = host.m_matchNameInput.label.transform;
		host.m_matchPortInput = TextInput(root, "InputMatchPort", "", host.gameObject, "OnMessageDoChangePort");
		host.m_buttonPlay = Button(root, "ButtonPlay", -1);
		host.m_buttonLevel1 = LevelButton(root, "ButtonLevel1");
		host.m_buttonLevel2 = LevelButton(root, "ButtonLevel2");
		host.m_buttonLevel3 = LevelButton(root, "ButtonLevel3");
		host.m_locationSelector = Selector(root, "LocationSelector", "LAN", "MATCH MAKING SERVER").transform;
		host.m_matchConfiguration = Child(root, "MatchConfiguration");
		host.m_matchTimeLimit = RuleSlider(host.m_matchConfiguration, "TimeLimit");
		host.m_matchScoreTarget = RuleSlider(host.m_matchConfiguration, "ScoreTarget");
		host.m_matchMaxPlayers = RuleSlider(host.m_matchConfiguration, "MaxPlayers");
		host.m_matchPickUps = Checkbox(host.m_matchConfiguration, "PickUps");
		host.m_matchTeams = Checkbox(host.m_matchConfiguration, "Teams");
		host.m_matchOwnBullets = Checkbox(host.m_matchConfiguration, "OwnBullets");
		host.m_errorBox = ErrorBox(root);
		host.m_quickResultBox = QuickResultBox(root);
		host.m_filterWindow = Child(root, "FilterWindow");
		host.m_chooseOneWindow = Child(root, "ChooseOneWindow");
		host.m_levelSelectionWindow = Child(root, "LevelSelectionWindow");
		Button(host.m_levelSelectionWindow, "ButtonLevel-USE", -1);
		host.m_levelSelectionLevelName = Label(host.m_levelSelectionWindow, "LevelName", "");
		host.m_levelSelectionLevelNumber = Label(host.m_levelSelectionWindow, "LevelNumber", "");
		host.m_levelSelectionCategoryName = Label(host.m_levelSelectionWindow, "CategoryName", "");
		host.m_levelSelectionLevelIcon = Child(host.m_levelSelectionWindow, "LevelIcon");
		host.m_levelSelectionLevelIcon.gameObject.AddComponent<UISprite>();
		host.m_generatorSettingsWindow = Child(root, "GeneratorSettingsWindow");
		foreach (Transform window in new[] { host.m_filterWindow, host.m_chooseOneWindow, host.m_levelSelectionWindow, host.m_generatorSettingsWindow })
			window.gameObject.SetActive(false);
	}

	// The look-for screen: the location selector (LAN / match-making server / direct), the system,
	// personal and direct boxes, the match list with its item prefab, the join button and boxes.
	public static void BuildLookScreen()
	{
		Transform root = Child(null, "UI Root (2D)");
		scriptServerScreenLookForAGameManager look = Child(root, "LookForAGameManager").gameObject.AddComponent<scriptServerScreenLookForAGameManager>();
		SelectionBox(root, "connectionSelectionBoxSystem", 3, look.gameObject, "match_making");
		SelectionBox(root, "connectionSelectionBoxPersonal", 3, look.gameObject, "match_making");
		SelectionBox(root, "connectionSelectionBoxDirect", 6, look.gameObject, "direct_connect");
		look.m_buttonColorAdder = Child(root, "ButtonColorAdder").gameObject.AddComponent<scriptAddSelectionColorToButtons>();
		look.m_locationSelector = Selector(root, "LocationSelector", "LAN", "MATCH MAKING SERVER", "DIRECT CONNECTION").transform;
		look.m_buttonJoin = Button(root, "ButtonJoin", -1);
		look.m_labelMatchListSelector = Label(root, "LabelMatchListSelector", "");
		look.m_errorBox = ErrorBox(root);
		look.m_filterWindow = Child(root, "FilterWindow");
		look.m_filterWindow.gameObject.SetActive(false);
		look.m_versionInfoBox = Label(root, "VersionInfoBox", "");
		look.m_scrollableListMatches = Child(root, "ScrollableListMatches");
		ScrollableListManager list = look.m_scrollableListMatches.gameObject.AddComponent<ScrollableListManager>();
		list.m_content = Child(look.m_scrollableListMatches, "Content");
		list.m_target = look.gameObject;
		Transform item = Child(null, "ScrollableListItem");
		item.gameObject.AddComponent<Collider>();
		item.gameObject.AddComponent<ScrollableListItem>();
		Label(item, "UILabel-Title", "");
		Label(item, "UILabel-Text", "");
		look.m_prefabScrollableListItem = Engine.MakePrefab(item);
	}
}
