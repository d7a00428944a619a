using System;
using System.Linq;
using UnityEngine;
using Xunit;
using SFX = scriptSFXManager;

public class SoundTests : GameTest
{
	static readonly Vector3 At = new Vector3(5f, 6f, 0f);

	/// <summary>
	/// Sources are named "SFX = " followed by the sound ID.
	/// </summary>
	static int Id(AudioSource s) { return int.Parse(s.name.Substring("SFX = ".Length)); }

	// The sound IDs one helper picks over 30 plays.
	static int[] Ids(Func<AudioSource> play) { return Enumerable.Range(0, 30).Select(i => Id(play())).Distinct().OrderBy(i => i).ToArray(); }

	// The persistent managers of the start-up scene, with the effect volume at one half.
	static void Start()
	{
		scriptWaitScreenManager.sm_lightweightMode = false;
		scriptPlayTypeSelectionManager.sm_localPlayerCount = 1;
		StartScenes.Register();
		Engine.LoadScene(StartScenes.START_UP);
		Engine.Step();
		// With volume 0.5, a collision of strength 150 plays at 0.5 × 0.375 = 0.1875 and one of
		// 450 at the full 0.5.
		SFX.SetVolume(0.5f);
	}

	// Each kind of sound picks its clip by strength or at random among its variants, plays it from a
	// new source at the effect volume scaled by strength, and is silent below its threshold, at zero
	// volume and in lightweight mode; one-shot sources go when their clip ends, looping ones stay.
	[Fact]
	public void SoundEffectsPickTheirClipsAndVolumes()
	{
		Start();
		// 9 is below the collision threshold, so nothing plays and no source is made.
		Assert.Null(SFX.PlayCollision(9f, At));
		AudioSource hit = SFX.PlayCollision(150f, At);
		Assert.Equal(new object[] { SFX.SFX_COLLISION_2, SFX.sm_this.m_sfxTable[12], 0.1875f, At }, new object[] { Id(hit), hit.clip, hit.volume, hit.transform.position });
		AudioSource crash = SFX.PlayCollision(450f, At);
		Assert.Equal(new object[] { SFX.SFX_COLLISION_5, 0.5f }, new object[] { Id(crash), crash.volume });

		Assert.Null(SFX.PlayExplosion(4f, At));
		// The stronger the explosion, the lower the IDs: 20 picks 22 to 24, 50 picks 19 to 21, 100
		// picks 16 to 18.
		Assert.Equal(new[] { 22, 23, 24 }, Ids(() => SFX.PlayExplosion(20f, At)));
		Assert.Equal(new[] { 19, 20, 21 }, Ids(() => SFX.PlayExplosion(50f, At)));
		Assert.Equal(new[] { 16, 17, 18 }, Ids(() => SFX.PlayExplosion(100f, At)));
		Assert.Equal(new[] { 30, 31, 32 }, Ids(() => SFX.PlayImpulseExplosion(100f, At)));
		Assert.Equal(new[] { 39, 40, 41 }, Ids(() => SFX.PlayMachineGunHit(100f, At)));
		Assert.Equal(new[] { 42, 43, 44 }, Ids(() => SFX.PlayBalloonPop(At)));
		Assert.Equal(new[] { 45, 46, 47 }, Ids(() => SFX.PlayWaterSplash(400f, At)));
		Assert.Equal(new[] { 48, 49, 50 }, Ids(() => SFX.PlayBounce(400f, At)));
		Assert.Equal(new[] { 54, 55, 56 }, Ids(() => SFX.PlayRicochet(At)));

		Transform ship = new GameObject("Ship").transform;
		ship.position = At;
		AudioSource thrust = SFX.Play(SFX.SFX_THRUST, ship, true);
		// A strength of 0.5 at volume 0.5 gives 0.25.
		AudioSource dock = SFX.Play(SFX.SFX_DOCK, At, false, 0.5f);
		Assert.Equal(new object[] { ship, true, true, 0.5f }, new object[] { thrust.transform.parent, thrust.loop, thrust.isPlaying, thrust.volume });
		Assert.Equal(new object[] { false, 0.25f }, new object[] { dock.loop, dock.volume });
		Engine.RunSeconds(0.6f);
		// Unity's == treats a destroyed object as null, which Assert.Null would not see.
		Assert.True(dock == null);
		Assert.True(thrust != null && thrust.isPlaying);

		scriptWaitScreenManager.sm_lightweightMode = true;
		Assert.Null(SFX.Play(SFX.SFX_DOCK, At));
		Assert.Null(SFX.PlayExplosion(100f, At));
		scriptWaitScreenManager.sm_lightweightMode = false;
		SFX.SetVolume(0f);
		Assert.Null(SFX.Play(SFX.SFX_DOCK, At));
		Assert.Empty(Engine.Exceptions);
	}

	// The music plays a track at the music volume and follows that volume; an override plays once
	// and the track comes back; pausing stops it and resuming plays the track again.
	[Fact]
	public void MusicPlaysOverridesPausesAndResumes()
	{
		scriptBGMManager.sm_bgmVolume = 0.5f;
		Start();
		AudioSource music = GameObject.Find("BGMManager").GetComponent<AudioSource>();
		// A 2 s clip, so the override ends between the 1.9 s and 2.1 s checks below.
		music.GetComponent<scriptBGMManager>().m_bgmTable[7] = AudioClip.Create("bgm7", 2f);
		scriptBGMManager.Play(2);
		Assert.Equal(new object[] { "bgm2", true, true, 0.5f }, new object[] { music.clip.name, music.loop, music.isPlaying, music.volume });
		scriptBGMManager.sm_bgmVolume = 0.3f;
		// The volume is followed frame by frame, so one step is needed before it changes.
		Engine.Step();
		Assert.Equal(0.3f, music.volume);

		scriptBGMManager.Override(7);
		Assert.Equal(new object[] { "bgm7", false }, new object[] { music.clip.name, music.loop });
		Engine.RunSeconds(1.9f);
		Assert.Equal("bgm7", music.clip.name);
		Engine.RunSeconds(0.2f);
		Assert.Equal(new object[] { "bgm2", true, true }, new object[] { music.clip.name, music.loop, music.isPlaying });

		scriptBGMManager.PauseMusic();
		Assert.False(music.isPlaying);
		scriptBGMManager.ResumeMusic();
		Assert.Equal(new object[] { "bgm2", true }, new object[] { music.clip.name, music.isPlaying });
		// BGM_SILENT stops the music rather than playing a track.
		scriptBGMManager.Play(scriptBGMManager.BGM_SILENT);
		Assert.False(music.isPlaying);
		Assert.Empty(Engine.Exceptions);
	}
}
