/*
 * Plays one background track at a time through the object's AudioSource, which is kept alive
 * across scene loads. Play records the level track in m_trackID and starts it looping. Override
 * plays a clip once and sets a timer to that clip's length, and Update restarts the recorded track
 * when the timer runs out. Update also copies sm_bgmVolume to the source every frame, so volume
 * changes take effect at once.
 */
using UnityEngine;

// Background music. One instance lives through all scenes; the static calls do nothing without it.
public sealed class scriptBGMManager : MonoBehaviour
{
	public AudioClip[]			m_bgmTable = null;		// 0-3 level music, 4 silent, 5 unused, 6 level start, 7 round end

	public static float			sm_bgmVolume = 0.5f;

	public const int			BGM_SILENT = 4;

	private static scriptBGMManager	sm_this = null;

	private AudioSource			m_audioSource = null;
	private int					m_trackID = BGM_SILENT;	// the level track, resumed after an override
	private float				m_overrideTimerS = 0f;

	//------------------------------------------------------------------------
	void Awake()
	{
		// Any later instance removes its own object, so the first one keeps playing.
		if (sm_this != null)
		{
			DestroyImmediate(gameObject);
			return;
		}

		DontDestroyOnLoad(gameObject);
		sm_this = this;
		m_audioSource = GetComponent<AudioSource>();
	}

	//------------------------------------------------------------------------
	void Update()
	{
		m_audioSource.volume = sm_bgmVolume;

		if (m_overrideTimerS > 0f)
		{
			m_overrideTimerS -= Time.deltaTime;
			if (m_overrideTimerS <= 0f)
			{
				StartTrack(m_trackID, true);
			}
		}
	}

	//------------------------------------------------------------------------
	public static void Play(int trackID)
	{
		// Asking again for the track already recorded does nothing, so it does not restart from
		// the beginning.
		if (sm_this == null || sm_this.m_trackID == trackID) return;

		sm_this.m_trackID = trackID;
		// While a sting is running, the track is only recorded, and Update starts it when the
		// timer ends.
		if (sm_this.m_overrideTimerS <= 0f)
		{
			sm_this.StartTrack(trackID, true);
		}
	}

	//------------------------------------------------------------------------
	// plays a sting once, then the level track again
	public static void Override(int trackID)
	{
		if (sm_this == null || scriptWaitScreenManager.sm_lightweightMode) return;

		sm_this.StartTrack(trackID, false);
		// The timer is the clip's length in seconds, so a 3 s sting hands back to m_trackID, left
		// unchanged here, about 3 s of frames later.
		sm_this.m_overrideTimerS = sm_this.m_bgmTable[trackID].length;
	}

	//------------------------------------------------------------------------
	public static void PauseMusic()
	{
		if (sm_this == null) return;

		// Clearing the timer keeps Update from restarting the music before ResumeMusic is called.
		sm_this.m_overrideTimerS = 0f;
		sm_this.m_audioSource.Stop();
	}

	//------------------------------------------------------------------------
	public static void ResumeMusic()
	{
		if (sm_this == null) return;

		sm_this.StartTrack(sm_this.m_trackID, true);
	}

	//------------------------------------------------------------------------
	void StartTrack(int trackID, bool loop)
	{
		if (trackID == BGM_SILENT || scriptWaitScreenManager.sm_lightweightMode)
		{
			m_audioSource.Stop();
			return;
		}

		m_audioSource.clip = m_bgmTable[trackID];
		m_audioSource.loop = loop;
		m_audioSource.volume = sm_bgmVolume;
		m_audioSource.Play();
	}
}
