using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using P = scriptPlayerProfiles;
using S = scriptSaveGameManager;

public class SaveGameTests : GameTest
{
	// Every value NNUKE_SaveGame writes, set from k (0 and 1 give a different value everywhere).
	static void SetAll(int k)
	{
		bool b = k == 1;
		// With k = 1 the effect volume is 0.6, which the load test expects back in
		// NGUITools.soundVolume.
		scriptSFXManager.SetVolume(0.1f + k * 0.5f);
		scriptBGMManager.sm_bgmVolume = 0.2f + k * 0.5f;
		// 0.8 for k = 1 is read back as the best quality level; 0.3 for k = 0 is not.
		S.sm_gfxQuality = 0.3f + k * 0.5f;
		scriptPlayTypeSelectionManager.sm_rotateOtherScreen180 = scriptBackgroundManager.sm_backgroundStars = b;
		S.sm_showNetStatus = S.sm_showPlayersNames = S.sm_halfResolution = S.sm_vsync = S.sm_overscan = S.sm_forceUseNAT = b;
		S.sm_acceptConnectionsOnlyFromMyCountry = S.sm_acceptConnectionsOnlyFromMyOS = b;
		S.sm_sharedOnFacebook = k;
		S.sm_sharedOnTwitter = 2 * k;
		for (int i = 0; i < P.MAX_LEVELS; i++)
		{
			P.sm_levels[i] = "level;" + k + ";" + i;
			P.sm_levelNames[i] = "NAME " + k + i;
		}
		for (int p = 0; p < P.MAX_PROFILES; p++)
		{
			P.sm_names[p] = "PILOT " + k + p;
			int n = 0;
			foreach (int[] a in new[] { P.sm_deaths, P.sm_suicides, P.sm_kills, P.sm_matchesPlayed, P.sm_currentGun1, P.sm_currentGun2 })
				a[p] = 100 * k + 10 * n++ + p;
			P.sm_currentRocketShipType[p] = (k + p) % 4;
			// Profile 0 gets (1 + 0) % 2 = 1 with k = 1, which the load test reads back as Left.
			P.sm_handedness[p] = (P.Handedness)((k + p) % 2);
			// With k = 0 the colors are just 0 to 4, so profile 4 reads back as 0x102034 only if
			// its color was loaded.
			P.sm_colors[p] = scriptMisc.IntToColor(0x102030 * k + p);
			P.sm_playTimeS[p] = 1000 * k + p + 0.5f;
			P.sm_showInFlightHUD[p] = (k + p) % 2 == 0;
			for (int j = 0; j < 14; j++)
			{
				P.sm_accumGunWieldTimeS[p, j] = 50 * k + p + j + 0.25f;
				P.sm_accumGunFired[p, j] = 50 * k + p + j;
			}
			for (int j = 0; j < 4; j++)
				P.sm_accumRocketShipUsageTimeS[p, j] = 50 * k + p + j + 0.75f;
		}
		for (int i = 0; i < 4; i++)
			P.sm_selectedPlayerProfile[i] = (k + i) % 5;
		for (int i = 0; i < S.sm_myMatchMakingServerList.Length; i++)
			S.sm_myMatchMakingServerList[i] = "127.0." + k + "." + i;
		for (int i = 0; i < S.sm_myDirectConnectServerList.Length; i++)
			S.sm_myDirectConnectServerList[i] = "127.1." + k + "." + i;
		scriptServerScreenHostAGameManager.sm_matchName = "MATCH " + k;
		scriptNetworkManager.NNUKE_sm_serverPort = 25000 + k;
		scriptMatchData.sm_timeLimitM = 3 + k;
		scriptMatchData.sm_scoreTarget = 5 + k;
		scriptMatchData.sm_maxPlayers = 4 + k;
		scriptMatchData.sm_pickUps = scriptMatchData.sm_teams = b;
	}

	/// <summary>
	/// Sorted, so that comparing two saves does not depend on the order the keys are written in.
	/// </summary>
	string[] SavedLines() { return File.ReadAllLines(PlayerPrefs.FilePath).OrderBy(l => l).ToArray(); }

	// Everything the game saves (settings, profiles with their statistics, levels, server lists,
	// match settings) is read back by the next start from the PlayerPrefs file: saving again then
	// writes the same file.
	[Fact]
	public void SavedGameIsReadBackInAFreshStart()
	{
		SetAll(1);
		S.NNUKE_SaveGame(true);
		string[] saved = SavedLines();
		// Every value in memory now differs from the save, so a key the load skips shows as a k =
		// 0 value.
		SetAll(0);
		// Drops the prefs held in memory so that the load reads the file itself.
		PlayerPrefs.Reload();

		S.NNUKE_LoadGame();
		Assert.Equal("PILOT 12", P.sm_names[2]);
		Assert.Equal(P.Handedness.Left, P.sm_handedness[0]);
		Assert.Equal(0x102030 + 4, scriptMisc.ColorToInt(P.sm_colors[4]));
		Assert.Equal(0.6f, NGUITools.soundVolume);
		Assert.Equal(S.GFX_QUALITY_BEST, QualitySettings.GetQualityLevel());
		Assert.Equal(1, QualitySettings.vSyncCount);
		Assert.Equal("127.0.1.2", scriptNetworkManager.sm_personalMatchMakingServers[2].m_mmsIP);
		S.NNUKE_SaveGame(true);
		Assert.Equal(saved, SavedLines());
	}

	// A save whose statistics were edited (the checksum no longer matches) keeps its settings but
	// resets the profiles and home-made levels; a save of another game (or with no game ID, as on
	// a first run), even with its checksum intact, is wiped: the default profile is made and the
	// settings applied.
	[Fact]
	public void WrongChecksumResetsProfilesAndFirstRunStartsClean()
	{
		SetAll(1);
		S.NNUKE_SaveGame(false);
		// Changes a statistic after the checksum was written, so the two no longer match.
		PlayerPrefs.SetInt("kills-3", 5);
		PlayerPrefs.Save();
		SetAll(0);
		PlayerPrefs.Reload();
		S.NNUKE_LoadGame();
		Assert.Equal(0.6f, scriptSFXManager.sm_sfxVolume);
		Assert.StartsWith("PLAYER ", P.sm_names[0]);
		Assert.Equal(new[] { "", "", "", "" }, P.sm_names.Skip(1));
		Assert.Equal(new[] { 0, 0, 0, 0, 0 }, P.sm_kills);
		Assert.All(P.sm_levels, l => Assert.Equal("", l));

		S.NNUKE_SaveGame(false);
		// The checksum stays intact; only the game ID differs.
		PlayerPrefs.SetString("gameID", "Otherspace");
		PlayerPrefs.Save();
		PlayerPrefs.Reload();
		SetAll(0);
		S.NNUKE_LoadGame();
		Assert.False(PlayerPrefs.HasKey("sfxVolume"));
		Assert.False(PlayerPrefs.HasKey("name-0"));
		// 0.1 is the k = 0 volume left in memory: the wiped save had nothing to overwrite it with.
		Assert.Equal(0.1f, scriptSFXManager.sm_sfxVolume);
		Assert.StartsWith("PLAYER ", P.sm_names[0]);
		Assert.Equal(0, QualitySettings.vSyncCount);
	}
}
