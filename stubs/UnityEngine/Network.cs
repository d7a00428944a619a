// Stand-in for Unity's legacy networking (Network, NetworkView, NetworkPlayer, NetworkViewID,
// MasterServer, HostData and their enums) with one peer per process: no remote peer exists, so
// this process can be the server, RPCs meant for it run at once, a connection attempt fails on a
// later frame, and the master server only knows the host registered in this process.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum RPCMode
	{
		Server = 0,
		Others = 1,
		OthersBuffered = 5,
		All = 2,
		AllBuffered = 6,
	}

	public enum NetworkConnectionError
	{
		NoError = 0,
		RSAPublicKeyMismatch = 21,
		InvalidPassword = 23,
		ConnectionFailed = 15,
		TooManyConnectedPlayers = 18,
		ConnectionBanned = 17,
		AlreadyConnectedToServer = 16,
		AlreadyConnectedToAnotherServer = -1,
		CreateSocketOrThreadFailure = -2,
		IncorrectParameters = -3,
		EmptyConnectTarget = -4,
		InternalDirectConnectFailed = -5,
		NATTargetNotConnected = 69,
		NATTargetConnectionLost = 71,
		NATPunchthroughFailed = 73,
	}

	public enum NetworkDisconnection
	{
		LostConnection = 20,
		Disconnected = 19,
	}

	public enum ConnectionTesterStatus
	{
		Error = -2,
		Undetermined = -1,
		PublicIPIsConnectable = 2,
		PublicIPPortBlocked = 3,
		PublicIPNoServerStarted = 4,
		LimitedNATPunchthroughPortRestricted = 5,
		LimitedNATPunchthroughSymmetric = 6,
		NATpunchthroughFullCone = 7,
		NATpunchthroughAddressRestrictedCone = 8,
	}

	public struct NetworkPlayer
	{
		internal int m_index;
		internal NetworkPlayer(int index) { m_index = index; }

		public string ipAddress { get { return "127.0.0.1"; } }
		// No NAT facilitator is reachable: the address others see is this machine's own.
		public string externalIP { get { return "127.0.0.1"; } }

		public override string ToString() { return m_index.ToString(); }
		public override bool Equals(object other) { return other is NetworkPlayer p && p.m_index == m_index; }
		public override int GetHashCode() { return m_index; }
	}

	public struct NetworkViewID
	{
		internal int m_id;
		internal NetworkViewID(int id) { m_id = id; }

		public static NetworkViewID unassigned { get { return new NetworkViewID(0); } }

		public override string ToString() { return m_id == 0 ? "SceneID: 0 Level Prefix: 0" : "AllocatedID: " + m_id; }
		public override bool Equals(object other) { return other is NetworkViewID v && v.m_id == m_id; }
		public override int GetHashCode() { return m_id; }
		public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.m_id == b.m_id; }
		public static bool operator !=(NetworkViewID a, NetworkViewID b) { return a.m_id != b.m_id; }
	}

	public sealed class HostData
	{
		public string gameType;
		public string gameName;
		public string comment;
		public int connectedPlayers;
		public int playerLimit;
		public string[] ip;
		public int port;
		public bool useNat;

		internal HostData Copy()
		{
			HostData h = (HostData)MemberwiseClone();
			h.ip = ip == null ? null : (string[])ip.Clone();
			return h;
		}
	}

	public static class Network
	{
		private static bool s_isServer, s_connecting;
		private static int s_connectFrame, s_port, s_nextViewID, s_testFrame = -1;
		internal static bool s_useNat;

		// Stand-in-only: where the connection attempts went ("ip:port"), for the host to check.
		public static readonly List<string> ConnectAttempts = new List<string>();

		static Network()
		{
			Engine.AddResetHook(Reset);
			Engine.AddFrameHook(FailPendingConnect);
		}

		private static void Reset()
		{
			s_isServer = s_connecting = s_useNat = false;
			s_port = s_nextViewID = 0;
			s_testFrame = -1;
			ConnectAttempts.Clear();
			maxConnections = 0;
			natFacilitatorIP = "";
			natFacilitatorPort = 50005;
		}

		// No server is reachable from this process: an attempt fails on the frame after it started.
		private static void FailPendingConnect()
		{
			if (!s_connecting || Time.frameCount <= s_connectFrame)
				return;
			s_connecting = false;
			Engine.Broadcast("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
		}

		public static NetworkPlayer player { get { return new NetworkPlayer(0); } }
		public static bool isServer { get { return s_isServer; } }
		// This process never completes a connection to a server.
		public static bool isClient { get { return false; } }
		public static NetworkPlayer[] connections { get { return new NetworkPlayer[0]; } }
		public static int maxConnections { get; set; }
		internal static int port { get { return s_port; } }
		internal static bool connected { get { return s_isServer || isClient; } }
		public static string natFacilitatorIP { get; set; } = "";
		public static int natFacilitatorPort { get; set; } = 50005;

		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			s_isServer = true;
			s_connecting = false;
			maxConnections = connections;
			s_port = listenPort;
			s_useNat = useNat;
			Engine.Broadcast("OnServerInitialized");
			return NetworkConnectionError.NoError;
		}

		public static NetworkConnectionError Connect(string IP, int remotePort)
		{
			if (string.IsNullOrEmpty(IP))
				return NetworkConnectionError.EmptyConnectTarget;
			ConnectAttempts.Add(IP + ":" + remotePort);
			s_connecting = true;
			s_connectFrame = Time.frameCount;
			return NetworkConnectionError.NoError;
		}

		public static NetworkConnectionError Connect(HostData hostData)
		{
			if (hostData == null || hostData.ip == null || hostData.ip.Length == 0)
				return NetworkConnectionError.EmptyConnectTarget;
			return Connect(hostData.ip[0], hostData.port);
		}

		public static void Disconnect() { Disconnect(200); }

		// Ends the server state; as in Unity, the server gets OnDisconnectedFromServer too.
		public static void Disconnect(int timeout)
		{
			s_connecting = false;
			if (!connected)
				return;
			s_isServer = false;
			MasterServer.UnregisterHost();
			Engine.Broadcast("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
		}

		public static NetworkViewID AllocateViewID() { return new NetworkViewID(++s_nextViewID); }

		public static void Destroy(GameObject gameObject) { Object.Destroy(gameObject); }
		public static void DestroyPlayerObjects(NetworkPlayer playerID) { }
		public static void RemoveRPCs(NetworkPlayer playerID) { }
		public static void RemoveRPCsInGroup(int group) { }

		// A test runs on: it is undetermined on the frame it starts (or is forced to start again), then,
		// as no NAT facilitator or connection tester is reachable from here, it ends in an error.
		public static ConnectionTesterStatus TestConnection() { return TestConnection(false); }
		public static ConnectionTesterStatus TestConnection(bool forceTest)
		{
			if (forceTest || s_testFrame < 0)
				s_testFrame = Time.frameCount;
			return Time.frameCount == s_testFrame ? ConnectionTesterStatus.Undetermined : ConnectionTesterStatus.Error;
		}
		public static ConnectionTesterStatus TestConnectionNAT() { return TestConnection(false); }
	}

	public class NetworkView : Behaviour
	{
		private NetworkViewID m_viewID;
		private static readonly Dictionary<(Type, string, int), MethodInfo> s_rpcs = new Dictionary<(Type, string, int), MethodInfo>();

		public NetworkViewID viewID { get { return m_viewID; } set { m_viewID = value; } }
		// With one peer every view (allocated here or never assigned) belongs to this process.
		public bool isMine { get { return true; } }

		public static NetworkView Find(NetworkViewID viewID)
		{
			if (viewID == NetworkViewID.unassigned)
				return null;
			foreach (NetworkView v in (NetworkView[])Engine.FindObjects(typeof(NetworkView), true))
				if (v.m_viewID == viewID)
					return v;
			return null;
		}

		// All/AllBuffered run here at once, Server too when this peer is the server; others reach nobody.
		public void RPC(string name, RPCMode mode, params object[] args)
		{
			if (!Network.connected)
			{
				Debug.LogError("Can't send RPC function since no connection was started.");
				return;
			}
			if (mode == RPCMode.All || mode == RPCMode.AllBuffered || mode == RPCMode.Server && Network.isServer)
				Invoke(name, args ?? new object[0]);
		}

		// The target is another peer, and none exists here.
		public void RPC(string name, NetworkPlayer target, params object[] args)
		{
			if (!Network.connected)
				Debug.LogError("Can't send RPC function since no connection was started.");
		}

		private void Invoke(string name, object[] args)
		{
			bool found = false;
			foreach (Component c in m_gameObject.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_destroyed)
					continue;
				MethodInfo m = FindRPC(mb.GetType(), name, args.Length);
				if (m == null)
					continue;
				found = true;
				if (Engine.Invoke(m, mb, args) is IEnumerator e)
					Engine.StartCoroutine(mb, e);
			}
			if (!found)
				Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to'" + m_gameObject.name + "'");
		}

		private static MethodInfo FindRPC(Type type, string name, int argCount)
		{
			MethodInfo found;
			if (s_rpcs.TryGetValue((type, name, argCount), out found))
				return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == argCount && m.IsDefined(typeof(RPCAttribute), false))
					{
						found = m;
						break;
					}
			return s_rpcs[(type, name, argCount)] = found;
		}
	}

	// The game's master server is not rebuilt: it knows the host this process registered.
	public static class MasterServer
	{
		private static HostData s_registered;
		private static HostData[] s_hostList = new HostData[0];

		public static string ipAddress { get; set; } = "";
		public static int port { get; set; } = 23466;

		static MasterServer() { Engine.AddResetHook(Reset); }

		private static void Reset()
		{
			s_registered = null;
			s_hostList = new HostData[0];
			ipAddress = "";
			port = 23466;
		}

		public static void RegisterHost(string gameTypeName, string gameName, string comment)
		{
			if (!Network.isServer)
			{
				Debug.LogError("It's not possible to register a host until it is running.");
				return;
			}
			s_registered = new HostData
			{
				gameType = gameTypeName,
				gameName = gameName,
				comment = comment,
				connectedPlayers = Network.connections.Length + 1,
				playerLimit = Network.maxConnections + 1,
				ip = new[] { "127.0.0.1" },
				port = Network.port,
				useNat = Network.s_useNat,
			};
		}

		public static void UnregisterHost() { s_registered = null; }

		public static void RequestHostList(string gameTypeName)
		{
			s_hostList = s_registered != null && s_registered.gameType == gameTypeName
				? new[] { s_registered.Copy() } : new HostData[0];
		}

		public static HostData[] PollHostList() { return (HostData[])s_hostList.Clone(); }
		public static void ClearHostList() { s_hostList = new HostData[0]; }
	}
}
