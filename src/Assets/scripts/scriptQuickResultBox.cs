/*
 * Shows a result box under m_root for a limited time and hides it once a countdown kept in Update
 * reaches zero.
 */
using UnityEngine;

public class scriptQuickResultBox : MonoBehaviour
{
	public Transform m_root;
	public Transform m_labelTitle;
	public Transform m_labelText;
	public float m_showTimeS;
	
	private float m_timerS = 0.0f;

	//-----------------------------------------------------------------------
	void Update()
	{
		if(m_timerS > 0.0f)
		{
			m_timerS -= Time.deltaTime;
			if(m_timerS <= 0.0f)
			{
				NGUITools.SetActive(m_root.gameObject, false);
			}
		}
	}
	
	//-----------------------------------------------------------------------
	public void Show(float time = -1.0f)
	{
		NGUITools.SetActive(m_root.gameObject, true);
		// A non-positive time means the default m_showTimeS; if that is also non-positive, the
		// timer never runs and Update leaves the box shown.
		if(time <= 0.0f)
		{
			m_timerS = m_showTimeS;
		}
		else
		{
			m_timerS = time;
		}
	}
	
	//-----------------------------------------------------------------------
	public void Show(string title, string text, float time = -1.0f)
	{
		UILabel label;
		label = m_labelTitle.GetComponent<UILabel>();
		label.text = title;
		label = m_labelText.GetComponent<UILabel>();
		label.text = text;
		
		Show(time);
	}

	//-----------------------------------------------------------------------
	public bool IsShowing()
	{
		// Reports the countdown only, not whether the object is active.
		if(m_timerS > 0.0f)
			return true;
		else
			return false;
	}
}
