/*
 * Starts a network server listening on port 25000 when the object starts and shuts networking down
 * when it is destroyed; the connection callbacks do nothing.
 */
using UnityEngine;

public sealed class scriptTestServer : MonoBehaviour
{

	//------------------------------------------------------------------------
	// Use this for initialization
	void Awake()
	{
		
	}

	//------------------------------------------------------------------------
	// Use this for initialization
	void Start()
	{
		// Arguments are a connection limit of 0, port 25000 and no NAT punchthrough.
		Network.InitializeServer(0, 25000, false);
	}
	
	//------------------------------------------------------------------------
	void OnDestroy()
	{
		// A timeout of 0 disconnects at once without waiting to notify peers.
		Network.Disconnect(0);
	}
	
	//------------------------------------------------------------------------
	void OnServerInitialized()
	{
	}

	//------------------------------------------------------------------------
	void OnConnectedToServer()
	{
	}

	//------------------------------------------------------------------------
	void OnDisconnectedFromServer()
	{
	}
}
