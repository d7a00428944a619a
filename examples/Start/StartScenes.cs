using UnityEngine;

// The objects the start-up scene and the main menu held (the scenes themselves are Unity assets
// that are not part of the source): the host builds them when the game loads the scene.
public static class StartScenes
{
	public const string START_UP = "sceneStartUp";

	/// <summary>
	/// Maps each scene name to the builder the host runs when it loads that scene.
	/// </summary>
	public static void Register()
	{
		Engine.RegisterScene(START_UP, BuildStartUp);
		Engine.RegisterScene("sceneMainMenu", BuildMainMenu);
	}

	// The persistent managers (the FPS counter with its warning box prefab) and the splash screen
	// with its two logos.
	public static void BuildStartUp()
	{
		new GameObject("SaveGameManager").AddComponent<scriptSaveGameManager>();
		BuildSoundManagers();
		BuildNetworkManagers();
		// QuickResultBox(null) builds a box with no parent, and MakePrefab turns it into the FPS
		// counter's warning prefab.
		new GameObject("FPSCounter").AddComponent<scriptFSPCounter>().m_warningInfoBoxPrefab = Engine.MakePrefab(QuickResultBox(null));
		scriptSplashManager splash = new GameObject("SplashManager").AddComponent<scriptSplashManager>();
		// Both logos are root objects with no parent, and m_objects holds them in the order given
		// here.
		splash.m_objects = new Transform[] { Logo("LogoNNUKE"), Logo("LogoMultispace") };
	}

	// The persistent sound managers: effects with their audio source prefabs, and music; blank clips.
	public static void BuildSoundManagers()
	{
		scriptSFXManager sfx = new GameObject("SFXManager").AddComponent<scriptSFXManager>();
		sfx.m_prefabAudioSourceSinglePlayer = AudioSourcePrefab("AudioSourceSinglePlayer");
		sfx.m_prefabAudioSourceMultiPlayer = AudioSourcePrefab("AudioSourceMultiPlayer");
		// 57 effect clips of 0.5 each, named sfx0 to sfx56, so index i holds the clip whose name
		// ends in i.
		sfx.m_sfxTable = Clips("sfx", 57, 0.5f);
		GameObject bgm = new GameObject("BGMManager");
		bgm.AddComponent<AudioSource>();
		// The music object gets its AudioSource first and then the manager with 8 clips, bgm0 to
		// bgm7, each of length 60.
		bgm.AddComponent<scriptBGMManager>().m_bgmTable = Clips("bgm", 8, 60f);
	}

	// The persistent network managers: the network manager and the LAN sniffer.
	public static void BuildNetworkManagers()
	{
		new GameObject("NetworkManager").AddComponent<scriptNetworkManager>();
		new GameObject("LANSniffer").AddComponent<scriptLANSniffer>();
	}

	// scriptMainMenuManager with its fields, the network label, and the buttons with their ids.
	public static void BuildMainMenu()
	{
		// A null parent makes the UI root a scene root object.
		Transform root = Child(null, "UI Root (2D)");
		scriptMainMenuManager menu = Child(root, "MainMenuManager").gameObject.AddComponent<scriptMainMenuManager>();
		menu.m_labelNetworkInfo = Label(root, "LabelNetworkInfo", "");
		// The colour adder sits on the UI root, so its child search reaches every button built in
		// this method. Its Start runs after this method returns, so the later StoreButton is
		// included too.
		menu.m_buttonColorAdder = root.gameObject.AddComponent<scriptAddSelectionColorToButtons>();
		menu.m_centerButtons = Child(root, "CenterButtons");
		menu.m_rocketShipLeft = Child(root, "RocketShipLeft");
		menu.m_rocketShipRight = Child(root, "RocketShipRight");
		menu.m_labelLite = Label(root, "LabelLite", "LITE");
		menu.m_sendFeedbackPanel = Child(root, "SendFeedbackPanel");
		// UIButtonMessage sends these function names to the menu's object, so each name must match
		// a method on a component there.
		MessageButton(menu.m_sendFeedbackPanel, "buttonCancel", menu.gameObject, "OnButtonSendFeedbackCancel");
		TextInput(menu.m_sendFeedbackPanel, "InputName", "NAME", menu.gameObject, "OnSendFeedbackName");
		TextInput(menu.m_sendFeedbackPanel, "InputEMail", "E-MAIL", menu.gameObject, "OnSendFeedbackEMail");
		TextInput(menu.m_sendFeedbackPanel, "InputMessage", "MESSAGE", menu.gameObject, "OnSendFeedbackMessage");
		MessageButton(menu.m_sendFeedbackPanel, "buttonSend", menu.gameObject, "OnButtonSendFeedbackSend");
		// The panel is hidden only after its controls are built. Because it is inactive, the
		// colour adder's search at Start skips its buttons.
		menu.m_sendFeedbackPanel.gameObject.SetActive(false);
		menu.m_quickResultBox = QuickResultBox(root);
		// ids and names are parallel arrays paired by index, so they must keep the same length.
		int[] ids = { 0, 1, 2, 3, 4, 5, 11, 13 };
		string[] names = { "ButtonPlay", "ButtonEditor", "ButtonProfiles", "ButtonInstructions", "ButtonExit", "ButtonCredits", "ButtonSettings", "ButtonFeedback" };
		for (int i = 0; i < ids.Length; i++)
			Button(menu.m_centerButtons, names[i], ids[i]);
		// Find looks only at direct children by name, so these lookups depend on the names used in
		// the loop above.
		menu.m_quitButton = menu.m_centerButtons.Find("ButtonExit");
		menu.m_buttonInstructions = menu.m_centerButtons.Find("ButtonInstructions");
		// Added after the lookups with id 6, which is not in the paired arrays.
		Button(menu.m_centerButtons, "StoreButton", 6);
	}

	public static Transform Child(Transform parent, string name)
	{
		Transform t = new GameObject(name).transform;
		// A null parent leaves the object at the scene root.
		t.parent = parent;
		return t;
	}

	public static Transform Label(Transform parent, string name, string text)
	{
		Transform t = Child(parent, name);
		t.gameObject.AddComponent<UILabel>().text = text;
		return t;
	}

	public static Transform Button(Transform parent, string name, int iD)
	{
		Transform t = Child(parent, name);
		t.gameObject.AddComponent<Collider>();
		t.gameObject.AddComponent<UIButton>();
		t.gameObject.AddComponent<UIButtonKeys>();
		Label(t, "Label", name);
		// A negative id adds no scriptMainMenuButtons; MessageButton passes -1 for that reason.
		if (iD >= 0)
			t.gameObject.AddComponent<scriptMainMenuButtons>().m_iD = iD;
		return t;
	}

	// A button that sends function to target when tapped (UIButtonMessage).
	public static Transform MessageButton(Transform parent, string name, GameObject target, string function)
	{
		Transform t = Button(parent, name, -1);
		UIButtonMessage message = t.gameObject.AddComponent<UIButtonMessage>();
		message.target = target;
		message.functionName = function;
		return t;
	}

	// A text field whose scriptTextInputHelper hands the typed text to function on handler when
	// the field loses focus; the label's text is the hint.
	public static UIInput TextInput(Transform parent, string name, string hint, GameObject handler, string function)
	{
		Transform t = Child(parent, name);
		t.gameObject.AddComponent<Collider>();
		UIInput input = t.gameObject.AddComponent<UIInput>();
		// The hint label is a child of the field and also serves as the UIInput's label.
		input.label = Label(t, "Label", hint).GetComponent<UILabel>();
		scriptTextInputHelper helper = t.gameObject.AddComponent<scriptTextInputHelper>();
		helper.Handler = handler;
		helper.HandlerFunction = function;
		return input;
	}

	public static Transform QuickResultBox(Transform parent)
	{
		Transform t = Child(parent, "QuickResultBox");
		scriptQuickResultBox box = t.gameObject.AddComponent<scriptQuickResultBox>();
		box.m_root = Child(t, "Root");
		box.m_labelTitle = Label(box.m_root, "Title", "");
		box.m_labelText = Label(box.m_root, "Text", "");
		// The box shows for 3 seconds, and its root starts hidden.
		box.m_showTimeS = 3f;
		box.m_root.gameObject.SetActive(false);
		return t;
	}

	static Transform Logo(string name)
	{
		Transform t = Child(null, name);
		Child(t, "Sprite").gameObject.AddComponent<UISprite>();
		Label(t, "Label", name);
		return t;
	}

	static Transform AudioSourcePrefab(string name)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<AudioSource>();
		return Engine.MakePrefab(go.transform);
	}

	static AudioClip[] Clips(string prefix, int count, float length)
	{
		AudioClip[] clips = new AudioClip[count];
		for (int i = 0; i < count; i++)
			clips[i] = AudioClip.Create(prefix + i, length);
		return clips;
	}
}
