/*
 * Each main menu button carries an ID: IDs 0 to 6 and 11 load a scene, ID 13 opens the feedback
 * window through the menu manager found in Awake, and any other ID does nothing.
 */
using UnityEngine;

using Obfuscar;

////////////////////////////////////////////////////////////////////////////////////////////////////////////////
public sealed class scriptMainMenuButtons : MonoBehaviour 
{
	////////////////////////////////////////////
	// public
	
	public int m_iD;
	private scriptMainMenuManager m_mainMenuManager;
	
	////////////////////////////////////////////	
	// base functions

	void Awake()
	{
		m_mainMenuManager = (scriptMainMenuManager)FindObjectOfType(typeof(scriptMainMenuManager)); 
	}
	
	void OnClick()
	{
		if	(m_iD == 0) 			
		{Application.LoadLevel("scenePlayTypeSelection");}

		if	(m_iD == 1) 			
		{Application.LoadLevel("sceneEditor");}

		if	(m_iD == 2) 			
		{Application.LoadLevel("sceneProfiles");}

		if	(m_iD == 3) 			
		{Application.LoadLevel("sceneInstructions");}

		if	(m_iD == 4) 			
		{Application.LoadLevel("sceneApplicationEnd");}

		if	(m_iD == 5) 			
		{Application.LoadLevel("sceneCredits");}

		if	(m_iD == 6) 			
		{Application.LoadLevel("sceneInAppStore");}
		
		if	(m_iD == 11) 			
		{Application.LoadLevel("sceneSettings");}
		
		if	(m_iD == 13) 			
		{ m_mainMenuManager.OnButtonSendFeedback(); }
	}
}
