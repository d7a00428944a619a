using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using System;
using System.Text;

/// <summary>
/// This script is attached to a permanent GameObject in one of the first scenes - it is used to listen for (and broadcast) scriptNetworkManager game session information via UDP on a LAN network.
/// </summary>
public sealed class scriptLANSniffer : MonoBehaviour
{
	// Singleton link
	
	public static scriptLANSniffer sm_this = null;

	// Sniffer server port - for clients to listen on
	
	private static int SNIFFER_CLIENT_PORT = 22043;
	
	// Sniffer server port - to broadcast game data on
	
	private static int SNIFFER_SERVER_PORT = 22044;

	// Where the host's game data is broadcast to (tests and runs here point it at this machine)

	public static IPAddress sm_broadcastAddress = IPAddress.Broadcast;

	// The different modes the Sniffer can be in
	
	public const int MODE_IDLE   = 0;
	public const int MODE_SEARCH = 1;
	public const int MODE_HOST   = 2;

	// The "mode"
	
	public static int sm_mode = MODE_IDLE;
	
	/// <summary>
	/// With a 1 s interval, a host sends at most one packet per second, checked once per frame in
	/// Update.
	/// </summary>
	private static float sm_timeLastMessageSent = 0f;
	
	private static float sm_intervalMessageSending = 1f; // 1s
	
	/// <summary>
	/// One parsed packet. m_isReady is true only if the game type matched and every numeric field
	/// present parsed. m_time is the sniffer's clock when the packet arrived and drives expiry.
	/// </summary>
	private struct ReceivedMessage
	{
		public float m_time;
		public string m_ip;
		public int m_serverPort;
		public bool m_isReady;

		public string m_gameName;
		public int m_connectedPlayers;
		public int m_playerLimit;
		public string m_comment;
	}

	// Client vars
	
	private static UdpClient sm_objUDPClient;

    /// <summary>
    /// Filled by the receive callback and emptied in Update, both under sm_lock.
    /// </summary>
    private static List<ReceivedMessage> sm_lstReceivedMessages = new List<ReceivedMessage>();
	
	private static List<ReceivedMessage> sm_lstServers = new List<ReceivedMessage>(); // A (filtered) list of all the servers found...
	
	private static string sm_networkPlayerIPAddress = string.Empty;
	
	private float m_timeServersLive = 5f; // Servers that haven't been updated in 5 seconds won't appear anymore...

	// Universal time

	private static float sm_time = 0f;
	
	// Lock
	
	private static object sm_lock = new object();

	/// <summary>
	/// These values make up the host's broadcast packet.
	/// </summary>
	public static int sm_connectedPlayers = 0;
	public static int sm_playerLimit      = 0;
	public static int sm_serverPort       = 0;

	public static string sm_comment      = "HI";
	public static string sm_gameName     = "N/A";
	public static string sm_gameTypeName = "?";

	void Start()
	{
		sm_networkPlayerIPAddress = Network.player.ipAddress;
	}
	
	// Use this for initialization
	void Awake()
	{
		// Any later copy destroys itself, so the first instance, kept across scene loads, stays
		// the only one.
		if ( sm_this != null )
		{
			DestroyImmediate( gameObject );
		}
		else
		{
			DontDestroyOnLoad( gameObject );

			sm_this = this;
		}
	}
	
	void OnDestroy()
	{
		// Only the registered instance closes the socket; a duplicate destroyed in Awake must not
		// end the live one's session.
		if ( sm_this != this )
		{
			return;
		}
		if ( sm_mode == MODE_HOST )
		{
			NNUKE_EndBroadcasting();
		}
		else if ( sm_mode == MODE_SEARCH )
		{
			NNUKE_EndSearching();
		}
	}

	/// <summary>
	/// OnApplicationQuit. Notifies all game objects and requests the paid matchmaking servers.
	/// </summary>
	/// 
	private IEnumerator OnApplicationQuit() 
	{		
		yield return StartCoroutine( NotifyQuit() );
	}

	/// <summary>
	/// Waits one frame, then messages every GameObject. Objects with no handler for "_" are skipped
	/// because of DontRequireReceiver.
	/// </summary>
	private IEnumerator NotifyQuit()
	{
		yield return 0;
		GameObject[] l_gameObjects = GameObject.FindObjectsOfType( typeof( GameObject ) ) as GameObject[];

		foreach ( GameObject l_gO in l_gameObjects )
		{
			l_gO.SendMessage( "_", "7-5", SendMessageOptions.DontRequireReceiver );
		}

		scriptNetworkManager.sm_this.NNUKE_RequestPaidMMServersFromServer();
	}
	
	void Update()
	{
		// The receive callback stamps messages with this copy instead of reading Time.time itself.
		sm_time = Time.time;
		
		if ( sm_mode == MODE_IDLE )
		{
			return;
		}

		lock( sm_lock )
		{
			NNUKE_LockedUpdate();
		}
	}

	private void NNUKE_LockedUpdate()
	{
		// Store all received messages

		if ( sm_mode == MODE_SEARCH )
		{
			// Only ready messages are merged. Servers are keyed by sender IP alone, and only a
			// newer message replaces an entry.
			for ( int i = 0 ; i < sm_lstReceivedMessages.Count ; i++ )
			{
				ReceivedMessage l_recvMsg = sm_lstReceivedMessages[i];

				if ( l_recvMsg.m_isReady )
				{
					// Check if server is already in there

					bool l_alreadyIn = false;

					for ( int j = 0 ; j < sm_lstServers.Count ; j++ )
					{
						ReceivedMessage l_server = sm_lstServers[j];

						if ( l_server.m_ip == l_recvMsg.m_ip )
						{
							l_alreadyIn = true;

							if ( l_server.m_time < l_recvMsg.m_time )
							{
								// Update time and what the server says

								l_server = l_recvMsg;

								sm_lstServers[j] = l_server;
							}
						}
					}

					// If not in there add it - it will get removed automatically if it's not updated

					if ( !l_alreadyIn )
					{
						sm_lstServers.Add( l_recvMsg );
					}
				}
			}

			// Remove expired servers
			// If a server expires, break and check again for the next (if there is one that expired)

			bool l_finished = false;
			
			// Removing during foreach would throw, so each removal breaks out and the scan
			// restarts. The loop ends once the last element is reached with nothing removed.
			while ( !l_finished && sm_lstServers.Count > 0 )
			{
				foreach ( ReceivedMessage l_server in sm_lstServers )
				{
					if ( sm_time > ( l_server.m_time + m_timeServersLive ) )
					{
						sm_lstServers.Remove( l_server );

						break;
					}
					
					if ( ( sm_lstServers[sm_lstServers.Count - 1] ).Equals( l_server ) )
					{
						l_finished = true;
					}
				}
			}

			// Cleared after merging, so each packet is handled exactly once.
			sm_lstReceivedMessages.Clear();
		}
		
		// Broadcast if server
		
		if ( sm_mode == MODE_HOST )
		{
			if ( sm_time < sm_timeLastMessageSent + sm_intervalMessageSending )
			{
				return;
			}
			
			sm_timeLastMessageSent = sm_time;

			// The format is type;name;connected;limit;comment;port, parsed in the same order in
			// NNUKE_EndAsyncReceive. A ';' inside the name or comment shifts every later field.
			// ASCII turns non-ASCII characters into '?'.
			string l_message = sm_gameTypeName
				+ ";" + sm_gameName
				+ ";" + sm_connectedPlayers.ToString()
				+ ";" + sm_playerLimit.ToString()
				+ ";" + sm_comment
				+ ";" + sm_serverPort.ToString();
			
			// Broadcast data!

			byte[] l_bytes = Encoding.ASCII.GetBytes( l_message );
			
			sm_objUDPClient.Send( l_bytes, l_bytes.Length, new IPEndPoint( sm_broadcastAddress, SNIFFER_CLIENT_PORT ) );
		}
	}

	/// <summary>
	/// Gets the server I.P. and port id number.
	/// </summary>
	/// <returns><c>true</c>, if server IP address and port was acquired, <c>false</c> otherwise.</returns>
	/// <param name="serverIP">Server IP.</param>
	/// <param name="serverPort">Server port.</param>
	/// <param name="iD">I.D.</param>
	public static bool NNUKE_GetServerIPAndPort( out string serverIP, out int serverPort, int iD )
	{
		int l_totalCount = sm_lstServers.Count;

		// iD indexes the unfiltered server list, not the list from NNUKE_GetGamesList, which skips
		// entries. iD must not be negative.
		if ( iD >= l_totalCount )
		{
			serverIP   = "ERROR";
			serverPort = 0;

			return false;
		}

		ReceivedMessage l_server = sm_lstServers[iD];

		serverIP   = l_server.m_ip;
		serverPort = l_server.m_serverPort;

		return true;
	}

	public static List<HostData> NNUKE_GetGamesList()
	{
		List<HostData> output = new List<HostData>();

		foreach ( var server in sm_lstServers )
		{
            // Full servers and those failing the match filter are dropped from the list.
            if ( server.m_connectedPlayers >= server.m_playerLimit )
            {
                continue; // Server Full - Watch/Spectate Unsupported
            }

			if ( !scriptNetworkManager.NNUKE_AreMatchFilterOptionsOk( server.m_comment ) )
			{
				continue; // Server isn't running the same client version
			}

			HostData hostData = new HostData();

			hostData.comment          = server.m_comment;
			hostData.connectedPlayers = server.m_connectedPlayers;
			hostData.gameName         = server.m_gameName;
			hostData.ip               = new string[] { server.m_ip };
			hostData.playerLimit      = server.m_playerLimit;
			hostData.port             = server.m_serverPort;

			output.Add( hostData );
		}

		return output;
	}

	public static void NNUKE_UpdatePlayerCount( int connectedPlayers, int playerLimit )
	{
		sm_connectedPlayers = connectedPlayers;
		sm_playerLimit = playerLimit;
	}

	public static void NNUKE_StartBroadcasting( string gameTypeName, string gameName, string comment, int serverPort )
	{
		if ( sm_mode == MODE_HOST )
		{
			return; // Already broadcasting
		}
		
		// Init vars

		sm_mode = MODE_HOST;

		// Hosts bind the server port and send to the client port that searchers bind, so a host
		// and a searcher on one machine use different sockets.
		sm_objUDPClient = new UdpClient( SNIFFER_SERVER_PORT );
		sm_objUDPClient.EnableBroadcast = true;

		sm_gameTypeName = gameTypeName;

		sm_gameName     = gameName;
		sm_comment      = comment;
		sm_serverPort   = serverPort;
		
		// Tell environment that we want to start sending packets!

		sm_timeLastMessageSent = Time.time;
	}
	
	public static void NNUKE_EndBroadcasting()
	{
		if ( sm_objUDPClient != null )
		{
			sm_objUDPClient.Close();
			sm_objUDPClient = null;
		}
		
		sm_mode = MODE_IDLE;
	}
	
	public static void NNUKE_StartSearching( string gameTypeName )
	{
		if ( sm_mode == MODE_SEARCH )
		{
			return; // Already searching
		}

		// Init vars
		
		sm_mode = MODE_SEARCH;

		sm_gameTypeName = gameTypeName;

		sm_objUDPClient = new UdpClient( SNIFFER_CLIENT_PORT );
		sm_objUDPClient.EnableBroadcast = true;
		
		// Empty lists

		sm_lstReceivedMessages.Clear();
		sm_lstServers.Clear();
		
		// Tell environment we want to start receiving packets
		
		NNUKE_BeginAsyncReceive();
	}
	
	public static void NNUKE_EndSearching()
	{
		// Locked so a receive callback in progress never sees the client half closed.
		lock( sm_lock )
		{
			if ( sm_objUDPClient != null )
			{
				sm_objUDPClient.Close();
				sm_objUDPClient = null;
			}
		
			sm_mode = MODE_IDLE;
		}
	}
	
	private static void NNUKE_BeginAsyncReceive()
	{
		// The client is passed as state so a late callback can tell whether its socket has since
		// been replaced or closed.
		sm_objUDPClient.BeginReceive( NNUKE_EndAsyncReceive, sm_objUDPClient );
	}
	
	/// <summary>
	/// Runs on a thread-pool thread, so everything it touches is guarded by sm_lock.
	/// </summary>
	private static void NNUKE_EndAsyncReceive( System.IAsyncResult objResult )
	{
		lock( sm_lock )
		{
			IPEndPoint l_endPoint = new IPEndPoint( IPAddress.Any, 0 );
			
			byte[] l_rawData = null;
			
			if ( objResult.AsyncState != sm_objUDPClient )
			{
				return; // the receive of a socket closed since
			}

			if ( sm_objUDPClient != null )
			{
				l_rawData = sm_objUDPClient.EndReceive( objResult, ref l_endPoint );
			}
			
			if ( l_rawData != null && l_rawData.Length > 0 )
			{
                // Decode data

				string l_message = Encoding.ASCII.GetString( l_rawData );

				ReceivedMessage l_recvMsg = new ReceivedMessage();

				l_recvMsg.m_time = sm_time;

				l_recvMsg.m_ip = l_endPoint.Address.ToString();

				// Missing trailing fields keep their defaults yet the message can still be ready;
				// a matching "type;name" alone gives port 0 and a player limit of 0.
				string[] words = l_message.Split(';');
				int wc = words.Length;
				
				if ( wc > 0 && words[0] == sm_gameTypeName )
				{
					l_recvMsg.m_isReady = true;
				}
				else
				{
					l_recvMsg.m_isReady = false;
				}

				if ( wc > 1 ) l_recvMsg.m_gameName = words[1];
				if ( wc > 2 && !int.TryParse( words[2], out l_recvMsg.m_connectedPlayers ) ) l_recvMsg.m_isReady = false;
				if ( wc > 3 && !int.TryParse( words[3], out l_recvMsg.m_playerLimit ) )      l_recvMsg.m_isReady = false;
				if ( wc > 4 ) l_recvMsg.m_comment          = words[4];
				if ( wc > 5 && !int.TryParse( words[5], out l_recvMsg.m_serverPort ) )       l_recvMsg.m_isReady = false;
				
				sm_lstReceivedMessages.Add( l_recvMsg );
			}
			
			// Receiving is re-armed only while searching, so EndSearching stops the chain.
			if ( sm_mode == MODE_SEARCH )
			{
				NNUKE_BeginAsyncReceive();
			}
		}
	}
}
