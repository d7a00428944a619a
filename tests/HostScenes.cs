/*
 * Builds in code, for the tests, the object trees of the play-type, host and loading screens, and
 * registers each builder with Engine under its scene name. Engine.LoadScene then runs the builder.
 * Each builder adds the screen's manager component and fills its fields with children made by
 * helpers shared with StartScenes, plus the local Selector, Checkbox and SelectionBox. Buttons
 * reach a manager in one of two ways: through NGUI UIButtonMessage targets, or through a button
 * script that holds an ID and the manager's transform. Click and Text let tests tap and read the
 * built objects by path.
 */
using UnityEngine;
using static StartScenes;

// The objects of the play-type screen, the host screen and the loading screen (the scenes are Unity
// assets that are not part of the source).
public static class HostScenes
{
	/// <summary>
	/// Scene names used both as Engine registration keys and as the names tests load or compare
	/// with Application.loadedLevelName.
	/// </summary>
	public const string PLAY_TYPE = "scenePlayTypeSelection", HOST = "sceneServerScreenHostAGame", LOADING = "sceneLoadingScreen";

	public static void Register()
	{
		Engine.RegisterScene(PLAY_TYPE, BuildPlayTypeSelection);
		// BuildHostAGame returns its manager, so it is wrapped in a lambda that drops the result;
		// the two void builders are passed directly.
		Engine.RegisterScene(HOST, () => BuildHostAGame());
		Engine.RegisterScene(LOADING, BuildLoadingScreen);
	}

	// scriptPlayTypeSelectionManager with its selectors, AI checkboxes, split sprite and buttons.
	public static void BuildPlayTypeSelection()
	{
		Transform root = Child(null, "UI Root (2D)");
		scriptPlayTypeSelectionManager m = Child(root, "PlayTypeSelectionManager").gameObject.AddComponent<scriptPlayTypeSelectionManager>();
		m.m_modeSelector = Selector(root, "ModeSelector", "INTERNET", "LOCAL MULTIPLAYER");
		m.m_playerCountSelector = Selector(root, "PlayerCountSelector", "1 PLAYER", "2 PLAYERS", "3 PLAYERS", "4 PLAYERS");
		m.m_aiCountSelector = Selector(root, "AICountSelector", "NO BOTS", "1 BOT", "2 BOTS", "3 BOTS");
		// No items are passed, so this selector's item array is empty.
		m.m_2pModeSelector = Selector(root, "2PModeSelector");
		Transform[] profiles = new Transform[4], ai = new Transform[4];
		for (int i = 0; i < 4; i++)
		{
			profiles[i] = Selector(root, "Profile" + (i + 1) + "Selector");
			// Each AI checkbox is a child of its own profile selector and starts unchecked.
			ai[i] = Checkbox(profiles[i], "CheckBoxAI", false);
		}
		m.m_profiles1Selector = profiles[0]; m.m_profiles2Selector = profiles[1];
		m.m_profiles3Selector = profiles[2]; m.m_profiles4Selector = profiles[3];
		m.m_profile1AICheckbox = ai[0]; m.m_profile2AICheckbox = ai[1];
		m.m_profile3AICheckbox = ai[2]; m.m_profile4AICheckbox = ai[3];
		m.m_labelMode = Label(root, "LabelMode", "");
		m.m_labelVS = Label(root, "LabelVS", "VS");
		m.m_spriteSplitMode = Child(m.m_2pModeSelector, "SpriteSplitMode").gameObject.AddComponent<UISprite>();
		string[] names = { "ButtonBack", "ButtonPlay", "ButtonHostAGame", "ButtonLookForAGame" };
		// Paired by index with names: ButtonBack gets 0, ButtonPlay 3, ButtonHostAGame 4,
		// ButtonLookForAGame 5.
		int[] ids = { 0, 3, 4, 5 };
		for (int i = 0; i < 4; i++)
		{
			scriptPlayTypeSelectionButtons b = Button(root, names[i], -1).gameObject.AddComponent<scriptPlayTypeSelectionButtons>();
			b.m_manager = m.transform;
			b.m_iD = ids[i];
		}
		// The loop keeps only the button scripts, so the manager's button fields are looked up
		// again by name under the root.
		m.m_buttonPlay = root.Find("ButtonPlay");
		m.m_buttonHostAGame = root.Find("ButtonHostAGame");
		m.m_buttonLookForAGame = root.Find("ButtonLookForAGame");
		Child(root, "AssignGamepadButtons").gameObject.AddComponent<scriptAssignGamepadButtons>();
	}

	// scriptServerScreenHostAGameManager with every field it reads, its windows and selection boxes.
	public static scriptServerScreenHostAGameManager BuildHostAGame()
	{
		Transform root = Child(null, "UI Root (2D)");
		scriptServerScreenHostAGameManager m = Child(root, "HostAGameManager").gameObject.AddComponent<scriptServerScreenHostAGameManager>();
		GameObject mgo = m.gameObject;
		m.m_buttonColorAdder = root.gameObject.AddComponent<scriptAddSelectionColorToButtons>();
		m.m_labelHostAGame = Label(root, "LabelHostAGame", "");
		// Host button IDs: ButtonBack 0, ButtonHost 1, level buttons 2 to 4.
		m.m_buttonPlay = HostButton(root, "ButtonHost", 1, m);
		m.m_labelHostButtonLabel = m.m_buttonPlay.Find("Label");
		HostButton(root, "ButtonBack", 0, m);
		m.m_buttonLevel1 = LevelButton(root, "ButtonLevel1", 2, m);
		m.m_buttonLevel2 = LevelButton(root, "ButtonLevel2", 3, m);
		m.m_buttonLevel3 = LevelButton(root, "ButtonLevel3", 4, m);
		m.m_locationSelector = Selector(root, "LocationSelector", "LAN", "MATCH MAKING");
		// Selector already made these arrows message the selector's own
		// OnButtonPrevious/OnButtonNext; this adds a second UIButtonMessage per arrow, so a tap
		// also tells the manager to update its selection boxes.
		foreach (string b in new[] { "ButtonPrevious", "ButtonNext" })
			Message(m.m_locationSelector.Find(b).gameObject, mgo, "UpdateSelectionBoxToMode");
		m.m_matchNameInput = TextInput(root, "InputMatchName", "", mgo, "OnMessageDoChangeName");
		m.m_labelMatchName = m.m_matchNameInput.label.transform;
		m.m_matchPortInput = TextInput(root, "InputMatchPort", "", mgo, "OnMessageDoChangePort");
		MessageButton(root, "ButtonRefreshName", mgo, "OnButtonMessageRefreshName");
		MessageButton(root, "ButtonRefreshPort", mgo, "OnButtonMessageRefreshPort");
		Transform c = m.m_matchConfiguration = Child(root, "MatchConfiguration");
		m.m_matchTimeLimit = SliderRoot(c, "TimeLimit");
		m.m_matchScoreTarget = SliderRoot(c, "ScoreTarget");
		m.m_matchMaxPlayers = SliderRoot(c, "MaxPlayers");
		m.m_matchPickUps = Checkbox(c, "CheckBoxPickUps", true);
		m.m_matchTeams = Checkbox(c, "CheckBoxTeams", false);
		m.m_matchOwnBullets = Checkbox(c, "CheckBoxOwnBullets", false);
		m.m_errorBox = Child(root, "ErrorBox");
		Label(m.m_errorBox, "text", "");
		// Hidden only after its "text" label is made, so the label exists for later messages.
		m.m_errorBox.gameObject.SetActive(false);
		m.m_chooseOneWindow = Label(root, "ChooseOneWindow", "CHOOSE A LEVEL");
		m.m_quickResultBox = QuickResultBox(root);

		Transform w = m.m_levelSelectionWindow = Child(root, "LevelSelectionWindow");
		m.m_levelSelectionLevelName = Label(w, "LevelName", "");
		m.m_levelSelectionLevelNumber = Label(w, "LevelNumber", "");
		m.m_levelSelectionCategoryName = Label(w, "CategoryName", "");
		m.m_levelSelectionLevelIcon = Child(w, "LevelIcon");
		m.m_levelSelectionLevelIcon.gameObject.AddComponent<UISprite>();
		// Words of up to six letters are upper-cased in the button name but not in the handler:
		// "Use" gives "ButtonLevel-USE" calling "ButtonPressedLSUse", while "NextLevel" keeps its
		// case in both.
		foreach (string s in new[] { "Use", "180", "None", "Cancel", "NextLevel", "PrevLevel", "NextCategory", "PrevCategory" })
			MessageButton(w, "ButtonLevel-" + (s.Length <= 6 ? s.ToUpper() : s), mgo, "ButtonPressedLS" + s);

		Transform g = m.m_generatorSettingsWindow = Child(root, "GeneratorSettingsWindow");
		// The generator selectors belong to scriptGeneratorSettings, but its Generate and Cancel
		// buttons message the host manager; the window starts inactive.
		scriptGeneratorSettings gs = g.gameObject.AddComponent<scriptGeneratorSettings>();
		gs.m_twoButtonSelectorTheme = Selector(g, "Theme", "ALIEN WORLD", "DEEP SPACE", "DARK CAVE", "TOY LAND");
		gs.m_twoButtonSelectorSize = Selector(g, "Size", "SMALL", "MEDIUM", "LARGE");
		gs.m_twoButtonSelectorPlayerCount = Selector(g, "Players", "2", "3", "4", "5", "6", "7", "8");
		// One amount list is shared by all three turret and UFO selectors.
		string[] amounts = { "NONE", "A FEW", "SOME", "A LOT" };
		gs.m_twoButtonSelectorGunTurrets = Selector(g, "GunTurrets", amounts);
		gs.m_twoButtonSelectorRocketTurrets = Selector(g, "RocketTurrets", amounts);
		gs.m_twoButtonSelectorUFOs = Selector(g, "UFOs", amounts);
		MessageButton(g, "buttonGenerate", mgo, "OnButtonMessageGeneratorGenerate");
		MessageButton(g, "buttonCancel", mgo, "OnButtonMessageGeneratorCancel");
		g.gameObject.SetActive(false);

		m.m_filterWindow = FilterWindow(root, mgo);

		// The system box is read-only and the personal box editable; both use the default single
		// mode "match_making" with 3 of 10 slots enabled.
		SelectionBox(root, "connectionSelectionBoxSystem", mgo, "SelectMatchMakingSystem", false);
		SelectionBox(root, "connectionSelectionBoxPersonal", mgo, "SelectAndUpdateMatchMakingPersonal", true);
		Child(root, "AssignGamepadButtons").gameObject.AddComponent<scriptAssignGamepadButtons>();
		return m;
	}

	// The filter window (closed) and the button that opens it, both handled by the screen's manager.
	public static Transform FilterWindow(Transform root, GameObject manager)
	{
		Transform f = Child(root, "FilterWindow");
		scriptFilterWindow fw = f.gameObject.AddComponent<scriptFilterWindow>();
		fw.m_checkBoxCountry = Checkbox(f, "CheckBoxCountry", false);
		fw.m_checkBoxOS = Checkbox(f, "CheckBoxOS", false);
		fw.m_labelCountry = Label(f, "LabelCountry", "ONLY MY COUNTRY");
		fw.m_labelOS = Label(f, "LabelOS", "ONLY MY OS");
		MessageButton(f, "ButtonClose", manager, "ButtonPressedFilterClose");
		f.gameObject.SetActive(false);
		// The opener sits under the root, not in the window, so it stays active while the window
		// is deactivated.
		MessageButton(root, "ButtonFilter", manager, "ButtonPressedFilterOpen");
		return f;
	}

	public static void BuildLoadingScreen()
	{
		// The loading screen's manager is a root object of its own; its help child starts hidden.
		scriptLoadingScreenManager m = new GameObject("LoadingScreenManager").AddComponent<scriptLoadingScreenManager>();
		m.m_desktopHelp = Child(m.transform, "DesktopHelp");
		Label(m.m_desktopHelp, "Label", "HELP");
		m.m_desktopHelp.gameObject.SetActive(false);
	}

	// ---- for the tests: a tap on the object at that path, its label text ----
	public static void Click(string path)
	{
		// Throws when the tap is not delivered, so a test fails at the tap that could not happen
		// rather than at a later assertion.
		if (!UICamera.Click(GameObject.Find(path)))
			throw new System.InvalidOperationException("can't tap " + path);
	}
	/// <summary>
	/// Reads the UILabel text of the object found at that path.
	/// </summary>
	public static string Text(string path) { return GameObject.Find(path).GetComponent<UILabel>().text; }

	// "< item >" selector: its label and the two buttons that message it.
	public static Transform Selector(Transform parent, string name, params string[] items)
	{
		// The selector keeps the items as given, finds its label through m_label, and its arrow
		// buttons message the selector object itself.
		Transform t = Child(parent, name);
		TwoButtonSelectorManager s = t.gameObject.AddComponent<TwoButtonSelectorManager>();
		s.m_items = items;
		s.m_label = Label(t, "Label", "").GetComponent<UILabel>();
		MessageButton(t, "ButtonPrevious", t.gameObject, "OnButtonPrevious");
		MessageButton(t, "ButtonNext", t.gameObject, "OnButtonNext");
		return t;
	}

	static void Message(GameObject button, GameObject target, string function)
	{
		UIButtonMessage msg = button.AddComponent<UIButtonMessage>();
		msg.target = target;
		msg.functionName = function;
	}

	public static Transform Checkbox(Transform parent, string name, bool isChecked)
	{
		Transform t = Child(parent, name);
		t.gameObject.AddComponent<Collider>();
		// The checkbox's initial state comes from isChecked via startsChecked.
		t.gameObject.AddComponent<UICheckbox>().startsChecked = isChecked;
		return t;
	}

	static Transform SliderRoot(Transform parent, string name)
	{
		Transform t = Child(parent, name);
		// The slider and its label sit under the named root, so tests reach them as
		// "TimeLimit/Slider" and "TimeLimit/Label".
		Child(t, "Slider").gameObject.AddComponent<UISlider>();
		Label(t, "Label", "");
		return t;
	}

	static Transform HostButton(Transform parent, string name, int iD, scriptServerScreenHostAGameManager m)
	{
		// The button script carries the manager's transform and its ID, and hands the tap to that
		// manager.
		Transform t = Button(parent, name, -1);
		scriptServerScreenHostAGameButtons b = t.gameObject.AddComponent<scriptServerScreenHostAGameButtons>();
		b.m_manager = m.transform;
		b.m_iD = iD;
		return t;
	}

	static Transform LevelButton(Transform parent, string name, int iD, scriptServerScreenHostAGameManager m)
	{
		Transform t = HostButton(parent, name, iD, m);
		// The rotate-180 marker sprite sits under a root that starts inactive; the tests expect it
		// to be found once a level is used rotated.
		Child(Child(t, "Sprite-Rotate180-Root"), "Sprite").gameObject.AddComponent<UISprite>();
		t.Find("Sprite-Rotate180-Root").gameObject.SetActive(false);
		return t;
	}

	// A selection box in one mode with 10 slots (count of them in use): a name, an input (editable or
	// not; an edit is handed to 'changed'), a button (handed to 'function').
	public static void SelectionBox(Transform parent, string name, GameObject handler, string function, bool editable,
		string mode = "match_making", int count = 3, string changed = "")
	{
		// Every per-mode array has exactly one element for the single mode; the closing arrays are
		// empty, so nothing is called on close.
		Transform t = Child(parent, name);
		scriptSelectionBoxNGUI box = t.gameObject.AddComponent<scriptSelectionBoxNGUI>();
		box.Modes = new[] { mode };
		box.ModeTitles = new[] { name };
		box.ModeSelectionButtonLabels = new[] { "SELECT" };
		box.ModeInputHandlers = new[] { handler };
		box.ModeSelectionFunctions = new[] { function };
		box.ModeInputChangedFunctions = new[] { changed };
		box.TextInputEnabledInMode = new[] { editable };
		box.WhenClosingHandlers = new GameObject[0];
		box.WhenClosingFunctions = new string[0];
		// Only the first count slots are in use; the tests find slot3's root absent when count is
		// 3.
		box.ElementEnabledCount = count;
		box.Slots = new GameObject[10];
		for (int i = 0; i < 10; i++)
		{
			Transform slot = Child(t, "slot" + i), r = Child(slot, "root");
			Label(r, "name", "");
			Transform input = Child(r, "input");
			input.gameObject.AddComponent<Collider>();
			input.gameObject.AddComponent<UISlicedSprite>();
			input.gameObject.AddComponent<UIButtonKeys>();
			UIInput ui = input.gameObject.AddComponent<UIInput>();
			ui.label = Label(input, "Label", "").GetComponent<UILabel>();
			ui.eventReceiver = t.gameObject;
			// For slots 0 to 9 this gives "_00" to "_09"; the slot button below uses the same
			// suffix.
			ui.functionName = "OnSubmitSelectionName_0" + i;
			Transform button = MessageButton(slot, "button", t.gameObject, "OnButtonMessageSelection_0" + i);
			// The button's "Label" child is renamed "label", the name the selection box code looks
			// for.
			button.Find("Label").name = "label";
			// The "*" label on the selectedSprite child marks the chosen slot.
			Label(Child(slot, "selectionBoxSelectedSprite"), "Sprite", "*");
			box.Slots[i] = slot.gameObject;
		}
	}
}
