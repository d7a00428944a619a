/*
 * Plays sound effects by spawning a prefab instance for each sound and setting up its AudioSource.
 * Each static Play method returns null in lightweight mode. Otherwise it scales the requested
 * volume by the global sm_sfxVolume, and for the impact-style methods also by a magnitude factor,
 * then drops sounds quieter than 0.01. It picks a clip index by magnitude band or by a random
 * third, asks the singleton sm_this to spawn the object, and lets AddAudioSource assign clip,
 * volume, pitch and looping and start playback. Non-looping objects destroy themselves after their
 * clip length, while looping ones stay until the caller removes them; every Play method needs
 * Awake to have set sm_this first.
 */
using UnityEngine;
using System.Collections;

public sealed class scriptSFXManager : MonoBehaviour
{
	/// <summary>
	/// Prefab spawned for each sound while at most one local player is playing; AddAudioSource uses
	/// its AudioSource component directly, so the prefab must carry one.
	/// </summary>
	public Transform		m_prefabAudioSourceSinglePlayer = null;
	/// <summary>
	/// Spawned instead when two or more local players are playing, with the same AudioSource
	/// requirement.
	/// </summary>
	public Transform		m_prefabAudioSourceMultiPlayer = null;

	/// <summary>
	/// Clips are looked up by the SFX_ constants below, so the inspector order must match their
	/// numbers, 0 to 56.
	/// </summary>
	public AudioClip[]			m_sfxTable = null;

	/// <summary>
	/// Singleton set by Awake; the static Play methods spawn their audio objects through it.
	/// </summary>
	public static scriptSFXManager	sm_this = null;
	/// <summary>
	/// Global effects volume factor, multiplied into every requested volume by CalculateVolume.
	/// </summary>
	public static float				sm_sfxVolume = 0.5f;

	/// <summary>
	/// SFX_NONE is -1, which is not a table index; every other ID must have a clip at that position
	/// in m_sfxTable.
	/// </summary>
	public const int				SFX_NONE						= -1;
	public const int				SFX_HEAL						= 0;
	public const int				SFX_FIRE_BIG_ROCKET				= 1;
	public const int				SFX_FIRE_CLUSTER_BOMB			= 2;
	public const int				SFX_FIRE_ELECTRIFIER_1			= 3;

	public const int				SFX_FIRE_ELECTRIFIER_2			= 4;
	public const int				SFX_FIRE_ELECTRIFIER_3			= 5;
	public const int				SFX_FIRE_FLAMER					= 6;
	public const int				SFX_FIRE_IMPULSE_GUN			= 7;
	public const int				SFX_FIRE_MACHINE_GUN			= 8;

	public const int				SFX_FIRE_MEGATHRUST				= 9;
	public const int				SFX_FIRE_MINI_ROCKET			= 10;
	public const int				SFX_COLLISION_1					= 11;
	public const int				SFX_COLLISION_2					= 12;
	public const int				SFX_COLLISION_3					= 13;

	public const int				SFX_COLLISION_4					= 14;
	public const int				SFX_COLLISION_5					= 15;
	public const int				SFX_EXPLOSION_BIG_1				= 16;
	public const int				SFX_EXPLOSION_BIG_2				= 17;
	public const int				SFX_EXPLOSION_BIG_3				= 18;

	public const int				SFX_EXPLOSION_MEDIUM_1			= 19;
	public const int				SFX_EXPLOSION_MEDIUM_2			= 20;
	public const int				SFX_EXPLOSION_MEDIUM_3			= 21;
	public const int				SFX_EXPLOSION_SMALL_1			= 22;
	public const int				SFX_EXPLOSION_SMALL_2			= 23;

	public const int				SFX_EXPLOSION_SMALL_3			= 24;
	public const int				SFX_FIRE_SEEKER_MISSILE			= 25;
	public const int				SFX_WARP_START					= 26;
	public const int				SFX_WARP_END					= 27;
	public const int				SFX_CAMOUFLAGE_START			= 28;

	public const int				SFX_CAMOUFLAGE_END				= 29;
	public const int				SFX_IMPULSE_EXPLOSION_1			= 30;
	public const int				SFX_IMPULSE_EXPLOSION_2			= 31;
	public const int				SFX_IMPULSE_EXPLOSION_3			= 32;
	public const int				SFX_FIRE_MINE					= 33;

	public const int				SFX_FIRE_RUBBER_BALL			= 34;
	public const int				SFX_WEAPON_FAIL					= 35;
	public const int				SFX_THRUST						= 36;
	public const int				SFX_DOCK						= 37;
	public const int				SFX_THRUST_NO_FUEL				= 38;

	public const int				SFX_MACHINE_GUN_HIT_1			= 39;
	public const int				SFX_MACHINE_GUN_HIT_2			= 40;
	public const int				SFX_MACHINE_GUN_HIT_3			= 41;
	public const int				SFX_BALLOON_POP_1				= 42;
	public const int				SFX_BALLOON_POP_2				= 43;

	public const int				SFX_BALLOON_POP_3				= 44;
	public const int				SFX_WATER_SPLASH_1				= 45;
	public const int				SFX_WATER_SPLASH_2				= 46;
	public const int				SFX_WATER_SPLASH_3				= 47;
	public const int				SFX_BOING_1						= 48;

	public const int				SFX_BOING_2						= 49;
	public const int				SFX_BOING_3						= 50;
	public const int				SFX_WARNING_HEALTH_LOW			= 51;
	public const int				SFX_WARNING_FUEL_LOW			= 52;
	public const int				SFX_FIRE_TURRET_GUN				= 53;

	public const int				SFX_RICOCHET_1					= 54;
	public const int				SFX_RICOCHET_2					= 55;
	public const int				SFX_RICOCHET_3					= 56;


	// This is a dummy variable. Do NOT delete this!!
	public static int				NNUKE_sm_dummy;			// DO NOT CHANGE THIS LINE OR THE NAME OF THIS VARIABLE!!

	//------------------------------------------------------------------------
	void Awake()
	{

		// Make sure only one SFX Manager exists
		if (sm_this != null)
		{
			// Another manager is already registered, so this duplicate removes itself at once and
			// skips registration.
			DestroyImmediate(gameObject);
			return;
		}

		// Kept across scene loads so sm_this stays valid in later scenes.
		DontDestroyOnLoad(gameObject);
		sm_this = this;

	}

	//------------------------------------------------------------------------
	[Obfuscar.Obfuscate]
	GameObject CreateNewAudioSource(int sfxID)
	{

		Transform t = null;
		// Zero or one local player uses the single-player prefab; two or more use the multi-player
		// one.
		if (scriptPlayTypeSelectionManager.sm_localPlayerCount <= 1)
		{
			// Spawned at the origin; every caller moves or parents it right after.
			t = (Transform) Instantiate(m_prefabAudioSourceSinglePlayer, new Vector3(0, 0, 0), Quaternion.identity);
		}
		else
		{
			t = (Transform) Instantiate(m_prefabAudioSourceMultiPlayer, new Vector3(0, 0, 0), Quaternion.identity);
		}
			
		// The name carries the sound ID so spawned sound objects can be told apart in the
		// hierarchy.
		t.name = "SFX = " + sfxID;

		return (t.gameObject);
	}

	//------------------------------------------------------------------------
	[Obfuscar.Obfuscate]
	public static void SetVolume(float volume)
	{
		// Only affects sounds started later, as each AudioSource gets its volume once when it
		// starts; NGUI's sound volume is kept in step.
		sm_sfxVolume = volume;
		NGUITools.soundVolume = volume;
	}

	//------------------------------------------------------------------------
	[Obfuscar.Obfuscate]
	public static AudioSource PlayCollision(float magnitude, Vector3 position, float volume = 1.0f, float pitch = 1.0f)
	{

		if (scriptWaitScreenManager.sm_lightweightMode == true) return (null);

		// Magnitude is quartered here and divided by 100 in CalculateVolume, so collisions reach
		// full loudness at 400; e.g. magnitude 200, volume 1 and sm_sfxVolume 0.5 give 0.5 × 0.5 =
		// 0.25.
		volume = CalculateVolume(volume, magnitude / 4);
		if (volume < 0.01f) return (null);

		int		sfxID = SFX_EXPLOSION_SMALL_1;
		// Impacts below 10 stay silent; above that each band of 100 picks the next clip, e.g. 250
		// selects SFX_COLLISION_3 and 400 or more SFX_COLLISION_5.
		if (magnitude < 10) return (null);
		if (magnitude <  100) { sfxID = SFX_COLLISION_1; }
		else if (magnitude <  200) { sfxID = SFX_COLLISION_2; }
		else if (magnitude <  300) { sfxID = SFX_COLLISION_3; }
		else if (magnitude <  400) { sfxID = SFX_COLLISION_4; }
		else { sfxID = SFX_COLLISION_5; }

		GameObject	audioObject = sm_this.CreateNewAudioSource(sfxID);
		audioObject.transform.position = position;

		return (AddAudioSource(audioObject, sfxID, false, volume, pitch));
	}

	//------------------------------------------------------------------------
	[Obfuscar.Obfuscate]
	public static AudioSource PlayWaterSplash(float magnitude, Vector3 position, float volume = 1.0f, float pitch = 1.0f)
	{

		if (scriptWaitScreenManager.sm_lightweightMode == true) return (null);

		// Same scaling as collisions: full volume from magnitude 400.
		volume = CalculateVolume(volume, magnitude / 4);
		if (volume < 0.01f) return (null);

		// A random value in [0,1] picks one of three clips with about equal odds: below 0.333 the
		// second, below 0.666 the third, otherwise the first stays.
		float		randomValue = Random.Range(0.0f, 1.0f);
		int			sfxID = SFX_WATER_SPLASH_1;
		if (randomValue < 0.333f)
		{
			sfxID = SFX_WATER_SPLASH_2;
		}
		else if (randomValue < 0.666f)
		{
			sfxID = SFX_WATER_SPLASH_3;
		}

		GameObject	audioObject = sm_this.CreateNewAudioSource(sfxID);
		audioObject.transform.position = position;

		return (AddAudioSource(audioObject, sfxID, false, volume, pitch));
	}

	//------------------------------------------------------------------------
	[Obfuscar.Obfuscate]
	public static AudioSource PlayRicochet(Vector3 position, float volume = 1.0f, float pitch = 1.0f)
	{

		if (scriptWaitScreenManager.sm_lightweightMode == true) return (null);

		// A fixed magnitude of 100 makes the factor exactly 1, so ricochets are scaled only by the
		// global volume.
		volume = CalculateVolume(volume, 100);
		if (volume < 0.01f) return (null);

		float		randomValue = Random.Range(0.0f, 1.0f);
		int			sfxID = SFX_RICOCHET_1;
		if (randomValue < 0.333f)
		{
			sfxID = SFX_RICOCHET_2;
		}
		else if (randomValue < 0.666f)
		{
			sfxID = SFX_RICOCHET_3;
		}

		GameObject	audioObject = sm_this.CreateNewAudioSource(sfxID);
		audioObject.transform.position = position;

		return (AddAudioSource(audioObject, sfxID, false, volume, pitch));
	}

	//------------------------------------------------------------------------
	[Obfuscar.Obfuscate]
	public static AudioSource PlayBounce(float magnitude, Vector3 position, float volume = 1.0f, float pitch = 1.0f)
	{

		if (scriptWaitScreenManager.sm_lightweightMode == true) return (null);

		// Quartered like collisions, so bounces are at full volume from magnitude 400.
		volume = CalculateVolume(volume, magnitude / 4);
		if (volume < 0.01f) return (null);

		// Same three-way random split as the water splash.
		float		randomValue = Random.Range(0.0f, 1.0f);
		int			sfxID = SFX_BOING_1;
		if (randomValue < 0.333f)
		{
			sfxID = SFX_BOING_2;
		}
		else if (randomValue < 0.666f)
		{
			sfxID = SFX_BOING_3;
		}

		GameObject	audioObject = sm_this.CreateNewAudioSource(sfxID);
		audioObject.transform.position = position;

		return (AddAudioSource(audioObject, sfxID, false, volume, pitch));
	}

	//------------------------------------------------------------------------
	[Obfuscar.Obfuscate]
	public static AudioSource PlayMachineGunHit(float magnitude, Vector3 position, float volume = 1.0f, float pitch = 1.0f)
	{

		if (scriptWaitScreenManager.sm_lightweightMode == true) return (null);

		// Magnitude is used unscaled, so hits reach full volume at 100; e.g. 30 gives 0.3 of the
		// globally scaled volume.
		volume = CalculateVolume(volume, magnitude);
		if (volume < 0.01f) return (null);

		float		randomValue = Random.Range(0.0f, 1.0f);
		int			sfxID = SFX_MACHINE_GUN_HIT_1;
		if (randomValue < 0.333f)
		{
			sfxID = SFX_MACHINE_GUN_HIT_2;
		}
		else if (randomValue < 0.666f)
		{
			sfxID = SFX_MACHINE_GUN_HIT_3;
		}

		GameObject	audioObject = sm_this.CreateNewAudioSource(sfxID);
		audioObject.transform.position = position;

		return (AddAudioSource(audioObject, sfxID, false, volume, pitch));

	}

	//------------------------------------------------------------------------
	[Obfuscar.Obfuscate]
	public static AudioSource PlayExplosion(float magnitude, Vector3 position, float volume = 1.0f, float pitch = 1.0f)
	{

		if (scriptWaitScreenManager.sm_lightweightMode == true) return (null);

		// Loudness is checked before the size bands; full volume from magnitude 100.
		volume = CalculateVolume(volume, magnitude);
		if (volume < 0.01f) return (null);

		float		randomValue = Random.Range(0.0f, 1.0f);
		int			sfxID = SFX_EXPLOSION_SMALL_1;
		// Below 5 nothing plays; under 35 picks a small, under 70 a medium, otherwise a big clip,
		// each one of three by chance; e.g. magnitude 50 with randomValue 0.7 gives
		// SFX_EXPLOSION_MEDIUM_3 at half the scaled volume.
		if (magnitude < 5) return (null);
		else if (magnitude < 35)
		{
			if (randomValue < 0.33f)
			{
				sfxID = SFX_EXPLOSION_SMALL_1;
			}
			else if (randomValue < 0.66f)
			{
				sfxID = SFX_EXPLOSION_SMALL_2;
			}
			else
			{
				sfxID = SFX_EXPLOSION_SMALL_3;
			}
		}
		else if (magnitude < 70)
		{
			if (randomValue < 0.33f)
			{
				sfxID = SFX_EXPLOSION_MEDIUM_1;
			}
			else if (randomValue < 0.66f)
			{
				sfxID = SFX_EXPLOSION_MEDIUM_2;
			}
			else
			{
				sfxID = SFX_EXPLOSION_MEDIUM_3;
			}
		}
		else
		{
			if (randomValue < 0.33f)
			{
				sfxID = SFX_EXPLOSION_BIG_1;
			}
			else if (randomValue < 0.66f)
			{
				sfxID = SFX_EXPLOSION_BIG_2;
			}
			else
			{
				sfxID = SFX_EXPLOSION_BIG_3;
			}
		}

		GameObject	audioObject = sm_this.CreateNewAudioSource(sfxID);
		audioObject.transform.position = position;

		return (AddAudioSource(audioObject, sfxID, false, volume, pitch));

	}

	//------------------------------------------------------------------------
	[Obfuscar.Obfuscate]
	public static AudioSource PlayImpulseExplosion(float magnitude, Vector3 position, float volume = 1.0f, float pitch = 1.0f)
	{

		if (scriptWaitScreenManager.sm_lightweightMode == true) return (null);

		// Magnitude is used unscaled, reaching full volume at 100.
		volume = CalculateVolume(volume, magnitude);
		if (volume < 0.01f) return (null);

		float		randomValue = Random.Range(0.0f, 1.0f);
		int			sfxID = SFX_IMPULSE_EXPLOSION_1;
		// Three-way split at 0.33 and 0.66; the first branch sets the same clip as the default.
		if (randomValue < 0.33f)
		{
			sfxID = SFX_IMPULSE_EXPLOSION_1;
		}
		else if (randomValue < 0.66f)
		{
			sfxID = SFX_IMPULSE_EXPLOSION_2;
		}
		else
		{
			sfxID = SFX_IMPULSE_EXPLOSION_3;
		}

		GameObject	audioObject = sm_this.CreateNewAudioSource(sfxID);
		audioObject.transform.position = position;

		return (AddAudioSource(audioObject, sfxID, false, volume, pitch));

	}

	//------------------------------------------------------------------------
	[Obfuscar.Obfuscate]
	public static AudioSource PlayBalloonPop(Vector3 position, float volume = 1.0f, float pitch = 1.0f)
	{

		if (scriptWaitScreenManager.sm_lightweightMode == true) return (null);

		// No magnitude factor here; only the global volume applies.
		volume = CalculateVolume(volume);
		if (volume < 0.01f) return (null);

		float		randomValue = Random.Range(0.0f, 1.0f);
		int			sfxID = SFX_BALLOON_POP_1;
		if (randomValue < 0.33f)
		{
			sfxID = SFX_BALLOON_POP_1;
		}
		else if (randomValue < 0.66f)
		{
			sfxID = SFX_BALLOON_POP_2;
		}
		else
		{
			sfxID = SFX_BALLOON_POP_3;
		}

		GameObject	audioObject = sm_this.CreateNewAudioSource(sfxID);
		audioObject.transform.position = position;

		return (AddAudioSource(audioObject, sfxID, false, volume, pitch));

	}

	//------------------------------------------------------------------------
	[Obfuscar.Obfuscate]
	public static AudioSource Play(int sfxID, Transform emitter, bool loops = false, float volume = 1.0f, float pitch = 1.0f)
	{

		if (scriptWaitScreenManager.sm_lightweightMode == true) return (null);

		volume = CalculateVolume(volume);
		if (volume < 0.01f) return (null);

		GameObject	audioObject = sm_this.CreateNewAudioSource(sfxID);
		// Parented to the emitter so the sound follows it; the sound object is destroyed along
		// with the emitter, cutting the sound off.
		audioObject.transform.parent = emitter;
		// A zero offset puts the sound exactly on the emitter.
		audioObject.transform.localPosition = new Vector3(0, 0, 0);

		// With loops true the object is never destroyed automatically; the caller keeps the
		// returned AudioSource and must stop or destroy it.
		return (AddAudioSource(audioObject, sfxID, loops, volume, pitch));
	}

	//------------------------------------------------------------------------
	[Obfuscar.Obfuscate]
	public static AudioSource Play(int sfxID, Vector3 position, bool loops = false, float volume = 1.0f, float pitch = 1.0f)
	{

		if (scriptWaitScreenManager.sm_lightweightMode == true) return (null);

		volume = CalculateVolume(volume);
		if (volume < 0.01f) return (null);

		GameObject	audioObject = sm_this.CreateNewAudioSource(sfxID);
		// Fixed world position; the sound does not follow anything.
		audioObject.transform.position = position;

		return (AddAudioSource(audioObject, sfxID, loops, volume, pitch));
	}

	//------------------------------------------------------------------------
	[Obfuscar.Obfuscate]
	static float CalculateVolume(float volume)
	{
		// E.g. volume 0.8 with sm_sfxVolume 0.5 returns 0.4.
		volume *= sm_sfxVolume;
		return (volume);
	}

	//------------------------------------------------------------------------
	[Obfuscar.Obfuscate]
	static float CalculateVolume(float volume, float magnitude)
	{

		volume = CalculateVolume(volume);
		// Turns magnitude into a 0–1 factor by dividing by 100 and capping at 1, e.g. 60 gives 0.6
		// and 250 gives 1; negative magnitudes give a negative result, which the callers' 0.01
		// check drops.
		magnitude /= 100;
		if (magnitude > 1) { magnitude = 1; }
		return (volume * magnitude);

	}

	//------------------------------------------------------------------------
	[Obfuscar.Obfuscate]
	static AudioSource AddAudioSource(GameObject gO, int sfxID, bool loops, float volume, float pitch)
	{

		// sfxID is used directly as an array index, so it must lie within the table.
		AudioClip	clip = sm_this.m_sfxTable[sfxID];

		// The spawned prefab's own AudioSource is reused rather than a new one being added.
		AudioSource source = gO.GetComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume;
		source.pitch = pitch;
		source.loop = loops;
		source.Play();

		// One-shot sounds clean themselves up after the clip's length in seconds.
		if (loops == false) { Destroy(gO, clip.length); }

		// Returned so callers can adjust or stop the sound; the early returns above give null
		// instead.
		return (source);
	}


	// ------------------------------ NNUKE -------------------------------------  DO NOT CHANGE THIS LINE OR THE NAME OF THIS VARIABLE!!
	//
	IEnumerator NNUKE_CodeMatchingFunction(string s)			// DO NOT CHANGE THIS LINE OR THE NAME OF THIS FUNCTION!!
	{

		// Runs the inner coroutine and resumes only after it finishes.
		yield return StartCoroutine(NNUKE_CodeMatchingFunctionCAP(s));		// DO NOT CHANGE THIS LINE OR THE NAME OF THIS FUNCTION!!

	}

	//
	[
		Obfuscar.Obfuscate
	]
	IEnumerator NNUKE_CodeMatchingFunctionCAP(string s)			// DO NOT CHANGE THIS LINE OR THE NAME OF THIS FUNCTION!!
	{

		// Waits one frame before parsing.
		yield return 0;
		string[]	blocks = s.Split('-');
		// Stores the second '-'-separated piece of s as an int; int.Parse throws if there are
		// fewer than two pieces or that piece is not a number.
		NNUKE_sm_dummy = int.Parse(blocks[1]);

	}

	// ------------------------------ NNUKE -------------------------------------  DO NOT CHANGE THIS LINE OR THE NAME OF THIS VARIABLE!!




}
