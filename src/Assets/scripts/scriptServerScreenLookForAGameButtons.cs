/*
 * Forwards an NGUI click on this button to the manager on m_manager, passing this button's m_iD,
 * which is one of the BUTTON_ constants.
 */
using UnityEngine;

public sealed class scriptServerScreenLookForAGameButtons : MonoBehaviour
{
	public const int BUTTON_NONE = -1;
	public const int BUTTON_BACK = 0;
	public const int BUTTON_NEXT_MODE = 1;
	public const int BUTTON_PREV_MODE = 2;
	public const int BUTTON_JOIN = 3;
	
	public Transform m_manager;
	public int m_iD = BUTTON_NONE;
	
	private void OnClick()
	{			
		scriptServerScreenLookForAGameManager manager = m_manager.GetComponent<scriptServerScreenLookForAGameManager>();
		manager.ButtonPressed( m_iD );
	}
}
