/*
 * Shows the loading screen for a number of frames and then loads the scene named in
 * sm_loadNextSceneName. Awake chooses the delay, and Start sets the screen orientation for the
 * next scene.
 */
using UnityEngine;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Obfuscar;

////////////////////////////////////////////////////////////////////////////////////////////////////////////////
public sealed class scriptLoadingScreenManager : MonoBehaviour 
{
	// statics
	public static int sm_visits = 0;
	
	public static string sm_loadNextSceneName = string.Empty;
	
	////////////////////////////////////////////
	// public
	public Transform m_desktopHelp;
	public int m_framesUntilNextScreen = 3;
	private ScreenOrientation m_screenOrientation = ScreenOrientation.AutoRotation;

	
	////////////////////////////////////////////
	// base methods
	
	private void Awake() 
	{
		m_screenOrientation = Screen.orientation;
		
		// server
		if(scriptWaitScreenManager.sm_mode == scriptWaitScreenManager.MODE_SERVER)
		{
			// Servers load on the first Update; a first visit waits 120 frames and shows the
			// desktop help, and later visits keep the default of 3.
			m_framesUntilNextScreen = 0;
		}
		
		// first run
		else if (sm_visits == 0)
		{
			m_framesUntilNextScreen = 120;
			NGUITools.SetActive(m_desktopHelp.gameObject, 	true);
		}
		sm_visits++;
	}
	
	private void Start()
	{
		if (sm_loadNextSceneName == "sceneInGame")
		{
			// Only local two-player games with the other screen rotated keep the orientation
			// captured in Awake; every other destination allows auto-rotation.
			if (scriptPlayTypeSelectionManager.sm_mode == scriptPlayTypeSelectionManager.MODE_LOCAL_MULTIPLAYER && 
					scriptPlayTypeSelectionManager.sm_localPlayerCount == 2 &&
					scriptPlayTypeSelectionManager.sm_rotateOtherScreen180 == true)
			{
	       		Screen.orientation = m_screenOrientation; // For IOS/Android only
			}
		}
		else
        {
            Screen.orientation = ScreenOrientation.AutoRotation; // For IOS/Android only
	    }
	}
	
	private void Update() 
	{
		m_framesUntilNextScreen--;
		// The load happens on the first Update after the counter drops below zero, which is the
		// fourth Update for a value of 3.
		if (m_framesUntilNextScreen >= 0) return;
		
		Application.LoadLevel(sm_loadNextSceneName);
	}
}
