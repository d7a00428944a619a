/*
 * Forwards a button click to the scriptResultsScreenManager on m_manager, passing this button's
 * m_iD, one of the BUTTON_ constants.
 */
using UnityEngine;

public sealed class scriptResultsScreenButtons : MonoBehaviour
{
	public const int BUTTON_NONE         = -1;
	public const int BUTTON_CONTINUE     = 0;
	public const int BUTTON_POST_TO_FACEBOOK = 1;
	public const int BUTTON_POST_TO_TWITTER = 2;

	public Transform m_manager;
	public int m_iD = BUTTON_NONE;
	
	//-----------------------------------------------------------------------
	void OnClick()
	{
		scriptResultsScreenManager manager = m_manager.GetComponent<scriptResultsScreenManager>();
		manager.ButtonPressed(m_iD);
	}
}
