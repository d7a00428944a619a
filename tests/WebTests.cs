using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class WebTests : WebTest
{
	static UIInput Field(string name) { return GameObject.Find(name).GetComponent<UIInput>(); }
	/// <summary>
	/// Fails the test if the click reached no control.
	/// </summary>
	static void Click(string name) { Assert.True(UICamera.Click(GameObject.Find(name))); }

	static scriptMainMenuManager OpenMainMenu()
	{
		StartScenes.Register();
		MenuScenes.StartAtMainMenu();
		return Object.FindObjectOfType<scriptMainMenuManager>();
	}

	static void SendFeedback(string name, string eMail, string message)
	{
		Click("ButtonFeedback");
		// A null leaves that field as it is; only the message is always typed.
		if (name != null) Type(Field("InputName"), name);
		if (eMail != null) Type(Field("InputEMail"), eMail);
		Type(Field("InputMessage"), message);
		Click("buttonSend");
		Answered();
	}

	static scriptEditorController OpenEditor()
	{
		// A static outliving the scene, cleared so that each opening starts alike.
		scriptEditorController.sm_levelBackup = null;
		EditorScenes.Register(() =>
		{
			GameObject spawn = new GameObject("SpawnPoint") { tag = "SpawnPoint" };
			spawn.AddComponent<scriptSpawnPoint>();
			// Saved in the level data as "a1+;120.000;-40.000;0;".
			spawn.transform.position = new Vector3(120f, -40f, 0f);
		});
		Engine.LoadScene("sceneEditor");
		Engine.Run(2);
		return (scriptEditorController)Object.FindObjectOfType(typeof(scriptEditorController));
	}

	static void SubmitToContest()
	{
		Type(Field("InputContestName"), "Ann");
		Type(Field("InputContestEMail"), "ann@mail.invalid");
		Type(Field("InputContestLevelName"), "Crater");
		Click("ButtonSubmitToContest");
		Answered();
	}

	static string Text(Transform label) { return label.GetComponent<UILabel>().text; }
	static string ResultText(Transform box) { return Text(box.GetComponent<scriptQuickResultBox>().m_labelText); }

	// Main menu, button 13: the feedback panel's inputs take name, e-mail and message, Send posts
	// them and the server's OK shows as success.
	[Fact]
	public void FeedbackTypedInTheMainMenuReachesTheServer()
	{
		scriptMainMenuManager menu = OpenMainMenu();
		scriptQuickResultBox box = menu.m_quickResultBox.GetComponent<scriptQuickResultBox>();
		SendFeedback("Ann", "ann@mail.invalid", "More levels, please!");

		WebServer.Request request = Assert.Single(m_server.Received);
		Assert.Equal("/Feedback.php", request.Path);
		Assert.Equal("Ann", request.Fields["name"]);
		Assert.Equal("ann@mail.invalid", request.Fields["eMail"]);
		Assert.Equal("More levels, please!", request.Fields["message"]);
		Assert.Equal("FEEDBACK", Text(box.m_labelTitle));
		Assert.Equal("RESULT - SUCCESS", Text(box.m_labelText));
		Assert.False(menu.m_sendFeedbackPanel.gameObject.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	// An empty message is not sent; with no server to answer, sending fails.
	[Fact]
	public void EmptyFeedbackIsNotSentAndUnansweredFeedbackFails()
	{
		scriptMainMenuManager menu = OpenMainMenu();
		// An empty message is turned down before any request is made.
		SendFeedback(null, null, "");
		Assert.Empty(m_server.Received);
		Assert.Equal("RESULT - EMPTY FEEDBACK", ResultText(menu.m_quickResultBox));

		// The proxy now points at a closed port, so the request gets no answer.
		m_server.Dispose();
		SendFeedback(null, null, "Hello");
		Assert.Equal("RESULT - FAILED", ResultText(menu.m_quickResultBox));
		Assert.Empty(Engine.Exceptions);
	}

	// Editor: the contest inputs and the submit button post the names and the level string.
	[Fact]
	public void ALevelSubmittedToTheContestReachesTheServer()
	{
		// The counter is static and outlives the scene, so earlier submissions in the run would
		// otherwise hide the button.
		scriptEditorController.sm_submitToContestCounter = 0;
		scriptEditorController editor = OpenEditor();
		SubmitToContest();

		WebServer.Request request = Assert.Single(m_server.Received);
		Assert.Equal("/Multispace/multiSpace-eMail.php", request.Path);
		Assert.Equal("Ann", request.Fields["name"]);
		Assert.Equal("ann@mail.invalid", request.Fields["eMail"]);
		Assert.Equal("Crater", request.Fields["levelName"]);
		Assert.StartsWith("cam;0.000;0.000;1000.000;", request.Fields["levelData"]);
		Assert.Contains("a1+;120.000;-40.000;0;", request.Fields["levelData"]);
		Assert.Equal("RESULT - SUCCESS", ResultText(editor.m_quickResultBox));
		Assert.False(editor.m_submitToContestButton.gameObject.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	// A submission nobody answers fails; the button stays hidden for the rest of the session.
	[Fact]
	public void UnansweredContestSubmissionFailsAndTheButtonStaysHidden()
	{
		scriptEditorController.sm_submitToContestCounter = 0;
		m_server.Dispose();
		scriptEditorController editor = OpenEditor();
		SubmitToContest();
		Assert.Equal("RESULT - FAILED", ResultText(editor.m_quickResultBox));

		// Reopening the editor loads the scene afresh, but the static counter keeps the button
		// hidden.
		editor = OpenEditor();
		Assert.False(editor.m_submitToContestButton.gameObject.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	// The match-making list: "CC!name:ip:port:natIP:natPort,..." sets the country code and the
	// system servers (an entry with too few parts is skipped); the host and look-for screens list them.
	// The game asks for it only when genuine, which it is not here: the test starts behind that
	// check, handing the game's own answer handler a request to the stand-in.
	[Fact]
	public void TheServerListSetsTheCountryAndTheServersTheScreensList()
	{
		// "broken:entry" has two parts, too few, so only two servers are made.
		File.WriteAllText(m_serverListFile, "SE!Stockholm:192.0.2.1:23466:192.0.2.2:50005,broken:entry,Frankfurt:192.0.2.3:23467:192.0.2.4:50006");
		// Statics reset so the checks below see only what this answer sets.
		scriptNetworkManager.NNUKE_sm_countryCode = "00";
		scriptNetworkManager.sm_systemMatchMakingServers.Clear();
		scriptNetworkManager.sm_mmRequested = false;
		scriptNetworkManager.sm_mmRequestGot = false;
		Engine.Build(StartScenes.BuildStartUp);
		Engine.Run(2);
		Assert.Empty(m_server.Received);	// the genuine check stays in force

		// Whatever the host, HTTP_PROXY sends the request to the local server, which answers with
		// the server-list file.
		WWW www = new WWW("http://multispace.example/Multispace/multiSpace-X3256632.php");
		// The handler is private and static, so it is reached by reflection.
		MethodInfo handler = typeof(scriptNetworkManager).GetMethod("NNUKE_WaitForRequest", BindingFlags.NonPublic | BindingFlags.Static);
		scriptNetworkManager.sm_this.StartCoroutine((IEnumerator)handler.Invoke(null, new object[] { www }));
		Answered();

		Assert.True(scriptNetworkManager.sm_mmRequestGot);
		Assert.Equal("SE", scriptNetworkManager.NNUKE_sm_countryCode);
		Assert.Equal(2, scriptNetworkManager.sm_systemMatchMakingServers.Count);
		scriptMatchMakingServer second = scriptNetworkManager.sm_systemMatchMakingServers[1];
		Assert.Equal(new object[] { "Frankfurt", "192.0.2.3", 23467, "192.0.2.4", 50006 },
			new object[] { second.m_screenName, second.m_mmsIP, second.m_mmsPort, second.m_natFacilitatorIP, second.m_natFacilitatorPort });

		// Only two servers came in, so the third slot shows N/A.
		string[] listed = { "Stockholm", "Frankfurt", "N/A" };
		scriptPlayTypeSelectionManager.sm_mode = scriptPlayTypeSelectionManager.MODE_INTERNET;
		scriptServerScreenHostAGameManager.sm_mode = scriptServerScreenHostAGameManager.MODE_MATCH_MAKING_SERVER;
		NetScenes.Register();
		Engine.LoadScene(HostScenes.HOST);
		Engine.Run(2);
		Assert.Equal(listed, Names("connectionSelectionBoxSystem").Take(3));

		// The look-for screen opens in the mode it was last left in, so this sets match-making.
		scriptServerScreenLookForAGameManager.sm_modePrevious = scriptServerScreenLookForAGameManager.MODE_MATCH_MAKING_SERVER;
		Engine.LoadScene(NetScenes.LOOK);
		Engine.Run(2);
		Assert.Equal(listed, Names("connectionSelectionBoxSystem").Take(3));
		Assert.Empty(Engine.Exceptions);
	}
}
