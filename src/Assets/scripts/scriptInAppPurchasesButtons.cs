using UnityEngine;

public sealed class scriptInAppPurchasesButtons : MonoBehaviour 
{
	public int m_iD = 0; // 0 = Back

	/// <summary>
	/// Handles a click on the button.
	/// </summary>
	void OnClick()
	{
		// Only ID 0 is handled; any other ID does nothing when clicked.
		if ( m_iD == 0 )
		{
			Application.LoadLevel( "sceneMainMenu" );
		}
	}
}
