// Stand-in for Unity's audio and particles, state only: AudioClip (a name and a length),
// AudioSource (plays a clip for its length, or until stopped when looping), ParticleSystem and the
// legacy ParticleEmitter. Nothing is heard or drawn.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		private float m_length;

		private AudioClip() { }
		// Stand-in: a host makes a clip of the given length in seconds.
		public static AudioClip Create(string name, float length) { return new AudioClip { name = name, m_length = length }; }

		public float length { get { return m_length; } }
	}

	public class AudioSource : Behaviour
	{
		[NonSerialized] private bool m_playing;
		[NonSerialized] private float m_startTime;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }

		// A clip that does not loop stops once its length (at this pitch) has passed since Play.
		public bool isPlaying
		{
			get
			{
				if (clip == null || !loop && pitch != 0f && Time.time - m_startTime >= clip.length / Math.Abs(pitch))
					m_playing = false;
				return m_playing && isActiveAndEnabled;
			}
		}

		public void Play()
		{
			if (clip == null)
				return;
			m_playing = true;
			m_startTime = Time.time;
		}
		public void Stop() { m_playing = false; }
	}

	// Plays from the start (play on awake) and nothing stops it: it plays while its object is active.
	public class ParticleSystem : Component
	{
		public bool enableEmission { get; set; } = true;
		public Color startColor { get; set; } = Color.white;
		public bool isPlaying { get { return gameObject.activeInHierarchy; } }

		/// <summary>
		/// Does nothing in this stub, whereas Unity's Play starts the system emitting.
		/// </summary>
		public void Play() { }
	}

	public class ParticleEmitter : Component
	{
		public float minSize { get; set; }
		public float maxSize { get; set; }
	}
}
