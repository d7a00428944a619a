/*
 * Button ID 0 saves the game and returns to the main menu; other IDs do nothing.
 */
using UnityEngine;

public sealed class scriptSettingsButtons : MonoBehaviour
{	
	public int m_iD;
	
	private void OnClick()
	{
		if( m_iD == 0 )
		{
			scriptSaveGameManager.NNUKE_SaveGame( false );
			Application.LoadLevel( "sceneMainMenu" );
		}
	}
}
