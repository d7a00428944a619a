/*
 * Drives the end-of-match results screen. Start moves every player's match statistics into their
 * totals, records the local player's results in the profile, sorts the players and fills five
 * newline-separated label columns. It then hides the win objects unless the local player ties the
 * first listed score, saves, and sets up the chat. Chat lines from the input or from RPCChatLine
 * pass through AddLine into a 15-row scrolling buffer, and local lines are also sent to the other
 * peers. With an AI-controlled server host, Update posts two farewell lines and then presses
 * Continue, which disconnects and loads the scene chosen by scriptWaitScreenManager.sm_goBack.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public sealed class scriptResultsScreenManager : MonoBehaviour
{
	public Transform m_labelPlayers;
	public Transform m_labelKills;
	public Transform m_labelSuicides;
	public Transform m_labelTotal;
	public Transform m_labelDeaths;
	public Transform m_panelSadStory;
	public Transform m_inputChat;
	public Transform m_labelChatText;
	public Transform m_youWonThings;
	public Transform m_youWonThingsDesktop;

	public Transform m_quickResultBox;
	public Transform m_quickResultBoxShipUnlocked;
	
	private float    m_aiHostTimerS = 0.0f;

	private const int CHAT_ROWS = 15;

	private int       m_chatRowNext = 0;
	private string[]  m_chatRows = new string[CHAT_ROWS];
	
	private string    m_myNameColorCoded = string.Empty;

	/// <summary>
	/// Counts every Awake of this screen across scene loads; Start uses it to hold back the
	/// sad-story panel until the third visit.
	/// </summary>
	public static int sm_visits = 0;

	//-----------------------------------------------------------------------
	void OnMessageNewChatLine(string text)
	{
		// The sender's coloured name goes out as its own line before the text, so each message
		// takes two rows.
		string textName = "<" + m_myNameColorCoded + ">";
		
		UIInput input = m_inputChat.GetComponent<UIInput>();
		input.text = string.Empty;

		AddLine(textName);
		SendChatLineToOthers(textName);

		AddLine(text);
		SendChatLineToOthers(text);
	}

	//-----------------------------------------------------------------------
	[Obfuscar.Obfuscate]
	public void AddLine(string text)
	{
		UILabel label = m_labelChatText.GetComponent<UILabel>();
		label.text = string.Empty;

		// Once all 15 rows are filled, every row shifts up one, dropping the oldest, and the write
		// index steps back; the 16th line, for example, lands in row 14.
		if(m_chatRowNext == CHAT_ROWS)
		{
			for(int i = 0; i < (CHAT_ROWS - 1); i++)
			{
				m_chatRows[i] = m_chatRows[i + 1];
			}
			m_chatRowNext--;
		}

		m_chatRows[m_chatRowNext++] = text;

		// The label is rebuilt from all rows on every call, empty ones included, joined with
		// newlines.
		for(int i = 0; i < CHAT_ROWS; i++)
		{
			if(i > 0)
				label.text += "\n";

			label.text += m_chatRows[i];
		}
	}

	//-----------------------------------------------------------------------
	void OnButtonMessageVisitWWW(GameObject button)
	{
		Application.OpenURL("http://www.gamestudio.example");
	}

	//-----------------------------------------------------------------------
	void Awake()
	{
		sm_visits++;
	}

	//-----------------------------------------------------------------------
	// Use this for initialization
	void Start ()
	{
		List<scriptRemotePlayer> players = scriptMatchData.GetPlayerList();
		foreach(scriptRemotePlayer player in players)
		{
			// Totals must be updated before the profile reads the accumulated fields and before
			// the players are sorted by them.
			player.AccumulateStatistics();
			if(player.m_iD == scriptMatchData.sm_networkPlayerToString)
			{
				int profileIndex = scriptPlayTypeSelectionManager.GetProfileIndexForLocalPlayer(player.m_localPlayerIndex);
				scriptPlayerProfiles.AddMatchResults(profileIndex, player.m_deathsAccum, player.m_suicidesAccum, player.m_killsAccum, scriptMatchData.sm_totalPlayTimeS);
				scriptPlayerProfiles.SendAnalytics(profileIndex);
			}
		}
		scriptPlayerProfiles.AccumulateUsageTimes();
		scriptPlayerProfiles.PostBestResultToLeaderboards();
		
		// The list is fetched again after sorting and is read in that order for the columns.
		scriptMatchData.SortPlayersAccum();
		players = scriptMatchData.GetPlayerList();
		
		string playersText = string.Empty;
		string totalText = string.Empty;
		string killsText = string.Empty;
		string suicidesText = string.Empty;
		string deathsText = string.Empty;
		
		int index = 0;
		bool isMe = false;
		int firstScoreAccum = 0;
		foreach(scriptRemotePlayer player in players)
		{
			if(index == 0)
			{
				firstScoreAccum = player.m_scoreAccum;
			}
			
			// isMe becomes true when the local player's total equals the first listed player's, so
			// a tie for that score still counts as a win.
			if(firstScoreAccum == player.m_scoreAccum)
			{
				if(player.m_iD == scriptMatchData.sm_networkPlayerToString)
				{
					isMe = true;
				}
			}
			
			// A newline goes before every row after the first, which keeps the five columns
			// aligned row by row.
			string addChar = string.Empty;
			if(index > 0)
				addChar = "\n";
			
			playersText += addChar + player.GetColorCodedName();
			
			totalText += addChar + player.m_scoreAccum.ToString();
			killsText += addChar + player.m_killsAccum.ToString();
			suicidesText += addChar + player.m_suicidesAccum.ToString();
			deathsText += addChar + player.m_deathsAccum.ToString();
			index++;
		}

		UILabel label = m_labelPlayers.GetComponent<UILabel>();
		label.text = playersText;
		
		label = m_labelKills.GetComponent<UILabel>();
		label.text = killsText;
		
		label = m_labelSuicides.GetComponent<UILabel>();
		label.text = suicidesText;
		
		label = m_labelTotal.GetComponent<UILabel>();
		label.text = totalText;
		
		label = m_labelDeaths.GetComponent<UILabel>();
		label.text = deathsText;
		
		
		if(!isMe)
		{
			NGUITools.SetActiveChildren(m_youWonThings.gameObject, false);
			NGUITools.SetActive(m_youWonThings.gameObject, false);
		}
	 
		scriptSaveGameManager.NNUKE_SaveGame(false);
				
		bool showSadStory = false;
		// From the third visit on, a non-genuine build shows the panel when the random value comes
		// out above 0.75, roughly one time in four.
		if(Application.genuineCheckAvailable && !Application.genuine && sm_visits > 2)
		// Make "You're a pirate" screen visible to pirates after 3rd visit with low propability
		{
			if(UnityEngine.Random.Range(0.0f, 1.0f) > 0.75f)
			{
				showSadStory = true;
			}

		}

		if(showSadStory)
		{
			// Every collider in the scene is disabled while the panel is shown.
			UnityEngine.Object [] colliders = GameObject.FindObjectsOfType(typeof(Collider));
			foreach(UnityEngine.Object collider in colliders)
			{
				Collider col = (Collider)collider;
				col.enabled = false;
			}

			NGUITools.SetActive(m_panelSadStory.gameObject, true);
		}

		int myProfileID = scriptPlayTypeSelectionManager.sm_profileID1;
		int myColor = scriptPlayerProfiles.GetPlayerColor(myProfileID);
		m_myNameColorCoded = scriptPlayerProfiles.GetPlayerName(myProfileID);
		m_myNameColorCoded = scriptMisc.ColorCodeString(m_myNameColorCoded, myColor);
		
		label = m_labelChatText.GetComponent<UILabel>();
		label.text = string.Empty;
		// Chat starts empty on each visit, because the rows are cleared before any AddLine runs.
		m_chatRowNext = 0;
		
		for(int i = 0; i < CHAT_ROWS; i++)
		{
			m_chatRows[i] = string.Empty;
		}
		
		scriptDisableColliders.ReInitialize();
		
		if(scriptAssignGamepadButtons.Instance != null)
		{
			scriptAssignGamepadButtons.Instance.AssignButtons(true);
		}
	}
	
	//-----------------------------------------------------------------------
	// Update is called once per frame
	void Update ()
	{
		if(scriptWaitScreenManager.sm_aiControlledHost && Network.isServer)
		{
			float timerPrev = m_aiHostTimerS;
			m_aiHostTimerS += Time.deltaTime;
			
			// Comparing against the previous frame's timer posts the two lines only once, on the
			// frame the timer crosses 2 seconds.
			if(timerPrev < 2.0f && m_aiHostTimerS >= 2.0f)
			{
				OnMessageNewChatLine("Thanks for playing!");
				OnMessageNewChatLine("See you again.");
			}
			// After 4 seconds the host sets the passthrough flag and continues as if Continue had
			// been pressed.
			if(m_aiHostTimerS > 4.0f)
			{
				scriptServerScreenHostAGameManager.sm_aiHostPassthrough = true;
				ButtonPressed(scriptResultsScreenButtons.BUTTON_CONTINUE);
			}
		}
	}

	//-----------------------------------------------------------------------
	// Results screen button handler
	[Beebyte.Obfuscator.ObfuscateLiterals]
	public void ButtonPressed(int button)
	{
		switch(button)
		{
			case scriptResultsScreenButtons.BUTTON_CONTINUE:
				scriptNetworkManager.NNUKE_Disconnect();
				GoBack();
				break;

			default:
				// The Facebook and Twitter IDs reach this branch and are only logged.
				scriptMisc.DebugLog("scriptResultsScreenManager::ButtonPressed() Unhandled button " + button, true);
				break;
		}
	}

	//-----------------------------------------------------------------------
	public void GoBack()
	{
		// Any other sm_goBack value loads no scene.
		if(scriptWaitScreenManager.sm_goBack == scriptWaitScreenManager.GO_BACK_TO_HOST_A_GAME)
		{
			Application.LoadLevel("sceneServerScreenHostAGame");
		}
		else if(scriptWaitScreenManager.sm_goBack == scriptWaitScreenManager.GO_BACK_TO_LOOK_FOR_A_GAME)
		{
			Application.LoadLevel("sceneServerScreenLookForAGame");
		}
	}

	//-----------------------------------------------------------------------
	[Obfuscar.Obfuscate]
	public void SendChatLineToOthers(string text)
	{
		// Sent only to the other peers; the caller adds the line locally itself.
		GetComponent<NetworkView>().RPC("RPCChatLine", RPCMode.Others, text);
	}

	//-----------------------------------------------------------------------
	[RPC]
	[Obfuscar.ObfuscateParameterNames]
	void RPCChatLine(string text)
	{
		AddLine(text);
	}
}
