/*
 * Measures frame rate as the average of the last 32 frame times. It raises each of two
 * low-frame-rate warnings at most once, when the rate stays under that warning's limit for longer
 * than its time limit. One instance survives scene loads and is reachable through sm_this, which
 * HasWarningBeenGiven reads. The first warning also shows an info box that Update removes after
 * m_warningInfoBoxTimerS seconds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public sealed class scriptFSPCounter : MonoBehaviour
{
	private const int MAX_SAMPLES = 32;
	private int m_tickIndex = 0;
	private int m_tickSum = 0;
	private int[] m_tickList = new int[MAX_SAMPLES];
	public float m_fps = 0.0f;

	public float m_warningLimitFPS1 = 20.0f;
	public float m_warningLimitFPS2 = 10.0f;
	public float m_warningLimitS1 = 5.0f;
	public float m_warningLimitS2 = 5.0f;
	private float m_warningLimitCounterS1 = 0.0f;
	private float m_warningLimitCounterS2 = 0.0f;
	public bool m_warningGiven1 = false;
	public bool m_warningGiven2 = false;

	public Transform m_warningInfoBoxPrefab;
	private Transform m_warningInfoBox;
	public float m_warningInfoBoxTimerS = 7.0f;

	public static scriptFSPCounter sm_this = null;

	void Awake()
	{
		// if another instance already exists, cancel
		if (sm_this != null)
		{
			// A second copy is destroyed at once, so only the first instance keeps the flags.
			DestroyImmediate(gameObject);
		}
		else
		{
			DontDestroyOnLoad(gameObject);
			sm_this = this;
		}
	}

	void Start()
	{
		for (int i = 0; i < MAX_SAMPLES; i++)
		{
			m_tickList[i] = 0;
		}
	}

	void Update()
	{
		float deltaTime = Time.deltaTime;
		m_fps = AddSample(deltaTime);

		if (m_warningInfoBox != null)
		{
			m_warningInfoBoxTimerS -= deltaTime;
			if (m_warningInfoBoxTimerS <= 0.0f)
			{
				Destroy(m_warningInfoBox.gameObject);
				m_warningInfoBox = null;
			}
		}

		bool isMainMenu = false;
		// In this scene warnings are held back, but the timer keeps running, so a warning that is
		// still due fires once another scene is active.
		if (SceneManager.GetActiveScene().name == "sceneWaitScreen")
		{
			isMainMenu = true;
		}

		if (m_fps < m_warningLimitFPS1)
		{
			m_warningLimitCounterS1 += deltaTime;
			if (m_warningLimitCounterS1 > m_warningLimitS1)
			{
				if (m_warningGiven1 == false)
				{
					if (!isMainMenu)
					{
						scriptMisc.DebugLog("scriptFPSCounter::Update(): (1) LOW FPS WARNING GIVEN! FPS BELOW " + (int)m_warningLimitFPS1 + ".", true);
						if (m_warningInfoBoxPrefab != null)
						{
							m_warningInfoBox = (Transform)Object.Instantiate(m_warningInfoBoxPrefab, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity);
						}
						m_warningGiven1 = true;
					}
				}
			}
		}
		else
		{
			// Any frame at or above the limit restarts the timer, so only an unbroken low stretch
			// counts.
			m_warningLimitCounterS1 = 0.0f;
		}

		if (m_fps < m_warningLimitFPS2)
		{
			m_warningLimitCounterS2 += deltaTime;
			if (m_warningLimitCounterS2 > m_warningLimitS2)
			{
				if (m_warningGiven2 == false)
				{
					if (!isMainMenu)
					{
						scriptMisc.DebugLog("scriptFPSCounter::Update(): (2) LOW FPS WARNING GIVEN! FPS BELOW " + (int)m_warningLimitFPS2 + ".", true);
						m_warningGiven2 = true;
					}
				}
			}
		}
		else
		{
			m_warningLimitCounterS2 = 0.0f;
		}

	}

	[Obfuscar.Obfuscate]
	public static bool HasWarningBeenGiven(int warningID)
	{
		// 0 selects the first warning and any other value selects the second.
		if (warningID == 0)
		{
			return sm_this.m_warningGiven1;
		}
		return sm_this.m_warningGiven2;
	}

	[Obfuscar.Obfuscate]
	float AddSample(float deltaTime)
	{
		// Convert timer into with 1/8192 precision
		int ticks = (int)(deltaTime * 8192.0f);

		// Update sum
		m_tickSum -= m_tickList[m_tickIndex];		// remove oldest
		m_tickSum += ticks; 						// add newest

		// Store new value
		m_tickList[m_tickIndex++] = ticks;
		if (m_tickIndex >= MAX_SAMPLES)
		{
			m_tickIndex = 0;
		}

		// Calculate fps
		float avgDeltaTime = ((float)m_tickSum) / 8192.0f / MAX_SAMPLES;

		// This floor caps the result at 10000 fps and keeps an all-zero sum from dividing by zero.
		if (avgDeltaTime < 0.0001f)
		{
			avgDeltaTime = 0.0001f;
		}

		float fps = 1.0f / avgDeltaTime;
		return fps;
	}
};
