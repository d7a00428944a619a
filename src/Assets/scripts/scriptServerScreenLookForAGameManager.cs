/*
 * Drives the screen for finding and joining a networked game in one of three modes: LAN search, a
 * match-making server list, or direct connection to a saved address. Update reads the mode from
 * the two-button location selector every frame and calls ModeChanged when it changes. ModeChanged
 * stops or starts LAN searching, opens or cancels the connection selection boxes, positions the
 * match list and rebuilds it. The list is filled one page at a time from the current mode's host
 * list; pressing an entry stores its HostData and runs the join path, which connects and then
 * either shows a timed error box or moves to the wait screen. Mode state lives in static fields,
 * so it survives scene reloads.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class scriptServerScreenLookForAGameManager : MonoBehaviour
{
	/// <summary>
	/// Static, so the chosen mode outlives this scene; Update overwrites it from the selector each
	/// frame.
	/// </summary>
	public static int sm_mode = MODE_NONE;
	/// <summary>
	/// Mode that was active before. Start restores the selector to it, and BUTTON_BACK stores the
	/// leaving mode here so that returning to the screen reopens it. It starts as MODE_LOCAL on the
	/// first visit.
	/// </summary>
	public static int sm_modePrevious = MODE_LOCAL;
	public const int MODE_NONE = -1;
	public const int MODE_LOCAL = 0;
	public const int MODE_MATCH_MAKING_SERVER = 1;
	public const int MODE_DIRECT_CONNECTION = 2;
	
	public Transform m_buttonJoin = null;
	public Transform m_scrollableListMatches = null;
	public Transform m_labelMatchListSelector = null;
	public Transform m_locationSelector = null;
	public Transform m_errorBox = null;
	public Transform m_filterWindow = null;
	/// <summary>
	/// Object that had UI focus before the filter window opened; it is restored when the window
	/// closes.
	/// </summary>
	private GameObject m_previousFocus = null;
	public scriptAddSelectionColorToButtons m_buttonColorAdder = null;
	
	/// <summary>
	/// These three boxes are found by scene name in Awake and used in Start and ModeChanged, so
	/// they must exist when this object wakes.
	/// </summary>
	private GameObject m_connectionSelectionBoxMatchMakingSystem = null;
	private GameObject m_connectionSelectionBoxMatchMakingPersonal = null;
	private GameObject m_connectionSelectionBoxDirect = null;
	/// <summary>
	/// Index into the saved direct-connect server list; the join path reads that entry in direct
	/// mode.
	/// </summary>
	public static int sm_serverSelectionIndex = 0;
	
	/// <summary>
	/// Static and never reset in this class, so the version box shows only during the first 4
	/// seconds of the run. On later visits the timer is already used up, and the box hides on the
	/// first Update.
	/// </summary>
	private static float sm_versionInfoBoxTimerS = 4;
	public Transform m_versionInfoBox = null;
	
	
	public Transform m_prefabScrollableListItem = null;
	/// <summary>
	/// Page size for the match list. With 20, page 0 shows hosts 0-19 and page 1 shows hosts 20-39.
	/// </summary>
	public int m_matchesPerBatch = 20;
	/// <summary>
	/// Counts up in LOCAL and MATCH_MAKING modes; every 2 seconds the list is rebuilt if it is
	/// empty.
	/// </summary>
	private float m_matchWindowAutoRefreshTimerS = 0.0f;
	private int m_matchBatchIndex = 0;
	/// <summary>
	/// Seconds left before the error box hides; set from the value NNUKE_ShowNetworkConnectionError
	/// returns.
	/// </summary>
	private float m_errorBoxTimerS = 0.0f;
	/// <summary>
	/// Host picked from the list; the join path reads it in local and match-making modes.
	/// </summary>
	private HostData m_selectedHostData = null;
	/// <summary>
	/// Static, so only the very first Update of the run forces the selector to
	/// MODE_MATCH_MAKING_SERVER.
	/// </summary>
	private static bool sm_1stUpdate = true;
	
	
	public void ButtonPressedNextMatchBatch()
	{
		// The page index is not capped against the host count; a page past the end is built with
		// no items.
		m_matchBatchIndex ++;
		UpdateMatchScrollableList();
	}
	
	public void ButtonPressedPrevMatchBatch()
	{
		m_matchBatchIndex --;
		// Clamp at the first page.
		if( m_matchBatchIndex < 0 )
		{
			m_matchBatchIndex = 0;
		}
		UpdateMatchScrollableList();
	}
	
	
	public void ButtonPressedFilterOpen()
	{
		// Remember the current focus so ButtonPressedFilterClose can hand it back.
		m_previousFocus = UICamera.selectedObject;
		
		NGUITools.SetActive( m_filterWindow.gameObject, true );
		NGUITools.SetActiveChildren( m_filterWindow.gameObject, true );
		m_buttonColorAdder.AddColorsToButtons();
		if( scriptAssignGamepadButtons.Instance != null )
		{
			scriptAssignGamepadButtons.Instance.AssignButtons( true );
		}
		// Focus moves to the window's ButtonClose child, which is found recursively by name.
		UICamera.selectedObject = scriptMisc.FindChildRecursive( m_filterWindow.gameObject, "ButtonClose", true );
	}
	
	public void ButtonPressedFilterClose()
	{
		NGUITools.SetActive( m_filterWindow.gameObject, false );
		if( scriptAssignGamepadButtons.Instance != null )
		{
			scriptAssignGamepadButtons.Instance.AssignButtons( true );
		}
		UICamera.selectedObject = m_previousFocus;
	}
	
	
	/// <summary>
	/// Shows errorBox, writes a readable message for netError into the label of its "text" child,
	/// and returns how many seconds the box should stay up, which is always 5. Errors not listed
	/// below, such as NoError, fall back to the enum name. Example: ConnectionFailed with the
	/// header "Error connecting to the server" gives Error connecting to the server: "Connection
	/// failed".
	/// </summary>
	[Obfuscar.Obfuscate]
	public static float NNUKE_ShowNetworkConnectionError( NetworkConnectionError netError, string header, Transform errorBox )
	{
		NGUITools.SetActive( errorBox.gameObject, true );
		
		Transform textT = errorBox.Find( "text" );
		UILabel textLabel = textT.gameObject.GetComponent<UILabel>();
		
		string s = netError.ToString();
		
		if( netError == NetworkConnectionError.AlreadyConnectedToAnotherServer ) { s = "Already connected to another server"; }
		else if( netError == NetworkConnectionError.AlreadyConnectedToServer ) { s = "Already connected to server"; }
		else if( netError == NetworkConnectionError.ConnectionBanned ) { s = "Connection banned"; }
		else if( netError == NetworkConnectionError.ConnectionFailed ) { s = "Connection failed"; }
		else if( netError == NetworkConnectionError.CreateSocketOrThreadFailure ) { s = "Create socket or thread failure"; }
		else if( netError == NetworkConnectionError.EmptyConnectTarget ) { s = "Empty connect target"; }
		else if( netError == NetworkConnectionError.IncorrectParameters ) { s = "Incorrect parameters"; }
		else if( netError == NetworkConnectionError.InternalDirectConnectFailed ) { s = "Internal direct connect failed"; }
		else if( netError == NetworkConnectionError.InvalidPassword ) { s = "Invalid password"; }
		else if( netError == NetworkConnectionError.NATPunchthroughFailed ) { s = "NAT punchthrough failed - too restrictive NAT?"; }
		else if( netError == NetworkConnectionError.NATTargetConnectionLost ) { s = "NAT target connection lost"; }
		else if( netError == NetworkConnectionError.NATTargetNotConnected ) { s = "NAT target not connected to facilitator"; }
		else if( netError == NetworkConnectionError.RSAPublicKeyMismatch ) { s = "RSA public key mismatch"; }
		else if( netError == NetworkConnectionError.TooManyConnectedPlayers ) { s = "Too many connected players"; }

		s = header + ": \"" + s + "\"";
		textLabel.text = s;
		
		float errorBoxTimerS = 5;
		return errorBoxTimerS;
	}
	
	/// <summary>
	/// Called by the scrollable list with the pressed item. Its payload is the HostData set when
	/// the page was built, so a press joins that host straight away.
	/// </summary>
	public void ScrollableListManagerListItemPressed( object listItem )
	{
		ScrollableListItem item = (ScrollableListItem)listItem;
		m_selectedHostData = (HostData)item.m_payloadObject;
		ButtonPressed( scriptServerScreenLookForAGameButtons.BUTTON_JOIN );
	}
	
	public void ButtonPressedMatchListRefresh()
	{
		UpdateMatchScrollableList();
	}
	
	/// <summary>
	/// Rebuilds the match list from UpdateMatchScrollableListUpdate. A null result (list hidden, no
	/// host source for the mode, or a batch size below 1) clears the list; otherwise the list is
	/// re-initialized at position 0. Gamepad buttons are reassigned afterwards.
	/// </summary>
	[Obfuscar.Obfuscate]
	private void UpdateMatchScrollableList()
	{
		ScrollableListManager mySLMR = m_scrollableListMatches.GetComponent<ScrollableListManager>();
		if( mySLMR == null )
		{
			return ;
		}
		
		ScrollableListData sld = UpdateMatchScrollableListUpdate();
		if( sld == null )
		{
			if( mySLMR != null )
			{
				mySLMR.Clear();
			}
		}
		else
		{
			mySLMR.Initialize( sld, 0 );
		}
		if( scriptAssignGamepadButtons.Instance != null )
		{
			scriptAssignGamepadButtons.Instance.AssignButtons( true );
		}
	}
	
	
	/// <summary>
	/// Builds one page of host entries for the current mode. Returns null when the list object is
	/// inactive (direct mode), when the mode has no host source, or when m_matchesPerBatch is below
	/// 1 so that indexEnd falls before indexStart.
	/// </summary>
	[Obfuscar.Obfuscate]
	private ScrollableListData UpdateMatchScrollableListUpdate()
	{
		if( !m_scrollableListMatches.gameObject.active )
		{
			return null;
		}		
		
		int indexStart = m_matchBatchIndex * m_matchesPerBatch;
		int indexEnd = indexStart + m_matchesPerBatch - 1;
		
		UILabel textLabel = m_labelMatchListSelector.gameObject.GetComponent<UILabel>();
		// The page label is set before the null checks, so it updates even when no list is built.
		// Page 1 with 20 per batch reads "21 - 40": indexStart is 20 and indexEnd is 39, shown
		// 1-based.
		textLabel.text = "" + (indexStart + 1) + " - " + (indexEnd + 1);
		
		
		
		List<HostData>	hostDataList = null;
		// Only LOCAL and MATCH_MAKING_SERVER have host lists; any other mode leaves this null.
		if( sm_mode == MODE_MATCH_MAKING_SERVER )  
		{ 
			hostDataList = scriptNetworkManager.NNUKE_GetGamesList();  
		}
		else if( sm_mode == MODE_LOCAL ) 
		{ 
			hostDataList = scriptLANSniffer.NNUKE_GetGamesList();  
		}
		
		
		if( hostDataList == null )
		{
			return null;
		}
		
		if( indexStart > indexEnd )
		{
			return null;
		}
		
		
		
		// Form the output parameter
		ScrollableListData output = new ScrollableListData();		
		// A single category, labelled with the page range text.
		List<string> outLabels = new List<string>();					
		outLabels.Add( textLabel.text );			
		output.m_categoryLabels = outLabels;
		
		List<List<object>> categories = new List<List<object>>();
		List<object> props = new List<object>();
		// Stops at the page end or the list end, whichever comes first. With 45 hosts, page 2 of
		// 20 gives items 40-44.
		for( int i = indexStart; (i <= indexEnd) && (i < hostDataList.Count); i++ )
		{
			Transform tObject = (Transform)Instantiate( m_prefabScrollableListItem, new Vector3(0, 0, 0), Quaternion.identity );
			NGUITools.SetActive( tObject.gameObject, false );
			ScrollableListItem listItem = tObject.GetComponent<ScrollableListItem>();
			HostData hostData = hostDataList[ i ];
			
			// m_iD is the host's absolute index in the full list, not its position on the page.
			listItem.m_iD = i;
			listItem.m_payloadObject = hostData;
			
			
			
			Transform t = tObject.Find( "UILabel-Title" );
			textLabel = t.gameObject.GetComponent<UILabel>();
			// The title shows the name and player count, for example "Arena (2/8)".
			textLabel.text = hostData.gameName + " (" + hostData.connectedPlayers + "/" + hostData.playerLimit + ")";
			
			t = tObject.Find( "UILabel-Text" );
			textLabel = t.gameObject.GetComponent<UILabel>();
			// The host's comment field is shown as the host name after passing through
			// NNUKE_GetCleanPlayerName.
			textLabel.text = "Hosted by " + scriptNetworkManager.NNUKE_GetCleanPlayerName( hostData.comment );
			
			
			props.Add( tObject );
		}
		categories.Add( props );			
		output.m_categories = categories;
		
		return output;
	}

	
	
	/// <summary>
	/// Looks up the three connection selection boxes by global object name.
	/// </summary>
	void Awake()
	{
		m_connectionSelectionBoxMatchMakingSystem = GameObject.Find( "connectionSelectionBoxSystem" );
		m_connectionSelectionBoxMatchMakingPersonal = GameObject.Find( "connectionSelectionBoxPersonal" );
		m_connectionSelectionBoxDirect = GameObject.Find( "connectionSelectionBoxDirect" );
	}
	
	
	/// <summary>
	/// Hides the children of the selection boxes, then restores the mode remembered from the last
	/// visit. sm_modePrevious is set to MODE_NONE before ModeChanged so the call acts as a fresh
	/// entry: no LAN search is ended and no selection box is cancelled. Afterwards the previous
	/// mode is brought back in line with the current one.
	/// </summary>
	void Start()
	{
		NGUITools.SetActiveChildren( m_connectionSelectionBoxMatchMakingSystem, false );
		NGUITools.SetActiveChildren( m_connectionSelectionBoxMatchMakingPersonal, false );
		NGUITools.SetActiveChildren( m_connectionSelectionBoxDirect, false );
		scriptSaveGameManager.NNUKE_UpdateMatchMakingServerSystem();
		
		
		TwoButtonSelectorManager tbsm = m_locationSelector.GetComponent<TwoButtonSelectorManager>();
		tbsm.SetSelection( sm_modePrevious );
		scriptMatchData.ResetPlayerList();
		
		sm_mode = sm_modePrevious;
		sm_modePrevious = MODE_NONE;
		
		ModeChanged();
		sm_modePrevious = sm_mode;
	}

	void OnDestroy()
	{
	}
	
	void Update()
	{		
		// Runs once per application run because the flag is static; later visits keep the restored
		// mode.
		if( sm_1stUpdate )
		{
			sm_1stUpdate = false;
			TwoButtonSelectorManager tbsm = m_locationSelector.gameObject.GetComponent<TwoButtonSelectorManager>();
			tbsm.SetSelection( MODE_MATCH_MAKING_SERVER );
		}
		
		
		
		sm_versionInfoBoxTimerS -= Time.deltaTime;
		if( sm_versionInfoBoxTimerS <= 0.0f  && m_versionInfoBox.gameObject.active )
		{
			NGUITools.SetActive( m_versionInfoBox.gameObject, false );
		}
		
		
		TwoButtonSelectorManager lsm = m_locationSelector.GetComponent<TwoButtonSelectorManager>();
		// The selector decides the mode. ModeChanged runs only on the frame the mode changes, and
		// sm_modePrevious is updated after the call so ModeChanged can see both modes.
		sm_mode = lsm.GetSelection();
		
		if( sm_mode != sm_modePrevious )
		{
			ModeChanged();
			sm_modePrevious = sm_mode;
		}
		
		if( sm_mode == MODE_MATCH_MAKING_SERVER )
		{
			// Called every frame in match-making mode, passing false.
			scriptNetworkManager.NNUKE_Refresh( false );
		}
		
		
		if( sm_mode == MODE_LOCAL || sm_mode == MODE_MATCH_MAKING_SERVER )
		{
			// automatically refresh the window, but only if it is empty
			m_matchWindowAutoRefreshTimerS += Time.deltaTime;
			if( m_matchWindowAutoRefreshTimerS > 2.0f )
			{
				m_matchWindowAutoRefreshTimerS -= 2.0f;
				ScrollableListManager scrollableListManager = m_scrollableListMatches.GetComponent<ScrollableListManager>();
				ScrollableListData data = scrollableListManager.m_scrollableListData;
				// The list is rebuilt only when it is empty, so a filled list is left as is. Two
				// seconds are subtracted rather than zeroed, so any overshoot carries into the
				// next interval.
				if( data == null || data.m_categories == null || data.m_categories[ 0 ] == null || data.m_categories[ 0 ].Count <= 0 )
				{
					UpdateMatchScrollableList();
				}				
			}
			
			
			// In list modes the join button is hidden; joining happens by pressing a list entry.
			m_buttonJoin.gameObject.active = false;
		}
		
		
		if( sm_mode == MODE_DIRECT_CONNECTION )
		{
			m_buttonJoin.gameObject.active = true;
		}
		scriptMisc.SetVisibility( m_buttonJoin );
		
		
		// The error timer only counts while positive, and the box is hidden once when it reaches
		// zero.
		if( m_errorBoxTimerS > 0.0f )
		{
			m_errorBoxTimerS -= Time.deltaTime;
			if( m_errorBoxTimerS <= 0.0f )
			{
				NGUITools.SetActive( m_errorBox.gameObject, false );
			}
		}
		if( scriptAssignGamepadButtons.Instance != null )
		{
			scriptAssignGamepadButtons.Instance.AssignButtons( true );
		}
	}
	
	/// <summary>
	/// Moves the side effects from sm_modePrevious to sm_mode. It ends LAN searching when leaving
	/// local and starts it when entering, opens the selection boxes of the new mode and cancels
	/// those of the old one. It then shows and positions the match list (x 0 for local, 223.8 for
	/// match-making, hidden for direct) and rebuilds it. With MODE_NONE, as on BUTTON_BACK, only
	/// the leaving steps run, and the list is cleared because no host source exists.
	/// </summary>
	[Obfuscar.Obfuscate]
	private void ModeChanged()
	{
		if( sm_modePrevious == MODE_LOCAL )
		{
			scriptLANSniffer.NNUKE_EndSearching();
		}
		if( sm_mode == MODE_LOCAL )
		{
			scriptLANSniffer.NNUKE_StartSearching( scriptNetworkManager.NNUKE_GAME_NAME );
		}
		
		if( sm_mode == MODE_DIRECT_CONNECTION )
		{
			// The direct box lists the saved direct-connect addresses, with
			// sm_serverSelectionIndex marked.
			scriptSelectionBoxNGUI selectionBox = m_connectionSelectionBoxDirect.GetComponent<scriptSelectionBoxNGUI>();
			
			selectionBox.UpdateSelectedSprites( sm_serverSelectionIndex );
			selectionBox.UpdateSelectionNames( scriptSaveGameManager.sm_myDirectConnectServerList );
			
			selectionBox.OnMessageOpenInMode( "direct_connect" );
		}
		else if( sm_mode == MODE_MATCH_MAKING_SERVER )
		{		
			scriptSelectionBoxNGUI selectionBoxSystem = m_connectionSelectionBoxMatchMakingSystem.GetComponent<scriptSelectionBoxNGUI>();
			scriptSelectionBoxNGUI selectionBoxPersonal = m_connectionSelectionBoxMatchMakingPersonal.GetComponent<scriptSelectionBoxNGUI>();
			
			// These indices are statics of the host screen. Selecting in one box sets the other
			// box's index to -1; see SelectMatchMakingSystem.
			selectionBoxSystem.UpdateSelectedSprites( scriptServerScreenHostAGameManager.sm_selectedMatchMakingSystem );
			selectionBoxSystem.UpdateSelectionNames( scriptSaveGameManager.sm_systemMatchMakingServerList );
			selectionBoxSystem.OnMessageOpenInMode( "match_making" );
			
			selectionBoxPersonal.UpdateSelectedSprites( scriptServerScreenHostAGameManager.sm_selectedMatchMakingUser );
			selectionBoxPersonal.UpdateSelectionNames( scriptSaveGameManager.sm_myMatchMakingServerList );
			selectionBoxPersonal.OnMessageOpenInMode( "match_making" );			
		}
		
		if( sm_modePrevious == MODE_DIRECT_CONNECTION && sm_mode != MODE_DIRECT_CONNECTION )
		{
			scriptSelectionBoxNGUI selectionBox = m_connectionSelectionBoxDirect.GetComponent<scriptSelectionBoxNGUI>();
			selectionBox.OnButtonSelectionBoxCancel();
		}
		if( sm_modePrevious == MODE_MATCH_MAKING_SERVER && sm_mode != MODE_MATCH_MAKING_SERVER )
		{
			scriptSelectionBoxNGUI selectionBoxPersonal = m_connectionSelectionBoxMatchMakingPersonal.GetComponent<scriptSelectionBoxNGUI>();
			selectionBoxPersonal.OnButtonSelectionBoxCancel();
			
			scriptSelectionBoxNGUI selectionBoxSystem = m_connectionSelectionBoxMatchMakingSystem.GetComponent<scriptSelectionBoxNGUI>();
			selectionBoxSystem.OnButtonSelectionBoxCancel();
		}
		
		// Only x changes; y and z keep the list's current position.
		Vector3 listPos = m_scrollableListMatches.localPosition;
		if( sm_mode == MODE_LOCAL )
		{
			m_scrollableListMatches.gameObject.active = true;
			m_scrollableListMatches.localPosition = new Vector3( 0.0f, listPos.y, listPos.z );
		}
		else if( sm_mode == MODE_MATCH_MAKING_SERVER )
		{
			m_scrollableListMatches.gameObject.active = true;
			m_scrollableListMatches.localPosition = new Vector3( 223.8f, listPos.y, listPos.z );
		}
		else if( sm_mode == MODE_DIRECT_CONNECTION )
		{
			m_scrollableListMatches.gameObject.active = false;
		}
		scriptMisc.SetVisibility( m_scrollableListMatches );
		
		UpdateMatchScrollableList();
	}
	
	
	/// <summary>
	/// Handles BUTTON_BACK and BUTTON_JOIN; any other ID is only logged.
	/// </summary>
	public void ButtonPressed( int button )
	{
		switch( button )
		{
		case scriptServerScreenLookForAGameButtons.BUTTON_BACK:
			{
				// Storing the leaving mode lets Start reopen it on the next visit. ModeChanged
				// with MODE_NONE ends the LAN search and cancels the selection boxes before the
				// scene changes.
				sm_modePrevious = sm_mode;
				sm_mode = MODE_NONE;
				ModeChanged();
				Application.LoadLevel( "scenePlayTypeSelection" );
			}
			break;
			
		case scriptServerScreenLookForAGameButtons.BUTTON_JOIN:
			{
				NetworkConnectionError error = NetworkConnectionError.ConnectionFailed;
				if( sm_mode == MODE_DIRECT_CONNECTION )
				{
					// Direct mode always uses port 25002 with the saved address at
					// sm_serverSelectionIndex.
					string ip = scriptSaveGameManager.sm_myDirectConnectServerList[ sm_serverSelectionIndex ];
					int port = 25002;
					error = Network.Connect( ip, port );
					
				}
				else if( sm_mode == MODE_LOCAL )
				{
					// LAN searching is stopped before connecting, and the host's first listed IP
					// is used.
					scriptLANSniffer.NNUKE_EndSearching();
					
					string ip = m_selectedHostData.ip[0];
					int port = m_selectedHostData.port;
					error = Network.Connect( ip, port );
				}
				else if( sm_mode == MODE_MATCH_MAKING_SERVER )
				{
					// Match-making connects with the HostData itself rather than an address and
					// port.
					error = Network.Connect( m_selectedHostData );
				}
				
				// On failure the screen stays and the error box shows for the returned 5 seconds.
				// On success the wait screen is set to client mode and to go back to this screen.
				if( error != NetworkConnectionError.NoError )
				{							
					
					m_errorBoxTimerS = NNUKE_ShowNetworkConnectionError( error, "Error connecting to the server", m_errorBox );
				}
				else
				{
					scriptWaitScreenManager.sm_goBack = scriptWaitScreenManager.GO_BACK_TO_LOOK_FOR_A_GAME;
					scriptWaitScreenManager.sm_mode = scriptWaitScreenManager.MODE_CLIENT;
					Application.LoadLevel( "sceneWaitScreen" );					
				}
			}
			break;
			
			
		default:
			scriptMisc.DebugLog( "scriptServerScreenLookForAGameManager::ButtonPressed() Unhandled button " + button, true );
			break;
		}
	}
	
	/// <summary>
	/// vals[0] is parsed as the index and vals[1] is the server name; shorter arrays or a
	/// non-numeric index are ignored. The saved entry is rewritten only in direct mode, but the
	/// index is stored in every mode.
	/// </summary>
	public void UpdateDirectConnectServerName( string[] vals )
	{
		if( vals.Length < 2 )
		{
			return;
		}
		int index = 0;
		if( !int.TryParse( vals[ 0 ], out index ) )
		{
			return;
		}
		
		
		if( sm_mode == MODE_DIRECT_CONNECTION )
		{
			scriptSaveGameManager.NNUKE_UpdateDirectConnectServer( index, vals[ 1 ] );
		}
		
		sm_serverSelectionIndex = index;
	}
	
	/// <summary>
	/// Selects a system match-making server by the index in vals[0]. The network is reinitialized
	/// only in match-making mode, but the shared selection always records this system and sets the
	/// personal index to -1. The list is then rebuilt.
	/// </summary>
	public void SelectMatchMakingSystem( string[] vals )
	{
		if( vals.Length < 2 )
		{
			return;
		}
		int index;
		if( !int.TryParse( vals[ 0 ], out index ) )
		{
			return;
		}
		
		
		
		if( sm_mode == MODE_MATCH_MAKING_SERVER )
		{
			scriptNetworkManager.NNUKE_ReInitNetwork( index, scriptNetworkManager.ServerMode.System );
		}
		
		scriptServerScreenHostAGameManager.sm_selectedMatchMakingSystem = index;
		scriptServerScreenHostAGameManager.sm_selectedMatchMakingUser = -1;
		
		UpdateMatchScrollableList();
	}
	
	/// <summary>
	/// Personal counterpart of SelectMatchMakingSystem. In match-making mode it saves the server
	/// name taken from vals and then reinitializes the network. The selection records the personal
	/// index and sets the system index to -1.
	/// </summary>
	public void SelectAndUpdateMatchMakingPersonal( string[] vals )
	{
		if( vals.Length < 2 )
		{
			return;
		}
		int index;
		if( !int.TryParse( vals[ 0 ], out index ) )
		{
			return;
		}
		
		
		if( sm_mode == MODE_MATCH_MAKING_SERVER )
		{
			string serverName = scriptServerScreenHostAGameManager.NNUKE_GetUserMatchMakingServer( vals );
			scriptSaveGameManager.NNUKE_UpdateMatchMakingServerPersonal( index, serverName );
			scriptNetworkManager.NNUKE_ReInitNetwork(  index, scriptNetworkManager.ServerMode.Personal );
		}
		
		scriptServerScreenHostAGameManager.sm_selectedMatchMakingSystem = -1;
		scriptServerScreenHostAGameManager.sm_selectedMatchMakingUser = index;
		
		UpdateMatchScrollableList();
	}
}
