/*
 * Scrolls the credits list upward at m_speedMultiplier units per second and wraps it back to its
 * start height after it passes m_endY. The button handlers open external pages in the browser.
 */
using UnityEngine;

public sealed class scriptCreditsManager : MonoBehaviour
{	
	public Transform m_creditsList;
	private float m_startY;
	public float m_endY;
	public float m_speedMultiplier = 1.0f;
	
	void Start()
	{
		m_startY = m_creditsList.localPosition.y;
	}
	
	void Update()
	{	
		m_creditsList.localPosition += new Vector3(0.0f, Time.deltaTime * m_speedMultiplier, 0.0f);
		
		// Wrapping restores the y captured in Start and keeps x and z.
		if(m_creditsList.localPosition.y > m_endY)
		{
			m_creditsList.localPosition = new Vector3(m_creditsList.localPosition.x, m_startY, m_creditsList.localPosition.z);
		}
	}
	
	void OnButtonForum()
	{
		Application.OpenURL("http://forums.toucharcade.com/showthread.php?p=2774908");
	}
	
	void OnButtonHomepage()
	{					
		 Application.OpenURL("http://www.examplestudio.example");
	}
	
    void OnButtonFacebook()
	{					
		 Application.OpenURL("https://www.facebook.com/pages/examplestudio-Ltd/000000000000000");
	}
	
	void OnButtonTwitter()
	{					
		 Application.OpenURL("https://twitter.com/examplestudio");
	}
}
