/*
 * In lightweight mode, Start turns off every listed camera and turns on one lightweight camera.
 * Update then runs for about one second of frame time, turns that camera off and stops. The timer
 * also runs outside lightweight mode, and the listed cameras are not turned back on here.
 */
using UnityEngine;
using Obfuscar;

////////////////////////////////////////////////////////////////////////////////////////////////////////////////
public class scriptLightweightModeManager : MonoBehaviour
{
	[SerializeField]
	private GameObject[] m_cameras;
	
	[SerializeField]
	private GameObject m_cameraLightweight;
	
	private bool m_run = true;
	private float m_upTimeS = 0.0f;
	
	////////////////////////////////////////////
	// base methods
	
	private void Start()
	{
		if (scriptWaitScreenManager.sm_lightweightMode == false)
		{return;}

		// lightweight camera
		for (int i = 0; i < m_cameras.Length; i++)
		{m_cameras[i].SetActive(false);}
		m_cameraLightweight.SetActive(true);
	}
	
	private void Update()
	{
		if (!m_run) return;
		
		// a lot of stuff happens during the first second - control
		m_upTimeS += Time.deltaTime;
		if (m_upTimeS > 1.0f)
		{
			m_run = false;
			
			// lightweight camera
			m_cameraLightweight.SetActive(false);			
		}		
	}
}
