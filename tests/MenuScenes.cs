/*
 * Registers builders for the settings, profiles, instructions, store and credits scenes with
 * Engine, so loading one of those names runs its builder and fills the scene with objects whose
 * manager fields are set by hand. Register also calls StartScenes.Register, so it must run before
 * StartAtMainMenu or any LoadScene of these names. StartAtMainMenu loads the start-up scene, sets
 * the splash's skip flag on the object it finds there and then runs frames. The builders share the
 * Child, Button, Label, Checkbox and MessageButton helpers from StartScenes and HostScenes.
 */
using UnityEngine;
using static HostScenes;
using static StartScenes;

// The objects the menu scenes held (settings, profiles, instructions, store, credits), built when
// the game loads them.
public static class MenuScenes
{
	public static void Register()
	{
		StartScenes.Register();
		Engine.RegisterScene("sceneSettings", BuildSettings);
		Engine.RegisterScene("sceneProfiles", BuildProfiles);
		// The instructions and store scenes hold just a Back button carrying that scene's button
		// script; the tests click it and expect the main menu.
		Engine.RegisterScene("sceneInstructions", () => Button(null, "ButtonBack", -1).gameObject.AddComponent<scriptInstructionsButtons>());
		Engine.RegisterScene("sceneInAppStore", () => Button(null, "ButtonBack", -1).gameObject.AddComponent<scriptInAppPurchasesButtons>());
		Engine.RegisterScene("sceneCredits", BuildCredits);
	}

	// The start-up scene with the splash's skip flag set: the persistent managers, then the main menu.
	public static void StartAtMainMenu()
	{
		Engine.LoadScene(START_UP);
		// The flag is set right after loading and before any frame runs, so the splash manager
		// sees it from its first update; the callers expect the main menu to be loaded after the
		// two frames that follow.
		Object.FindObjectOfType<scriptSplashManager>().m_skipSplash = true;
		Engine.Run(2);
	}

	// scriptSettingsManager with its sliders, labels, check boxes and preview objects, the Back
	// button, a star field (scriptBackgroundManager) and a UI anchored to the bottom edge.
	public static void BuildSettings()
	{
		Transform root = Child(null, "UI Root (2D)");
		root.gameObject.AddComponent<UIRoot>().manualHeight = 720;
		// The bottom anchor holds an empty Panel.
		Transform anchor = Child(root, "Anchor, bottom");
		anchor.gameObject.AddComponent<UIAnchor>().side = UIAnchor.Side.Bottom;
		Child(anchor, "Panel");
		// Each reference is assigned right after AddComponent, within this same build call, so all
		// of them are in place before the scene's first frame.
		scriptSettingsManager s = Child(root, "SettingsManager").gameObject.AddComponent<scriptSettingsManager>();
		s.m_sliderBGMVolume = Slider(root, "SliderBGM");
		s.m_sliderSFXVolume = Slider(root, "SliderSFX");
		s.m_sliderGFXQuality = Slider(root, "SliderGFX");
		s.m_labelBGMVolume = Label(root, "LabelBGM", "");
		s.m_labelSFXVolume = Label(root, "LabelSFX", "");
		s.m_labelGFXQuality = Label(root, "LabelGFX", "");
		s.m_labelFPS = Label(root, "LabelFPS", "");
		s.m_checkBoxBackgroundStars = Checkbox(root, "CheckBoxStars", false);
		s.m_checkBoxShowNetStatus = Checkbox(root, "CheckBoxNetStatus", false);
		s.m_checkBoxShowPlayersNames = Checkbox(root, "CheckBoxNames", false);
		s.m_checkBoxHalveResolution = Checkbox(root, "CheckBoxHalfResolution", false);
		s.m_checkBoxVSync = Checkbox(root, "CheckBoxVSync", false);
		s.m_checkBoxOverscan = Checkbox(root, "CheckBoxOverscan", false);
		s.m_checkBoxForceUseNAT = Checkbox(root, "CheckBoxForceNAT", false);
		// Each quality level gets a single-element material array with its own name.
		s.m_materialsHighQuality = new[] { new Material("High") };
		s.m_materialsMediumQuality = new[] { new Material("Medium") };
		s.m_materialsLowQuality = new[] { new Material("Low") };
		// Only Object1 and Object3 get a MeshRenderer; Object2 is a bare transform.
		s.m_3DObject1 = Child(null, "Object1");
		s.m_3DObject1.gameObject.AddComponent<MeshRenderer>();
		s.m_3DObject2 = Child(null, "Object2");
		s.m_3DObject3 = Child(null, "Object3");
		s.m_3DObject3.gameObject.AddComponent<MeshRenderer>();
		Button(root, "ButtonBack", -1).gameObject.AddComponent<scriptSettingsButtons>().m_iD = 0;

		// The star field's manager is given BackgroundCamera's transform.
		InGameScene.BackgroundManager("Background Manager", Child(null, "BackgroundCamera"));
	}

	// scriptPlayerProfilesButtons and what it finds; the colour texture spans [-0.5, 0.5] (blue bottom
	// left, green top right); the confirmation panel disables the other colliders.
	public static void BuildProfiles()
	{
		Transform root = Child(null, "UI Root (2D)");
		// An orthographic size of 1 makes the view 2 units tall, from y -1 to 1.
		Child(root, "Camera").gameObject.AddComponent<Camera>().orthographicSize = 1f;
		scriptPlayerProfilesButtons p = Child(root, "ProfilesManager").gameObject.AddComponent<scriptPlayerProfilesButtons>();
		Transform main = Child(root, "PanelMain");
		p.m_panelMain = main.gameObject;
		// Buttons stack 0.3 units apart at x -1.5; for example buttonPlayer2 sits at (-1.5, 0.6).
		for (int i = 0; i < scriptPlayerProfiles.MAX_PROFILES; i++)
			Button(main, "buttonPlayer" + i, -1).localPosition = new Vector3(-1.5f, 0.3f * i, 0f);
		foreach (string name in new[] { "valueAverageLifeTime", "valueDeaths", "valueKills", "valueMatchesPlayed", "valueSuicides", "valueHandedness" })
			Label(main, name, "");
		Transform input = Label(main, "playerNameInput", "");
		Label(input, "Label", "");
		input.gameObject.AddComponent<UIInput>();
		// Text entered into the name input is routed to OnMessageDoChangeName on the profiles
		// manager's GameObject.
		scriptTextInputHelper helper = input.gameObject.AddComponent<scriptTextInputHelper>();
		helper.Handler = p.gameObject;
		helper.HandlerFunction = "OnMessageDoChangeName";
		Transform current = Child(main, "colorSelectionCurrent");
		current.gameObject.AddComponent<MeshRenderer>().material = new Material("Current");
		current.gameObject.AddComponent<TweenColor>();

		Transform color = Child(root, "PanelColor");
		p.m_panelColor = color.gameObject;
		// Only pixels (0,0) and (1,1) are set; the other two keep the texture's default, and Apply
		// uploads the changes.
		Texture2D texture = new Texture2D(2, 2);
		texture.SetPixel(0, 0, Color.blue);
		texture.SetPixel(1, 1, Color.green);
		texture.Apply();
		Transform picker = Child(color, "colorSelectorTexture");
		picker.gameObject.AddComponent<UITexture>();
		picker.gameObject.AddComponent<MeshRenderer>().material = new Material("ColorSelector") { mainTexture = texture };
		// The collider lets the picker receive clicks.
		picker.gameObject.AddComponent<Collider>();
		Child(color, "colorSelectionCandinate").gameObject.AddComponent<MeshRenderer>().material = new Material("Candidate");
		// Select sits on the right and Cancel on the left, both at y -0.8, inside the camera's -1
		// to 1 view.
		Button(color, "buttonSelect", -1).localPosition = new Vector3(1.5f, -0.8f, 0f);
		Button(color, "buttonCancel", -1).localPosition = new Vector3(-1.5f, -0.8f, 0f);

		Transform confirm = Child(root, "PanelConfirmation");
		p.m_panelConfirmation = confirm.gameObject;
		Transform ok = Button(confirm, "buttonOk", -1), cancel = Button(confirm, "buttonCancel", -1);
		// Only OK and Cancel are listed, so they stay clickable while the panel disables the other
		// colliders.
		confirm.gameObject.AddComponent<scriptDisableColliders>().CollidersToSkip = new[] { ok.GetComponent<Collider>(), cancel.GetComponent<Collider>() };
	}

	// The credits list scrolls 60 units a second and wraps above 100.
	public static void BuildCredits()
	{
		scriptCreditsManager credits = Child(null, "CreditsManager").gameObject.AddComponent<scriptCreditsManager>();
		credits.m_creditsList = Child(null, "CreditsList");
		// With speed 60 and end 100, the list reaches y 60 after 1 s; after 1.7 s it would be at
		// 102, past 100, so it wraps to about 2, which is the range the credits test accepts.
		credits.m_endY = 100f;
		credits.m_speedMultiplier = 60f;
		// Each link button sends OnButtonForum, OnButtonHomepage and so on to the credits
		// manager's GameObject; the test expects four distinct opened URLs.
		foreach (string link in new[] { "Forum", "Homepage", "Facebook", "Twitter" })
			MessageButton(credits.transform, "Button" + link, credits.gameObject, "OnButton" + link);
		Button(null, "ButtonBack", -1).gameObject.AddComponent<scriptCreditsButtons>();
	}

	static Transform Slider(Transform parent, string name)
	{
		Transform t = Child(parent, name);
		t.gameObject.AddComponent<UISlider>();
		return t;
	}
}
