using UnityEngine;
using static StartScenes;

// The results screen and the editor's test level as their scenes held them (Unity assets that are
// not part of the source).
public static class RoundScenes
{
	public const string RESULTS = "sceneResultsScreen", TEST_LEVEL = "sceneTestLevel";

	// scriptResultsScreenManager (with its network view) with its table labels, chat, "you won"
	// decorations, the pirate panel and the Continue button.
	public static void BuildResults()
	{
		Transform root = Child(null, "UI Root (2D)");
		scriptResultsScreenManager m = Child(root, "ResultsScreenManager").gameObject.AddComponent<scriptResultsScreenManager>();
		// The RPCChatLine call in the results test goes through this network view.
		m.gameObject.AddComponent<NetworkView>();
		m.m_labelPlayers = Label(root, "LabelPlayers", "");
		m.m_labelKills = Label(root, "LabelKills", "");
		m.m_labelSuicides = Label(root, "LabelSuicides", "");
		m.m_labelTotal = Label(root, "LabelTotal", "");
		m.m_labelDeaths = Label(root, "LabelDeaths", "");
		m.m_labelChatText = Label(root, "LabelChatText", "");
		m.m_panelSadStory = Child(root, "PanelSadStory");
		m.m_panelSadStory.gameObject.SetActive(false);
		Transform chat = Child(root, "InputChat");
		UIInput input = chat.gameObject.AddComponent<UIInput>();
		input.label = Label(chat, "Label", "").GetComponent<UILabel>();
		// Submitting a chat line calls OnMessageNewChatLine on the manager.
		input.eventReceiver = m.gameObject;
		input.functionName = "OnMessageNewChatLine";
		m.m_inputChat = chat;
		m.m_youWonThings = Child(root, "YouWon");
		Label(m.m_youWonThings, "LabelYouWon", "YOU WON!");
		m.m_youWonThingsDesktop = Child(root, "YouWonDesktop");
		// Two separate boxes: the plain result and the one for an unlocked ship.
		m.m_quickResultBox = QuickResultBox(root);
		m.m_quickResultBoxShipUnlocked = QuickResultBox(root);
		scriptResultsScreenButtons b = Button(root, "ButtonContinue", -1).gameObject.AddComponent<scriptResultsScreenButtons>();
		b.m_manager = m.transform;
		b.m_iD = scriptResultsScreenButtons.BUTTON_CONTINUE;
	}

	// sceneTestLevel: the in-game scene in test mode with the test server (built last), and the
	// loading screen.
	public static void RegisterTestLevel()
	{
		InGameScene.Managers();
		InGameScene.Prefabs p = InGameScene.Register();
		Engine.RegisterScene(TEST_LEVEL, () =>
		{
			// The flag is set on the level this scene builds, before the test server is added.
			InGameScene.Build(p).m_testMode = true;
			Child(null, "TestServer").gameObject.AddComponent<scriptTestServer>();
		});
	}
}
