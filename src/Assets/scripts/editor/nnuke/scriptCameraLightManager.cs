/*
 * Toggles lights and object visibility around this camera's render. OnPreCull, OnPreRender and
 * OnPostRender bracket each render of this camera. Before culling it turns off the ignored lights,
 * turns on m_showLight and hides every transform in m_hiddenTransforms. After rendering it shows
 * them again. m_myRocketShip is shown last in each pass, so it stays visible even if listed.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class scriptCameraLightManager : MonoBehaviour
{
	public Transform[] m_ignoreLights;
	public Transform m_showLight;
	public List<Transform> m_hiddenTransforms = new List<Transform>();
	public Transform m_myRocketShip = null;

	private void OnPreRender()
	{			
		foreach (Transform transform in m_ignoreLights)
		{
			transform.gameObject.SetActive(false);
		}

		m_showLight.gameObject.SetActive(true);
	}

	private void OnPostRender()
	{		
		foreach (Transform transform in m_hiddenTransforms)
		{
			scriptMisc.SetVisibilityRecursive(transform, true);
		}

		if (m_myRocketShip != null)
		{
			scriptMisc.SetVisibilityRecursive(m_myRocketShip, true);

		}
	}
	
	private void OnPreCull()
	{	
		foreach (Transform transform in m_ignoreLights)
		{
			transform.gameObject.SetActive(false);
		}

		m_showLight.gameObject.SetActive(true);
		
		// We also have to do this check here, because SOME editor objects are configured in their Awake-methods.
		foreach (Transform transform in m_hiddenTransforms)
		{
			if (transform != null)
			{
				scriptMisc.SetVisibilityRecursive(transform, false);
			}
		}

		// Setting i to -1 restarts the scan after each removal, so every destroyed entry is
		// dropped.
		for (int i = 0; i < m_hiddenTransforms.Count; ++i)
		{
			Transform t = m_hiddenTransforms[i];
			if ((t == null) || (t.gameObject == null))
			{
				m_hiddenTransforms.RemoveAt(i);
				i = -1;
			}
		}
		
		if (m_myRocketShip != null)
		{
			scriptMisc.SetVisibilityRecursive(m_myRocketShip, true);
		}
	}
	
	[Obfuscar.Obfuscate]
	public void AddToHiddenList(Transform t)
	{
		// The Contains check keeps each transform in the list only once.
		if (!m_hiddenTransforms.Contains(t))
		{
			m_hiddenTransforms.Add(t);
		}
	}
	
	[Obfuscar.Obfuscate]
	public void RemoveFromHiddenList(Transform t)
	{
		m_hiddenTransforms.Remove(t);
	}
}
