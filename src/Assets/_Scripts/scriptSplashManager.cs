/*
 * Shows each object in m_objects in turn by fading its NGUI sprites and labels in, holding, and
 * fading out, then loads the main menu. Update runs a three-state machine in m_mode (fade in,
 * wait, fade out) driven by m_timer and moves to the next object after each fade-out. Start first
 * hides every object and loads saved settings.
 */
using UnityEngine;

public class scriptSplashManager : MonoBehaviour
{

	public bool				m_skipSplash = false;
	public Transform[]		m_objects;
	int						m_objectID;
	float					m_mode;
	float					m_timer;

	public float			m_timeFadeInS = 1.0f;
	public float			m_timeWaitS = 3.0f;
	public float			m_timeFadeOutS = 1.0f;

	//------------------------------------------------------------------------
	void Start()
	{

		foreach (Transform t in m_objects)
		{
			SetAlpha(t, 0);
		}

		// Load saved data
		scriptSaveGameManager.NNUKE_LoadGame();
		scriptSaveGameManager.NNUKE_UpdateResolution();

		Application.targetFrameRate = 60;

	}

	//------------------------------------------------------------------------
	void Update()
	{

		if (m_skipSplash == true) { Application.LoadLevel("sceneMainMenu"); }

		m_timer += Time.deltaTime;

		if (m_mode == 0)
		{
			// E.g. with a 1 s fade-in, 0.25 s elapsed gives alpha 0.25; once it passes 1 the wait
			// state begins.
			float			alpha = m_timer / m_timeFadeInS;
			if (alpha > 1)
			{
				alpha = 1;
				m_mode++;
				m_timer = 0;
			}

			SetAlpha(m_objects[m_objectID], alpha);
		}
		else if (m_mode == 1)
		{
			if (m_timer > m_timeWaitS)
			{
				m_mode++;
				m_timer = 0;
			}
		}
		else if (m_mode == 2)
		{
			float			alpha = m_timer / m_timeFadeOutS;
			// The index is kept before the increment so the final fade-out frame sets alpha 0 on
			// the object that just finished, not on the next one.
			int				iD = m_objectID;
			if (alpha > 1)
			{
				alpha = 1;
				m_mode = 0;
				m_objectID++;
				m_timer = 0;
			}
			SetAlpha(m_objects[iD], 1.0f - alpha);

			// After the last object's fade-out the main menu loads.
			if ((m_mode == 0) &&
				(m_objectID >= m_objects.Length))
			{
				Application.LoadLevel("sceneMainMenu");
			}
		}

	}

	//------------------------------------------------------------------------
	[
		Obfuscar.Obfuscate
	]
	void SetAlpha(Transform rootT, float alpha)
	{

		// Alpha is applied to every sprite and label under the root, including nested children.
		UISprite[]			sprites = rootT.GetComponentsInChildren<UISprite>();
		foreach (UISprite s in sprites)
		{
			s.alpha = alpha;
		}

		UILabel[]			labels = rootT.GetComponentsInChildren<UILabel>();
		foreach (UILabel l in labels)
		{
			l.alpha = alpha;
		}

	}

}
