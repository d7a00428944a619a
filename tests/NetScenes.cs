/*
 * Registers builders for the look-for-a-game screen and the wait screen on top of the host scenes,
 * and builds each by adding its manager and assigning the objects it refers to. On the look-for
 * screen, Back and Join carry a button script that holds the manager's transform and a numeric id,
 * while refresh, paging and the selection boxes send a named method to the manager's GameObject.
 * The wait screen's Play and Exit follow the same id pattern through WaitButton. Its three cameras
 * sit in non-public fields and are set by reflection.
 */
using System.Reflection;
using UnityEngine;
using static HostScenes;
using static StartScenes;

// The objects of the look-for screen and of the wait screen, the lobby (the scenes are Unity assets
// that are not part of the source).
public static class NetScenes
{
	/// <summary>
	/// NetworkTests loads these two scene names.
	/// </summary>
	public const string LOOK = "sceneServerScreenLookForAGame", WAIT = "sceneWaitScreen";

	public static void Register()
	{
		// HostScenes.Register comes first, so the host and loading scenes that these screens lead
		// to can also be built.
		HostScenes.Register();
		Engine.RegisterScene(LOOK, BuildLookForAGame);
		Engine.RegisterScene(WAIT, BuildWaitScreen);
	}

	// scriptServerScreenLookForAGameManager: the location selector (LAN / match making / direct), the
	// three selection boxes, the match list with its item prefab and page buttons, join, back, filter.
	public static void BuildLookForAGame()
	{
		Transform root = Child(null, "UI Root (2D)");
		scriptServerScreenLookForAGameManager m = Child(root, "LookForAGameManager").gameObject.AddComponent<scriptServerScreenLookForAGameManager>();
		GameObject mgo = m.gameObject;
		m.m_buttonColorAdder = root.gameObject.AddComponent<scriptAddSelectionColorToButtons>();
		// The option order matters: from the preselected MATCH MAKING, ButtonPrevious gives LAN
		// and ButtonNext gives DIRECT.
		m.m_locationSelector = Selector(root, "LocationSelector", "LAN", "MATCH MAKING", "DIRECT");
		// Back (id 0) is not stored on the manager; Join (id 3) is kept as m_buttonJoin.
		LookButton(root, "ButtonBack", 0, m);
		m.m_buttonJoin = LookButton(root, "ButtonJoin", 3, m);
		m.m_labelMatchListSelector = Label(root, "LabelMatchListSelector", "");
		MessageButton(root, "ButtonRefresh", mgo, "ButtonPressedMatchListRefresh");
		MessageButton(root, "ButtonNextMatches", mgo, "ButtonPressedNextMatchBatch");
		MessageButton(root, "ButtonPrevMatches", mgo, "ButtonPressedPrevMatchBatch");
		m.m_errorBox = Child(root, "ErrorBox");
		Label(m.m_errorBox, "text", "");
		// The error box starts inactive; Join with an empty direct address shows it.
		m.m_errorBox.gameObject.SetActive(false);
		m.m_versionInfoBox = Label(root, "VersionInfoBox", "MULTISPACEv108");
		m.m_filterWindow = FilterWindow(root, mgo);

		m.m_scrollableListMatches = Child(root, "ScrollableListMatches");
		ScrollableListManager list = m.m_scrollableListMatches.gameObject.AddComponent<ScrollableListManager>();
		list.m_content = Child(m.m_scrollableListMatches, "Content");
		list.m_target = mgo;
		// The list item is built in the scene and then made a prefab; its collider makes listed
		// items clickable, and the tests read its UILabel-Title and UILabel-Text labels.
		Transform item = Child(null, "ScrollableListItem");
		item.gameObject.AddComponent<Collider>();
		item.gameObject.AddComponent<ScrollableListItem>();
		Label(item, "UILabel-Title", "");
		Label(item, "UILabel-Text", "");
		m.m_prefabScrollableListItem = Engine.MakePrefab(item);

		// The system box is not editable; the personal and direct boxes are. The 6 on the direct
		// box matches the six slots the tests find there, slot0 to slot5.
		SelectionBox(root, "connectionSelectionBoxSystem", mgo, "SelectMatchMakingSystem", false);
		SelectionBox(root, "connectionSelectionBoxPersonal", mgo, "SelectAndUpdateMatchMakingPersonal", true);
		SelectionBox(root, "connectionSelectionBoxDirect", mgo, "UpdateDirectConnectServerName", true, "direct_connect", 6, "UpdateDirectConnectServerName");
		Child(root, "AssignGamepadButtons").gameObject.AddComponent<scriptAssignGamepadButtons>();
	}

	// scriptWaitScreenManager with its NetworkView, cameras, labels, chat input, the AI-host and
	// lightweight windows with their checkboxes, Play and Exit; the background manager.
	public static void BuildWaitScreen()
	{
		// The main and background cameras sit outside the UI root; the star field gets the
		// background camera's transform.
		Camera main = new GameObject("Main Camera").AddComponent<Camera>();
		Camera background = new GameObject("Background Camera").AddComponent<Camera>();
		InGameScene.BackgroundManager("Background Manager", background.transform);

		Transform root = Child(null, "UI Root (2D)");
		Camera gui = Child(root, "Camera").gameObject.AddComponent<Camera>();
		scriptWaitScreenManager m = Child(root, "WaitScreenManager").gameObject.AddComponent<scriptWaitScreenManager>();
		// The NetworkView is what the tests call RPCs through, such as RPCJoinedGame.
		m.gameObject.AddComponent<NetworkView>();
		// These fields are non-public instance fields, so reflection is the only way in; if a name
		// stopped matching, GetField would return null and the SetValue call would throw a
		// NullReferenceException.
		foreach (var field in new[] { ("m_cameraMain", main), ("m_cameraBackground", background), ("m_cameraGUI", gui) })
			typeof(scriptWaitScreenManager).GetField(field.Item1, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(m, field.Item2.gameObject);
		m.m_lightweightInfoBox = Label(root, "LightweightInfoBox", "LIGHTWEIGHT MODE");
		// Play has id 1 and is kept as m_buttonPlay; Exit has id 0.
		m.m_buttonPlay = WaitButton(root, "ButtonPlay", 1, m);
		WaitButton(root, "ButtonExit", 0, m);
		m.m_labelPlayers = Label(root, "LabelPlayers", "");
		m.m_labelTotalScores = Label(root, "LabelTotalScores", "");
		m.m_labelNetworkInfo = Label(root, "LabelNetworkInfo", "");
		m.m_labelMyIP = Label(root, "LabelMyIP", "");
		m.m_labelEmptyMatchClient = Label(root, "LabelEmptyMatchClient", "EMPTY MATCH");
		m.m_labelEmptyMatchServer = Label(root, "LabelEmptyMatchServer", "WAITING FOR PLAYERS");
		// A submitted chat line is sent to OnMessageNewChatLine on the manager's GameObject.
		m.m_inputChat = TextInput(root, "InputChat", "", m.gameObject, "OnMessageNewChatLine").transform;
		m.m_labelChatText = Label(root, "LabelChatText", "");
		m.m_windowAIControlled = Child(root, "WindowAIControlled");
		// Each checkbox sits inside its own window, and the manager keeps its UICheckbox component
		// rather than its transform.
		m.m_checkBoxAIHost = Checkbox(m.m_windowAIControlled, "CheckBoxAIHost", false).GetComponent<UICheckbox>();
		m.m_windowLightweightMode = Child(root, "WindowLightweightMode");
		m.m_checkBoxLightweightMode = Checkbox(m.m_windowLightweightMode, "CheckBoxLightweight", false).GetComponent<UICheckbox>();
		m.m_labelMatchInfoName = Label(root, "LabelMatchInfoName", "");
		m.m_labelMatchInfoScoreTarget = Label(root, "LabelMatchInfoScoreTarget", "");
		m.m_labelMatchInfoTimeLimit = Label(root, "LabelMatchInfoTimeLimit", "");
		m.m_labelMatchInfoLevels = Label(root, "LabelMatchInfoLevels", "");
		m.m_versionInfoBox = Label(root, "VersionInfoBox", "MULTISPACEv108");
	}

	/// <summary>
	/// Returns the button's transform so callers such as Join can store it.
	/// </summary>
	static Transform LookButton(Transform parent, string name, int iD, scriptServerScreenLookForAGameManager m)
	{
		scriptServerScreenLookForAGameButtons b = Button(parent, name, -1).gameObject.AddComponent<scriptServerScreenLookForAGameButtons>();
		b.m_manager = m.transform;
		b.m_iD = iD;
		return b.transform;
	}

	static Transform WaitButton(Transform parent, string name, int iD, scriptWaitScreenManager m)
	{
		scriptWaitScreenButtons b = Button(parent, name, -1).gameObject.AddComponent<scriptWaitScreenButtons>();
		b.m_manager = m.transform;
		b.m_iD = iD;
		return b.transform;
	}
}
