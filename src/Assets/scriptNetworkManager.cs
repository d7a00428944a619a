/*
 * Keeps one scene-persistent instance that sets up networking. It fetches the list of matchmaking
 * servers over HTTP and points the master server and NAT facilitator at the selected entry. It
 * then polls the connection test each frame until it settles whether NAT punchthrough is used.
 * Server switches requested through NNUKE_ReInitNetwork are applied in Update, which disconnects
 * and re-initialises. Hosting packs country and OS filters into the registered comment with '^'
 * separators, and listing games unpacks them to drop hosts. Most state is static and shared by the
 * static helpers and the instance.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Obfuscar;

public sealed class scriptNetworkManager : MonoBehaviour 
{
	public enum ServerMode
	{
		System 		= 0x00,
		Personal	= 0x01
	};
	
	/// <summary>
	/// Current values are what the network uses and next values are requests; Update copies them
	/// across and re-initialises when they differ.
	/// </summary>
	static int sm_currentMatchMakingServerIndex = 0;
	static int sm_nextMatchMakingServerIndex = 0;
	
	static ServerMode sm_currentServerMode = ServerMode.System;
	static ServerMode sm_nextServerMode = ServerMode.System;
	
	/// <summary>
	/// Recorded by NNUKE_StartServer so NNUKE_EndBroadcastingGame knows whether to unregister from
	/// the master server or stop the LAN broadcast.
	/// </summary>
	static bool sm_serverUsesMasterServer = false;
	
	// JUST CHANGE THIS WITH EVERY RELEASE!
	public static readonly string NNUKE_GAME_NAME = "MULTISPACEv108";
	/// <summary>
	/// Port passed to InitializeServer and the LAN broadcast, and named in the blocked-port
	/// message.
	/// </summary>
	public static int NNUKE_sm_serverPort 	= 25002;
	public static int NNUKE_sm_gunLastAdder = 0;

	// Bits of NetworkRigidbody.m_flags: the ship's effects, written by its owner, read by the copies.
	public const int PARTICLE_MASK_THRUST			= 1;
	public const int PARTICLE_MASK_THRUST_FUEL		= 2;
	public const int NETWORK_RIGIDBODY_HEAL_MASK	= 4;
	public const int NETWORK_RIGIDBODY_MG_MASK		= 8;
	public const int NETWORK_RIGIDBODY_FLM_MASK		= 16;

	public static List<scriptMatchMakingServer> sm_systemMatchMakingServers = new List<scriptMatchMakingServer>();
	public static List<scriptMatchMakingServer> sm_personalMatchMakingServers = new List<scriptMatchMakingServer>();
	/// <summary>
	/// sm_networkInit false makes Update call NNUKE_InitNetwork. sm_mmRequested limits the fetch to
	/// the first Start. sm_mmRequestGot is set when a fetch ends, whether it failed or not.
	/// </summary>
	public static bool sm_networkInit = false;
	public static bool sm_mmRequested = false;
	public static bool sm_mmRequestGot = false;

	/// <summary>
	/// Compared against the fields in each host's comment; these defaults stand until the fetch or
	/// Start replaces them.
	/// </summary>
	public static string NNUKE_sm_countryCode 		= "00";
	public static string NNUKE_sm_operatingSystem	= "00";
	public static scriptNetworkManager sm_this = null;

	static float timeoutHostList = 0.0f;

	void OnFailedToConnectToMasterServer(NetworkConnectionError info) 
	{ 
		scriptMisc.DebugLog(info.ToString(), true);
	}
	
	void OnFailedToConnect(NetworkConnectionError info) 
	{
		scriptMisc.DebugLog(info.ToString(), true);
	}
	
	/// <summary>
	/// A second instance destroys its own GameObject, so only the first survives scene loads.
	/// </summary>
	void Awake()
	{
		if(sm_this != null)
			DestroyImmediate(gameObject);
		else
		{
			DontDestroyOnLoad(gameObject);
			sm_this = this;
		}
	}
	
	void Start () 
	{
		if(!sm_mmRequested)
		{
			sm_mmRequested = true;
			NNUKE_RequestFreeMMServersFromServer();
		}
		// The OS tag used for host filtering is this fixed value.
		NNUKE_sm_operatingSystem = "OSX";
	}
	
	[Obfuscate]
	public void NNUKE_RequestFreeMMServersFromServer()
	{
		// Builds that fail Unity's genuine check never fetch, leaving sm_mmRequestGot false.
		if(Application.genuineCheckAvailable && !Application.genuine)
			return;

		WWW www = new WWW("http://multispace.example/Multispace/multiSpace-X3256632.php");
		StartCoroutine(NNUKE_WaitForRequest(www));
	}

	[Obfuscate]
	public void NNUKE_RequestPaidMMServersFromServer()
	{
		if(Application.genuineCheckAvailable && !Application.genuine)
			return;

		WWW www = new WWW("http://multispace.example/Multispace/multiSpace-X5687786.php");
		StartCoroutine(NNUKE_WaitForRequest(www));
	}

	[Obfuscate]
	static IEnumerator NNUKE_WaitForRequest(WWW www)
	{
		// The response is split on '!': the text before it becomes the country code, and the text
		// after it is a comma-separated list of name:ip:port:natIP:natPort entries.
		yield return www;
		if (www.error == null)
		{
			string[] options			= www.text.Split('!');
			NNUKE_sm_countryCode	= options[0];
			
			string[] matchMakingServers	= options.Length > 1 ? options[1].Split(',') : new string[0];
			
			// The system list is only replaced on a successful response; a failed request keeps
			// the old list.
			sm_systemMatchMakingServers.Clear();
			// A port that fails int.Parse ends parsing there, keeping the entries already added.
			try
			{
				foreach(string mMakingServer in matchMakingServers)
				{
					string[] parse = mMakingServer.Split(':');
					// Entries with fewer than five fields are skipped; extra fields are ignored.
					if(parse == null || parse.Length < 5)
						continue;
					
					scriptMatchMakingServer mMS = new scriptMatchMakingServer();
					mMS.m_screenName = parse[0];
					mMS.m_mmsIP = parse[1];
					mMS.m_mmsPort = int.Parse(parse[2]);
					mMS.m_natFacilitatorIP = parse[3];
					mMS.m_natFacilitatorPort = int.Parse(parse[4]);
					
					sm_systemMatchMakingServers.Add(mMS);
				}
			}
			catch
			{
			}
			
			// Makes Update re-run NNUKE_InitNetwork against the new list.
			sm_networkInit = false;
		}
		sm_mmRequestGot = true;
	}

	/// <summary>
	/// The host list is refreshed at most every 10 seconds unless forced; the -1000 start lets the
	/// first refresh through.
	/// </summary>
	static float sm_lastHostListRequest = -1000.0f;
	static float sm_hostListRefreshTimeout = 10.0f;
	
	void Update()
	{
		// Applies a switch requested by NNUKE_ReInitNetwork: drop the current connection, then aim
		// at the new server and restart the connection test.
		if(sm_currentServerMode != sm_nextServerMode || sm_nextMatchMakingServerIndex != sm_currentMatchMakingServerIndex)
		{
			sm_currentServerMode = sm_nextServerMode;
			sm_currentMatchMakingServerIndex = sm_nextMatchMakingServerIndex;
			
			NNUKE_Disconnect();
			NNUKE_InitNetwork();
		}
	
		// Countdown armed by NNUKE_TestConnection; when it runs out, NNUKE_RetestConnection
		// restarts polling.
		if(sm_hardResetTimerS > 0.0f)
		{
			sm_hardResetTimerS -= Time.deltaTime;
			if(sm_hardResetTimerS <= 0.0f)
			{
				NNUKE_RetestConnection();
			}
		}
	
		if(!sm_networkInit)
			NNUKE_InitNetwork();
		
		// The connection test is polled every frame until a result counts as final.
		if(!sm_doneTesting)
			NNUKE_TestConnection();
	}

	[Obfuscate]
	public static void NNUKE_ReInitNetwork(int serverIndex, ServerMode mode)
	{
		MasterServer.ClearHostList();
		// The cached host list is cleared even when the server stays the same.
		if(mode == sm_currentServerMode && serverIndex == sm_currentMatchMakingServerIndex)
			return;
		
		sm_nextMatchMakingServerIndex = serverIndex;
		sm_nextServerMode = mode;
	}

	[Obfuscate]
	void NNUKE_InitNetwork()
	{
		List<scriptMatchMakingServer> pMMServers = sm_currentServerMode == ServerMode.System ? sm_systemMatchMakingServers : sm_personalMatchMakingServers;
		// An index past the end of the selected list keeps the previous master server and
		// facilitator settings, but the connection test still restarts.
		if(sm_currentMatchMakingServerIndex < pMMServers.Count)
		{
			scriptMatchMakingServer mMS = pMMServers[sm_currentMatchMakingServerIndex];
		
			MasterServer.ipAddress = mMS.m_mmsIP;
			MasterServer.port = mMS.m_mmsPort;
			Network.natFacilitatorIP = mMS.m_natFacilitatorIP;
			Network.natFacilitatorPort = mMS.m_natFacilitatorPort;
		}
		
		sm_connectionTestResult = Network.TestConnection();
		sm_networkInit = true;
	}
	
	[Obfuscate]
	public static void NNUKE_SetMasterServer(string ipAddress, int port)
	{
		// Each setting is only assigned when it differs from the current one.
		if(MasterServer.ipAddress != ipAddress)
		{
			MasterServer.ipAddress = ipAddress;
			MasterServer.port = port;
		}
		if(MasterServer.port != port)
		{
			MasterServer.port = port;
		}
	}
	
	static ConnectionTesterStatus sm_connectionTestResult = ConnectionTesterStatus.Undetermined;
	static bool sm_filterNATHosts = false;
	
	static bool sm_probingPublicIP = false;
	static bool sm_doneTesting = false;
	static float sm_timer = 0.0f;
	static bool sm_useNat = false;
	public static string sm_testMessage = "Undetermined NAT capabilities";
	
	static float sm_hardResetTimerS = -1.0f;
	
	[Obfuscate]
	void NNUKE_TestConnection()
	{
		// Undetermined leaves sm_doneTesting false, so the next Update asks again.
		sm_connectionTestResult = Network.TestConnection();
		switch(sm_connectionTestResult)
		{
			case ConnectionTesterStatus.Error:
			{
				sm_testMessage = "Problem determining NAT capabilities. Restarting connection test...";
				// Polling stops here until the 3 second timer runs out and NNUKE_RetestConnection
				// resumes it.
				sm_doneTesting = true;
				if(sm_hardResetTimerS <= 0.0f)
				{
					sm_hardResetTimerS = 3.0f;
				}
			}
			break;
		
			case ConnectionTesterStatus.Undetermined:
			{
				sm_testMessage = "Undetermined NAT capabilities. Please wait. Testing more...";
				sm_doneTesting = false;
				break;
			}
		
			case ConnectionTesterStatus.PublicIPIsConnectable:
			{
				sm_testMessage = "Directly connectable public IP address.";
				sm_useNat = false;
				sm_doneTesting = true;
				break;
			}
		
			// This case is a bit special as we now need to check if we can
			// circumvent the blocking by using NAT punchthrough
			case ConnectionTesterStatus.PublicIPPortBlocked:
			{
				sm_testMessage = "Non-connectble public IP address (port " +
					NNUKE_sm_serverPort + " blocked), running a server is impossible.";
				sm_useNat = false;
				// If no NAT punchthrough test has been performed on this public ip, force a test
				if (!sm_probingPublicIP)
				{
					scriptMisc.DebugLog("Testing if firewall can be circumvented", true);
					
					// The first blocked result starts a NAT test and a 10 second window. Later
					// frames keep testing, and if the port is still blocked once the window
					// passes, NAT is switched on and testing ends.
					sm_connectionTestResult = Network.TestConnectionNAT();
					sm_probingPublicIP = true;
					sm_timer = Time.time + 10;
				}
				// NAT punchthrough test was performed but we still get blocked
				else if (Time.time > sm_timer)
				{
					sm_probingPublicIP = false;		// reset
					sm_useNat = true;
					sm_doneTesting = true;
				}
			}
			break;
		
			case ConnectionTesterStatus.PublicIPNoServerStarted:
			{
				sm_testMessage = "Public IP address but server not initialized. Restarting connection test...";
				// Polling continues each frame here, so the guard keeps the 3 second countdown
				// from restarting on every call.
				if(sm_hardResetTimerS <= 0.0f)
				{
					sm_hardResetTimerS = 3.0f;
				}
				break;
			}

			case ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted:
			{
				sm_testMessage = "Limited NAT punchthrough. Cannot connect to all NAT servers.";
				sm_useNat = true;
				sm_doneTesting = true;
				break;
			}
		
			case ConnectionTesterStatus.LimitedNATPunchthroughSymmetric:
			{
				sm_testMessage = "Limited NAT punchthrough. Cannot connect to all NAT servers. Running a server is ill adviced as not all can connect.";
				sm_useNat = true;
				sm_doneTesting = true;
				break;
			}
		
			case ConnectionTesterStatus.NATpunchthroughAddressRestrictedCone:
			{
				sm_testMessage = "NAT punchthrough capable. Can communicate with all servers and clients. Enabling NAT punchthrough.";
				sm_useNat = true;
				sm_doneTesting = true;
				break;
			}
		
			case ConnectionTesterStatus.NATpunchthroughFullCone:
			{
				sm_testMessage = "NAT punchthrough capable. Can communicate with all servers and clients. Enabling NAT punchthrough.";
				sm_useNat = true;
				sm_doneTesting = true;
				break;
			}
		
			// Unlisted results only change the message and leave sm_doneTesting as it was.
			default:
			{
				sm_testMessage = "Error in test routine, got " + sm_connectionTestResult;
				break;
			}
		}
	}
	
	[Obfuscate]
	public static NetworkConnectionError NNUKE_StartServer(bool useMasterServer, int maxPlayers, string matchName, string myPlayerName)
	{
		if(matchName == null || matchName == string.Empty)
			matchName = "???";
		
		scriptMatchData.sm_matchName = matchName;
		
		// The comment becomes name^country^Y/N^OS^Y/N, e.g. Pilot^00^N^OSX^Y when only same-OS
		// clients are accepted; NNUKE_AreMatchFilterOptionsOk reads the same layout.
		myPlayerName = myPlayerName + "^" + NNUKE_sm_countryCode;
		if(scriptSaveGameManager.sm_acceptConnectionsOnlyFromMyCountry)
			myPlayerName += "^Y";
		else
			myPlayerName += "^N";
		myPlayerName = myPlayerName + "^" + NNUKE_sm_operatingSystem;
		if(scriptSaveGameManager.sm_acceptConnectionsOnlyFromMyOS)
			myPlayerName += "^Y";
		else
			myPlayerName += "^N";

		bool pUseNat = sm_useNat;
		// A saved setting can force NAT on even when the connection test found it unneeded.
		if(scriptSaveGameManager.sm_forceUseNAT)
			pUseNat = true;

		Debug.Log("USE NAT = " + pUseNat + " PORT = " + NNUKE_sm_serverPort);
		// The first argument counts incoming connections, so the host's own slot is subtracted:
		// maxPlayers 8 allows 7 clients.
		NetworkConnectionError error = Network.InitializeServer(maxPlayers - 1, NNUKE_sm_serverPort, pUseNat);
		if(error == NetworkConnectionError.NoError)
		{
			if (useMasterServer)
			{
				MasterServer.RegisterHost(NNUKE_GAME_NAME, matchName, myPlayerName);
			}
			else
			{
				scriptLANSniffer.NNUKE_StartBroadcasting(NNUKE_GAME_NAME, matchName, myPlayerName, NNUKE_sm_serverPort);
			}
			// Only recorded after a successful start, so a failed start keeps the earlier
			// broadcast mode.
			sm_serverUsesMasterServer = useMasterServer;
		}
		return error;
	}
	
	[Obfuscate]
	public static bool NNUKE_AreMatchFilterOptionsOk(string playerName)
	{
		string [] nameParse = playerName.Split('^');
		// Fewer than five '^' fields means the comment lacks the filter layout, and the host is
		// rejected.
		if(nameParse == null || nameParse.Length < 5)
		{
			Debug.Log("MALFORMED MATCH DATA PACKET");
			return false;
		}
		
		string matchCountryCode = nameParse[1];
		string matchAllowCC = nameParse[2];

		string matchOS = nameParse[3];
		string matchAllowOS = nameParse[4];
		
		string myCC = NNUKE_sm_countryCode;
		string myOS = NNUKE_sm_operatingSystem;
		
		// The host's own restrictions are checked first, then this player's saved ones; any
		// mismatch rejects the host.
		if(matchAllowCC == "Y" && matchCountryCode != myCC)
		{
			Debug.Log("SERVER DOESN'T ALLOW US - CC - m" + myCC + " s" + matchCountryCode);
			return false;
		}

		if(matchAllowOS == "Y" && matchOS != myOS)
		{
			Debug.Log("SERVER DOESN'T ALLOW US - OS - m" + myOS + " s" + matchOS);
			return false;
		}

		if(scriptSaveGameManager.sm_acceptConnectionsOnlyFromMyCountry && matchCountryCode != myCC)
		{
			Debug.Log("WE DON'T ALLOW SERVER - CC - m" + myCC + " s" + matchCountryCode);
			return false;
		}
		
		if(scriptSaveGameManager.sm_acceptConnectionsOnlyFromMyOS && matchOS != myOS)
		{
			Debug.Log("WE DON'T ALLOW SERVER - OS - m" + myOS + " s" + matchOS);
			return false;
		}
		
		return true;
	}
	
	[Obfuscate]
	public static string NNUKE_GetCleanPlayerName(string playerName)
	{
		string [] nameParse = playerName.Split('^');
		// Text before the first '^', the name without the filter fields.
		return nameParse[0];
	}
	
	[Obfuscate]
	public static void NNUKE_Disconnect()
	{
		if(Network.isServer)
		{
			NNUKE_KillServer();
		}
		else
		{
			// Ok.
			NNUKE_KillClient();
		}
	}
	
	[Obfuscate]
	public static bool NNUKE_GetServerHostData(out HostData hostData, int iD)
	{
		HostData[] data = MasterServer.PollHostList();
		// An empty list or an index past its end yields a default HostData and false.
		if(data == null || data.Length <= 0 || iD >= data.Length)
		{
			hostData = new HostData();
			return false;
		}
		hostData = data[iD];
		return true;
	}
	
	[Obfuscate]
	public static void NNUKE_KillServer()
	{
		Network.Disconnect();
		
		// End broadcasting game
		NNUKE_EndBroadcastingGame();
	}
	
	[Obfuscate]
	public static void NNUKE_EndBroadcastingGame()
	{
		// The branch must match how NNUKE_StartServer announced the game.
		if(sm_serverUsesMasterServer)
		{
			MasterServer.UnregisterHost();
			// Restart the matchmaker master server in case a server is still running from the last game to make it bearable to search for games.
			if (Network.isServer)
				MasterServer.RegisterHost(NNUKE_GAME_NAME, "N/A", "N/A");
		}
		else
		{
			scriptLANSniffer.NNUKE_EndBroadcasting();
		}
	}
	
	[Obfuscate]
	public static void NNUKE_KillClient()
	{
		// Really kill any leftover games
		Network.Disconnect();
		
		// Well...
		MasterServer.UnregisterHost();
		MasterServer.ClearHostList();
	}
	
	[Obfuscate]
	public static void NNUKE_GameIsOn(scriptGameController gC)
	{
		// Clients return here; otherwise the controller's server initialisation runs.
		if(Network.isClient)
			return;
		
		gC.OnServerInitialized();
	}
	
	[Obfuscate]
	public static void NNUKE_RetestConnection()
	{
		sm_probingPublicIP = false;
		sm_doneTesting = false;
		// Passing true forces a fresh test rather than a cached result, and clearing
		// sm_doneTesting resumes polling in Update.
		sm_connectionTestResult = Network.TestConnection(true);
	}
	
	[Obfuscate]
	public static void NNUKE_Refresh(bool force)
    {
		// Uses real time since startup, so the throttle runs regardless of time scale.
		if (!force && Time.realtimeSinceStartup < sm_lastHostListRequest + sm_hostListRefreshTimeout)
			return;

		MasterServer.ClearHostList();
		MasterServer.RequestHostList(scriptNetworkManager.NNUKE_GAME_NAME);
		sm_lastHostListRequest = Time.realtimeSinceStartup;
    }
	
	[Obfuscate]
	public static List<HostData> NNUKE_GetGamesList()
	{
		List<HostData> validResultList = new List<HostData>();
		HostData[] hostDataUnfiltered = MasterServer.PollHostList();
		// Keeps hosts with a free slot that are not N/A placeholders, whose filter fields match
		// this player both ways, and that avoid NAT when sm_filterNATHosts is set.
		foreach (HostData hD in hostDataUnfiltered)
		{
			// If match is full - ignore it.
			if(hD.connectedPlayers >= hD.playerLimit)
				continue;

			// If match is empty - it's our's!
			if(hD.gameName == "N/A")
				continue;

			// If match has a different country - ignore it
			if(!NNUKE_AreMatchFilterOptionsOk(hD.comment))
				continue;
			
			// If it uses NAT and the user doesn't allow it locally, ignore it
			if(sm_filterNATHosts && hD.useNat)
				continue;
			
			validResultList.Add(hD);
		}
		
		return validResultList;
	}
	
	/// <summary>
	/// Runs NNUKE_SetGunLastAdder as a nested coroutine and finishes when it does.
	/// </summary>
	IEnumerator _(string s)
	{
		yield return StartCoroutine(NNUKE_SetGunLastAdder(s));
	}
	
	[Obfuscate]
	IEnumerator NNUKE_SetGunLastAdder(string s)
	{
		// Waits one frame, then stores the number before the first '-', e.g. 12-3 gives 12;
		// int.Parse throws if that part is not a number.
		yield return 0;
		
		string [] blocks = s.Split('-');
		NNUKE_sm_gunLastAdder = (int.Parse(blocks[0]));
	}
};
