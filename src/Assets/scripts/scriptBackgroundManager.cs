/*
 * Shows the entry of m_backgrounds at index scriptEditorController.sm_backgroundID and fills the
 * area around the manager with star objects. Each enabled instance is listed in sm_instances so
 * that the static calls reach all of them. Update applies the background again only when the ID
 * has changed and the manager is not paused.
 */
using UnityEngine;
using System.Collections.Generic;

// The background image of the level (scriptEditorController.sm_backgroundID) and the star field,
// one per background camera.
public sealed class scriptBackgroundManager : MonoBehaviour
{
	public static bool sm_backgroundStars = true;
	private static List<scriptBackgroundManager> sm_instances = new List<scriptBackgroundManager>();

	public const int STARS_COUNT = 200;	// at the best GFX quality

	public GameObject[] m_backgrounds = new GameObject[4];
	public Transform m_backgroundCamera = null;
	public Transform m_starPrefab = null;
	public Vector2 m_starsArea = new Vector2(4000f, 3000f);
	public float m_starsZ = 100f;

	private List<Transform> m_stars = new List<Transform>();
	/// <summary>
	/// -1 matches no background, so the first unpaused Update applies one.
	/// </summary>
	private int m_backgroundID = -1;
	private bool m_paused = false;

	void OnEnable()
	{
		sm_instances.Add(this);
	}

	void OnDisable()
	{
		sm_instances.Remove(this);
	}

	void Start()
	{
		CreateStars();
	}

	void Update()
	{
		if (!m_paused && m_backgroundID != scriptEditorController.sm_backgroundID)
		{
			ApplyBackground();
		}
	}

	public void Pause()
	{
		m_paused = true;
	}

	public void UnPause()
	{
		m_paused = false;
	}

	public static void RecreateStars()
	{
		foreach (scriptBackgroundManager bm in sm_instances)
		{
			bm.CreateStars();
		}
	}

	public static void RepositionAll()
	{
		foreach (scriptBackgroundManager bm in sm_instances)
		{
			// Applies the background even while paused, then centres the manager on its camera in
			// x and y and keeps its z.
			bm.ApplyBackground();
			Vector3 pos = bm.transform.position;
			pos.x = bm.m_backgroundCamera.position.x;
			pos.y = bm.m_backgroundCamera.position.y;
			bm.transform.position = pos;
		}
	}

	private void ApplyBackground()
	{
		m_backgroundID = scriptEditorController.sm_backgroundID;
		for (int i = 0; i < m_backgrounds.Length; i++)
		{
			// Every entry but the selected one is hidden, and an ID outside the array hides them
			// all.
			NGUITools.SetActive(m_backgrounds[i], i == m_backgroundID);
		}
	}

	private void CreateStars()
	{
		foreach (Transform star in m_stars)
		{
			Destroy(star.gameObject);
		}
		m_stars.Clear();

		if (!sm_backgroundStars)
		{
			return;
		}

		// The cast truncates, so a multiplier of 0.5 gives 100 stars.
		int count = (int)(STARS_COUNT * scriptSaveGameManager.GetStarsMultiplier());
		for (int i = 0; i < count; i++)
		{
			Transform star = m_starPrefab != null ? (Transform)Instantiate(m_starPrefab, Vector3.zero, Quaternion.identity) : new GameObject().transform;
			// Parenting would adjust the local scale to keep the world scale, so the prefab's own
			// scale is saved here and put back after.
			Vector3 scale = star.localScale;
			star.parent = transform;
			star.localScale = scale;
			star.localPosition = new Vector3(Random.Range(-0.5f, 0.5f) * m_starsArea.x, Random.Range(-0.5f, 0.5f) * m_starsArea.y, m_starsZ);
			star.name = "Star " + i;
			m_stars.Add(star);
		}
	}
}
