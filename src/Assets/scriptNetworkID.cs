using UnityEngine;
using Obfuscar;

// Need to attach scripts so i can better analyze bandwidth in real time
public sealed class scriptNetworkID : MonoBehaviour 
{
	public int m_localIndex = -1;
	public string m_networkPlayerToString;

	// Could be used, but maybe it's not so big a deal
	public const int TYPE_PHYSICS_OBJECT 	= 0;
	public const int TYPE_ROCKETSHIP 		= 1;
	public const int TYPE_BULLET			= 2;
	[Obfuscate]
	public bool NNUKE_AreTheSame(scriptNetworkID nID)
	{
		return (nID.m_localIndex==m_localIndex && nID.m_networkPlayerToString == m_networkPlayerToString);
	}

	[Obfuscate]
	public static void NNUKE_GetPlayerAndLocalIDs(Transform t, out string playerID, out int localID)
	{
		scriptNetworkID nID = t.GetComponent<scriptNetworkID>();
		if(nID != null)
		{
			playerID = nID.m_networkPlayerToString;
			localID = nID.m_localIndex;
		}
		else
		{
			// Without the component, the results are "-1" and -1.
			playerID = "-1";
			localID = -1;
		}
	}

	[Obfuscate]
	public static int NNUKE_GetLocalID(Transform t)
	{
		scriptNetworkID nID = t.GetComponent<scriptNetworkID>();
		if(nID != null)
		{
			return nID.m_localIndex;
		}
		return -1;
	}
}
