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

// The objects the editor held, as far as the web jobs need them (the host and look-for screens
// are built by HostScenes and NetScenes).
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

	// The editor: controller with camera and level item prefabs, its NGUI front-end, the contest
	// panel (three inputs and the submit button) and the quick result box.
	public static void BuildEditor()
	{
		new GameObject("Polygon Manager").AddComponent<scriptPolygonManager>();
		Camera cam = new GameObject("Main Camera").AddComponent<Camera>();
		cam.tag = "MainCamera";
		cam.orthographicSize = 1000f;
		scriptLevelItemPrefabs prefabs = new GameObject("LevelItemPrefabs").AddComponent<scriptLevelItemPrefabs>();
		prefabs.m_cameras = new[] { cam.transform };

		scriptEditorController editor = new GameObject("EditorController").AddComponent<scriptEditorController>();
		editor.m_camera = cam.transform;
		editor.m_cameraBackground = new GameObject("Background Camera").AddComponent<Camera>().transform;
		editor.m_light = new GameObject("Light").transform;
		editor.m_levelItemPrefabs = prefabs.transform;

		Transform root = Child(null, "UI Root (2D)");
		editor.m_quickResultBox = QuickResultBox(root);
		scriptEditorNGUI gui = Child(root, "EditorNGUI").gameObject.AddComponent<scriptEditorNGUI>();
		gui.m_guiCamera = Child(root, "Camera").gameObject.AddComponent<Camera>();
		gui.m_labelNoteTitle = LabelOf(Label(root, "LabelNoteTitle", ""));
		gui.m_labelNoteText = LabelOf(Label(root, "LabelNoteText", ""));
		gui.m_labelType = LabelOf(Label(root, "LabelType", ""));
		gui.m_labelBackground = LabelOf(Label(root, "LabelBackground", ""));
		gui.m_labelBGM = LabelOf(Label(root, "LabelBGM", ""));
		gui.m_controlsScale = Child(root, "ControlsScale").gameObject;
		gui.m_controlsRotate = Child(root, "ControlsRotate").gameObject;
		gui.m_controlsType = Child(root, "ControlsType").gameObject;
		gui.m_controlsFlip = Child(root, "ControlsFlip").gameObject;
		gui.m_controlsDepth = Child(root, "ControlsDepth").gameObject;
		gui.m_controlsPhysics = Child(root, "ControlsPhysics").gameObject;
		gui.m_sliderDepth = Child(root, "SliderDepth").gameObject.AddComponent<UISlider>();
		gui.m_checkboxUseGravity = Child(root, "CheckboxUseGravity").gameObject.AddComponent<UICheckbox>();
		gui.m_checkboxIsStatic = Child(root, "CheckboxIsStatic").gameObject.AddComponent<UICheckbox>();

		Transform contest = Child(root, "SubmitToContestPanel");
		TextInput(contest, "InputContestName", "NAME", editor.gameObject, "OnSubmitToContestName");
		TextInput(contest, "InputContestEMail", "E-MAIL", editor.gameObject, "OnSubmitToContestEMail");
		TextInput(contest, "InputContestLevelName", "LEVEL NAME", editor.gameObject, "OnSubmitToContestLevelName");
		editor.m_submitToContestButton = MessageButton(contest, "ButtonSubmitToContest", gui.gameObject, "OnButtonMessageSubmitToContest");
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
}
