/*
 * A button with m_iD 0 returns to the main menu; other ids do nothing.
 */
using UnityEngine;

public sealed class scriptCreditsButtons : MonoBehaviour
{
	public int m_iD = 0;
	
	void OnClick()
	{
		if(m_iD == 0)
		{
			Application.LoadLevel("sceneMainMenu");
		}
	}
}
