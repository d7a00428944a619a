/*
 * Holds the game's global settings and player data in static fields and writes them to and reads
 * them from Unity PlayerPrefs. Awake keeps a single instance alive across scene loads and records
 * the starting screen size; every other member is static and works without that instance.
 * NNUKE_SaveGame writes settings, levels, profiles, server lists and, when asked, the match setup,
 * then stores a checksum computed from the profile keys it just wrote. NNUKE_LoadGame recomputes
 * that checksum to decide whether a valid save exists, reads everything back, applies volume,
 * graphics quality and vsync, and rebuilds profiles when no valid save was found. Graphics quality
 * is a float from 0 to 1, bucketed into five levels that drive the other quality getters.
 */
using UnityEngine;
using System.Collections;

public sealed class scriptSaveGameManager : MonoBehaviour
{
	// Variables
	public static int sm_systemMatchMakingServerCount = 0;

	// Use this for initialization
	void Awake()
	{
		if (sm_this != null) { DestroyImmediate (gameObject); return; } // This would end up creating a second, unwanted instance of the GameManager.
		DontDestroyOnLoad (gameObject); // When loading new levels, do not destroy the game objects; they are supposed to survive from level to level and maintain their initial state...

		// Set only after the duplicate check, so a second copy that destroys itself never replaces
		// the surviving instance.
		sm_this = this;

		// Captured once, before any half-resolution switch, so NNUKE_UpdateResolution can always
		// halve from, or go back to, the full starting size.
		sm_originalScreenDX = Screen.width;
		sm_originalScreenDY = Screen.height;

		// Overrides the false field default; NNUKE_LoadGame later replaces it only if a "VSync"
		// key was saved.
		sm_vsync = true;
	}

	// Use this for initialization
	void Start()
	{
	}

	public static scriptSaveGameManager sm_this = null;

	public static bool sm_showNetStatus = true;
	public static bool sm_showPlayersNames = true;
	public static bool sm_halfResolution = false;
	public static bool sm_vsync = false;
	public static bool sm_overscan = false;
	public static bool sm_forceUseNAT = false;

	public static int sm_originalScreenDX = 0;
	public static int sm_originalScreenDY = 0;

	public static int sm_sharedOnFacebook = 0;
	public static int sm_sharedOnTwitter = 0;

	public static bool sm_acceptConnectionsOnlyFromMyCountry = false;
	public static bool sm_acceptConnectionsOnlyFromMyOS = false;

	/// <summary>
	/// Continuous value from 0 to 1. The default 0.70 falls below 0.76, so GetGFXQuality maps it to
	/// HIGH (3).
	/// </summary>
	public static float sm_gfxQuality = 0.70f;
	/// <summary>
	/// These level numbers double as indices into GFX_QUALITY_STRINGS and GFX_STAR_MULTIPLIERS and
	/// are passed to QualitySettings.SetQualityLevel, so the order of those arrays must match them.
	/// </summary>
	public static int GFX_QUALITY_LOWEST = 0;
	public static int GFX_QUALITY_LOW = 1;
	public static int GFX_QUALITY_MEDIUM = 2;
	public static int GFX_QUALITY_HIGH = 3;
	public static int GFX_QUALITY_BEST = 4;

	public static int GFX_QUALITY_LEVELS = 5;

	public static readonly string[] GFX_QUALITY_STRINGS = new string[] { "LOWEST", "LOW", "MEDIUM", "HIGH", "BEST" };

	public static readonly float[] GFX_STAR_MULTIPLIERS = new float[] { 0.0f, 0.15f, 0.3f, 0.6f, 1.0f };

	[Obfuscar.Obfuscate]
	public static int GetMaterialQualityLevel()
	{
		// Maps HIGH and BEST to 0, LOW and MEDIUM to 1, and LOWEST to 2, so a smaller result means
		// better quality.
		int gfxLevel = GetGFXQuality ();

		if (gfxLevel >= GFX_QUALITY_HIGH)
		{
			// Good
			return 0;
		}
		else if (gfxLevel >= GFX_QUALITY_LOW)
		{
			// Med
			return 1;
		}
		else
		{
			// Low
			return 2;
		}
	}

	[Obfuscar.Obfuscate]
	public static int GetLevelItemQualityLevel()
	{
		// Uses the same three-way mapping as GetMaterialQualityLevel, kept as a separate getter.
		int gfxLevel = GetGFXQuality ();

		if (gfxLevel >= GFX_QUALITY_HIGH)
		{
			// Full
			return 0;
		}
		else if (gfxLevel >= GFX_QUALITY_LOW)
		{
			// Med
			return 1;
		}
		else
		{
			// Low
			return 2;
		}
	}

	[Obfuscar.Obfuscate]
	public static int GetGFXQuality()
	{
		// Buckets are upper-exclusive: 0.25 gives LOW, 0.26 gives MEDIUM, and any value of 0.76 or
		// more, including anything above 1, gives BEST. A negative value gives LOWEST.
		if (sm_gfxQuality < 0.01f) return GFX_QUALITY_LOWEST;
		else if (sm_gfxQuality < 0.26f) return GFX_QUALITY_LOW;
		else if (sm_gfxQuality < 0.51f) return GFX_QUALITY_MEDIUM;
		else if (sm_gfxQuality < 0.76f) return GFX_QUALITY_HIGH;
		else return GFX_QUALITY_BEST;
	}

	[Obfuscar.Obfuscate]
	public static void SetGFXQuality(float q)
	{
		sm_gfxQuality = q;
		// Applies the bucketed level, not the raw float, so values in the same bucket (for example
		// 0.55 and 0.70) select the same Unity quality level.
		QualitySettings.SetQualityLevel( GetGFXQuality() );
	}

	[Obfuscar.Obfuscate]
	public static float GetStarsMultiplier()
	{
		// Indexed by level, so MEDIUM (2) yields 0.3 and LOWEST yields 0.
		return GFX_STAR_MULTIPLIERS[ GetGFXQuality() ];
	}

	[Obfuscar.Obfuscate]
	public static float GetAddRubbleMultiplier()
	{
		// Only the two top levels add rubble: HIGH gives half and BEST gives full. LOWEST, LOW and
		// MEDIUM all fall through to 0.
		int gfxLevel = GetGFXQuality ();

		if (gfxLevel == GFX_QUALITY_HIGH)
		{
			return 0.5f;
		}
		else if (gfxLevel == GFX_QUALITY_BEST)
		{
			return 1.0f;
		}

		return 0.0f;
	}

	[Obfuscar.Obfuscate]
	public static string GetGFXQualityString()
	{
		return GFX_QUALITY_STRINGS [GetGFXQuality ()];
	}

	[Obfuscar.Obfuscate]
	public static void NNUKE_UpdateResolution()
	{
		// Starts from the size recorded in Awake rather than the current screen, so switching half
		// resolution off restores the full size.
		int screenDX = sm_originalScreenDX;
		int screenDY = sm_originalScreenDY;

		if( sm_halfResolution )
		{
			// Right shift halves with rounding down, for example 1920x1080 becomes 960x540 and an
			// odd width of 1365 becomes 682.
			screenDX = screenDX >> 1;
			screenDY = screenDY >> 1;
		}
			
		// Calls SetResolution only when the size differs, keeping the current fullscreen state.
		if( Screen.width != screenDX || Screen.height != screenDY )
		{
			Screen.SetResolution (screenDX, screenDY, Screen.fullScreen);
		}
	}

	[Obfuscar.Obfuscate]
	public static void NNUKE_SaveGame(bool saveMatchData = false)
	{
		// Meta
		PlayerPrefs.SetString("gameID","Multispace");
		// "gameID" is the marker NNUKE_LoadGame checks; if it does not match, all stored keys are
		// wiped on load.
		PlayerPrefs.SetInt("version",100);

		// SFX
		PlayerPrefs.SetFloat("sfxVolume",scriptSFXManager.sm_sfxVolume);
		PlayerPrefs.SetFloat("bgmVolume",scriptBGMManager.sm_bgmVolume);

		// Misc
		PlayerPrefs.SetFloat("gfxQuality",sm_gfxQuality);
		// Booleans are stored as ints through scriptMisc.BoolToInt and read back with IntToBool.
		PlayerPrefs.SetInt("1On1TabletMode",scriptMisc.BoolToInt(scriptPlayTypeSelectionManager.sm_rotateOtherScreen180));
		PlayerPrefs.SetInt("BackgroundStars",scriptMisc.BoolToInt(scriptBackgroundManager.sm_backgroundStars));
		PlayerPrefs.SetInt("ShowNetStatus",scriptMisc.BoolToInt(sm_showNetStatus));
		PlayerPrefs.SetInt("ShowPlayersNames",scriptMisc.BoolToInt(sm_showPlayersNames));
		PlayerPrefs.SetInt("HalfResolution",scriptMisc.BoolToInt(sm_halfResolution));
		PlayerPrefs.SetInt("VSync",scriptMisc.BoolToInt(sm_vsync));
		PlayerPrefs.SetInt("Overscan",scriptMisc.BoolToInt(sm_overscan));
		PlayerPrefs.SetInt("ForceUseNAT",scriptMisc.BoolToInt(sm_forceUseNAT));
		PlayerPrefs.SetInt("ConnectionsCountry",scriptMisc.BoolToInt(sm_acceptConnectionsOnlyFromMyCountry));
		PlayerPrefs.SetInt("ConnectionsOS",scriptMisc.BoolToInt(sm_acceptConnectionsOnlyFromMyOS));

		PlayerPrefs.SetInt("SharedOnFacebook", sm_sharedOnFacebook);
		PlayerPrefs.SetInt("SharedOnTwitter", sm_sharedOnTwitter);

		// Levels
		for(int i=0;i<scriptPlayerProfiles.MAX_LEVELS;i++)
		{
			// Keys are built as name plus "-" plus index, for example "level-0", "level-1";
			// NNUKE_LoadGame must use the same spelling to find them.
			PlayerPrefs.SetString("level-" + i,scriptPlayerProfiles.sm_levels[i]);
			PlayerPrefs.SetString("levelName-" + i,scriptPlayerProfiles.sm_levelNames[i]);
		}

		// Profiles
		for(int i=0;i<scriptPlayerProfiles.MAX_PROFILES;i++)
		{
			// The int keys deaths, suicides, kills, matchesPlayed, gun1, gun2, rocketShipType and
			// color written here are the inputs NNUKE_CalculateChecksum later reads back.
			PlayerPrefs.SetString("name-" + i,scriptPlayerProfiles.sm_names[i]);
			PlayerPrefs.SetInt("deaths-" + i,scriptPlayerProfiles.sm_deaths[i]);
			PlayerPrefs.SetInt("suicides-" + i,scriptPlayerProfiles.sm_suicides[i]);
			PlayerPrefs.SetInt("handedness-" + i,(int)scriptPlayerProfiles.sm_handedness[i]);
			PlayerPrefs.SetInt("kills-" + i,scriptPlayerProfiles.sm_kills[i]);
			PlayerPrefs.SetInt("matchesPlayed-" + i,scriptPlayerProfiles.sm_matchesPlayed[i]);
			PlayerPrefs.SetInt("gun1-" + i,scriptPlayerProfiles.sm_currentGun1[i]);
			PlayerPrefs.SetInt("gun2-" + i,scriptPlayerProfiles.sm_currentGun2[i]);
			PlayerPrefs.SetInt("rocketShipType-" + i,scriptPlayerProfiles.sm_currentRocketShipType[i]);
			PlayerPrefs.SetInt("color-" + i,scriptMisc.ColorToInt(scriptPlayerProfiles.sm_colors[i]));
			PlayerPrefs.SetFloat("playTimeS-" + i,scriptPlayerProfiles.sm_playTimeS[i]);
			PlayerPrefs.SetInt("inFlightHUD-" + i,scriptMisc.BoolToInt(scriptPlayerProfiles.sm_showInFlightHUD[i]));

			// Two-dimensional per-profile tables, indexed by profile then gun, stored under keys
			// such as "gunWieldTimeS-1-3" for profile 1, gun 3.
			float [,]playerGunWieldTimeS = scriptPlayerProfiles.sm_accumGunWieldTimeS;
			int numGuns = scriptGameController.GUNS_MAX;
			for(int j=0;j<numGuns;j++)
			{
				PlayerPrefs.SetFloat("gunWieldTimeS-" + i + "-" + j, playerGunWieldTimeS[i,j]);
			}

			int [,]playerGunFired = scriptPlayerProfiles.sm_accumGunFired;
			numGuns = scriptGameController.GUNS_MAX;
			for(int j=0;j<numGuns;j++)
			{
				PlayerPrefs.SetInt("gunFired-" + i + "-" + j, playerGunFired[i,j]);
			}

			// The variable is reused here for the rocket ship usage table, whose second dimension
			// is scriptRocketShip.TYPES_MAX rather than the gun count.
			playerGunWieldTimeS = scriptPlayerProfiles.sm_accumRocketShipUsageTimeS;
			int numRocketShips = scriptRocketShip.TYPES_MAX;
			for(int j=0;j<numRocketShips;j++)
			{
				PlayerPrefs.SetFloat("rocketShipUsageTimeS-" + i + "-" + j, playerGunWieldTimeS[i,j]);
			}
		}

		// Four slots are stored, each holding which profile that local player has selected.
		for(int i=0;i<4;i++)
		{
			PlayerPrefs.SetInt("localPlayerProfileInUse-" + i,scriptPlayerProfiles.sm_selectedPlayerProfile[i]);
		}

		// MatchMakingServers
		for(int i=0;i<sm_myMatchMakingServerList.Length;i++)
		{
			// Every slot is written, including unset ones, so indices line up with what
			// NNUKE_LoadGame reads back.
			PlayerPrefs.SetString("matchMakingServer-" + i,sm_myMatchMakingServerList[i]);
		}

		// DirectConnectionServers
		for(int i=0;i<sm_myDirectConnectServerList.Length;i++)
		{
			PlayerPrefs.SetString("directConnectServer-" + i,sm_myDirectConnectServerList[i]);
		}

		// Matches
		if( saveMatchData )
		{
			// Match settings are written only when saveMatchData is true; otherwise the previously
			// stored match keys are left as they were.
			PlayerPrefs.SetString("matchName",scriptServerScreenHostAGameManager.sm_matchName);
			PlayerPrefs.SetInt("matchPort",scriptNetworkManager.NNUKE_sm_serverPort);

			PlayerPrefs.SetInt("matchTimeLimit",scriptMatchData.sm_timeLimitM);
			PlayerPrefs.SetInt("matchScoreTarget",scriptMatchData.sm_scoreTarget);
			PlayerPrefs.SetInt("matchMaxPlayers",scriptMatchData.sm_maxPlayers);
			PlayerPrefs.SetInt("matchPickUps",scriptMisc.BoolToInt(scriptMatchData.sm_pickUps));
			PlayerPrefs.SetInt("matchTeams",scriptMisc.BoolToInt(scriptMatchData.sm_teams));
		}

		// Save
		PlayerPrefs.SetInt("networkID",NNUKE_CalculateChecksum());
		// The checksum is computed from PlayerPrefs rather than the in-memory fields, so it must
		// come after all the profile SetInt calls above to cover the new values.
		PlayerPrefs.Save();
	}

	[Obfuscar.Obfuscate]
	public static int NNUKE_CalculateChecksum()
	{
		// Adds, subtracts or XORs each profile's stored ints into a running value that starts from
		// a fixed seed. With every counted key absent or zero it stays 382, which never equals the
		// 0 GetInt returns for a missing "networkID".
		int checksum = 382;

		for(int i=0;i<scriptPlayerProfiles.MAX_PROFILES;i++)
		{
			checksum += PlayerPrefs.GetInt("deaths-" + i);
			checksum -= PlayerPrefs.GetInt("suicides-" + i);
			checksum += PlayerPrefs.GetInt("kills-" + i);
			checksum += PlayerPrefs.GetInt("matchesPlayed-" + i);
			checksum -= PlayerPrefs.GetInt("gun1-" + i);
			checksum -= PlayerPrefs.GetInt("gun2-" + i);
			checksum += PlayerPrefs.GetInt("rocketShipType-" + i);
			checksum ^= PlayerPrefs.GetInt("color-" + i);
		}

		// Clears the top four bits, so the result is always non-negative and at most 0x0FFFFFFF.
		checksum &= 0x0FFFFFFF;

		return checksum;
	}

	[Obfuscar.Obfuscate]
	public static void NNUKE_LoadGame()
	{
		bool saveGameFound = false;

		// Compared before the gameID check, because DeleteAll below would erase the keys the
		// checksum reads.
		int checksum = PlayerPrefs.GetInt("networkID");
		if( checksum == NNUKE_CalculateChecksum () )
		{
			saveGameFound = true;
		}

		string gameID = PlayerPrefs.GetString("gameID");
		// On a mismatch every key is deleted, so all HasKey branches below fail and the in-memory
		// defaults remain.
		if( gameID != "Multispace" )
		{
			// First time playing this game, create a default profile
			PlayerPrefs.DeleteAll();
			saveGameFound = false;
		}

		// SFX
		if( PlayerPrefs.HasKey("sfxVolume") )
		{
			scriptSFXManager.sm_sfxVolume = PlayerPrefs.GetFloat("sfxVolume");
		}
		if( PlayerPrefs.HasKey("bgmVolume") )
		{
			scriptBGMManager.sm_bgmVolume = PlayerPrefs.GetFloat("bgmVolume");
		}

		// Misc
		if( PlayerPrefs.HasKey("gfxQuality") )
		{
			sm_gfxQuality = PlayerPrefs.GetFloat("gfxQuality");
		}
		if( PlayerPrefs.HasKey("1On1TabletMode") )
		{
			scriptPlayTypeSelectionManager.sm_rotateOtherScreen180 = scriptMisc.IntToBool(PlayerPrefs.GetInt("1On1TabletMode"));
		}
		if( PlayerPrefs.HasKey("BackgroundStars") )
		{
			scriptBackgroundManager.sm_backgroundStars = scriptMisc.IntToBool(PlayerPrefs.GetInt("BackgroundStars"));
		}
		if( PlayerPrefs.HasKey("ShowNetStatus") )
		{
			sm_showNetStatus = scriptMisc.IntToBool(PlayerPrefs.GetInt("ShowNetStatus"));
		}
		if( PlayerPrefs.HasKey("ShowPlayersNames") )
		{
			sm_showPlayersNames = scriptMisc.IntToBool(PlayerPrefs.GetInt("ShowPlayersNames"));
		}
		if( PlayerPrefs.HasKey("HalfResolution") )
		{
			sm_halfResolution = scriptMisc.IntToBool(PlayerPrefs.GetInt("HalfResolution"));
		}
		if( PlayerPrefs.HasKey("VSync") )
		{
			sm_vsync = scriptMisc.IntToBool(PlayerPrefs.GetInt("VSync"));
		}
		if( PlayerPrefs.HasKey("Overscan") )
		{
			sm_overscan = scriptMisc.IntToBool(PlayerPrefs.GetInt("Overscan"));
		}
		if( PlayerPrefs.HasKey("ForceUseNAT") )
		{
			sm_forceUseNAT = scriptMisc.IntToBool(PlayerPrefs.GetInt("ForceUseNAT"));
		}
		if( PlayerPrefs.HasKey("ConnectionsCountry") )
		{
			sm_acceptConnectionsOnlyFromMyCountry = scriptMisc.IntToBool(PlayerPrefs.GetInt("ConnectionsCountry"));
		}
		if( PlayerPrefs.HasKey("ConnectionsOS") )
		{
			sm_acceptConnectionsOnlyFromMyOS = scriptMisc.IntToBool(PlayerPrefs.GetInt("ConnectionsOS"));
		}

		if( PlayerPrefs.HasKey("SharedOnFacebook") )
		{
			sm_sharedOnFacebook = PlayerPrefs.GetInt("SharedOnFacebook");
		}
		if( PlayerPrefs.HasKey("SharedOnTwitter") )
		{
			sm_sharedOnTwitter = PlayerPrefs.GetInt("SharedOnTwitter");
		}

		// Levels
		for(int i=0;i<scriptPlayerProfiles.MAX_LEVELS;i++)
		{
			// Levels and profiles are read without HasKey, so missing keys become PlayerPrefs
			// defaults (0, 0f or an empty string). InitProfiles at the end replaces them when no
			// valid save was found.
			scriptPlayerProfiles.sm_levels[i] = PlayerPrefs.GetString("level-" + i);
			scriptPlayerProfiles.sm_levelNames[i] = PlayerPrefs.GetString("levelName-" + i);
		}

		// Profiles
		for(int i=0;i<scriptPlayerProfiles.MAX_PROFILES;i++)
		{
			scriptPlayerProfiles.sm_names[i] = PlayerPrefs.GetString("name-" + i);
			scriptPlayerProfiles.sm_deaths[i] = PlayerPrefs.GetInt("deaths-" + i);
			scriptPlayerProfiles.sm_suicides[i] = PlayerPrefs.GetInt("suicides-" + i);
			// The stored int is cast straight back to the Handedness enum.
			scriptPlayerProfiles.sm_handedness[i] = (scriptPlayerProfiles.Handedness)PlayerPrefs.GetInt("handedness-" + i);
			scriptPlayerProfiles.sm_kills[i] = PlayerPrefs.GetInt("kills-" + i);
			scriptPlayerProfiles.sm_matchesPlayed[i] = PlayerPrefs.GetInt("matchesPlayed-" + i);
			scriptPlayerProfiles.sm_currentGun1[i] = PlayerPrefs.GetInt("gun1-" + i);
			scriptPlayerProfiles.sm_currentGun2[i] = PlayerPrefs.GetInt("gun2-" + i);
			scriptPlayerProfiles.sm_currentRocketShipType[i] = PlayerPrefs.GetInt("rocketShipType-" + i);
			scriptPlayerProfiles.sm_colors[i] = scriptMisc.IntToColor(PlayerPrefs.GetInt("color-" + i));
			scriptPlayerProfiles.sm_playTimeS[i] = PlayerPrefs.GetFloat("playTimeS-" + i);
			scriptPlayerProfiles.sm_showInFlightHUD[i] = scriptMisc.IntToBool(PlayerPrefs.GetInt("inFlightHUD-" + i));

			float [,]playerGunWieldTimeS = scriptPlayerProfiles.sm_accumGunWieldTimeS;
			int numGuns = scriptGameController.GUNS_MAX;
			for(int j=0;j<numGuns;j++)
			{
				playerGunWieldTimeS[i,j] = PlayerPrefs.GetFloat("gunWieldTimeS-" + i + "-" + j);
			}

			int [,]playerGunFired = scriptPlayerProfiles.sm_accumGunFired;
			numGuns = scriptGameController.GUNS_MAX;
			for(int j=0;j<numGuns;j++)
			{
				playerGunFired[i,j] = PlayerPrefs.GetInt("gunFired-" + i + "-" + j);
			}

			playerGunWieldTimeS = scriptPlayerProfiles.sm_accumRocketShipUsageTimeS;
			int numRocketShips = scriptRocketShip.TYPES_MAX;
			for(int j=0;j<numRocketShips;j++)
			{
				playerGunWieldTimeS[i,j] = PlayerPrefs.GetFloat("rocketShipUsageTimeS-" + i + "-" + j);
			}
		}

		for(int i=0;i<4;i++)
		{
			string key = "localPlayerProfileInUse-" + i;

			// Guarded by HasKey, so slots that were never saved keep their current selection.
			if( PlayerPrefs.HasKey( key ) )
			{
				scriptPlayerProfiles.sm_selectedPlayerProfile[i] = PlayerPrefs.GetInt(key);
			}
		}

		// MatchMakingServers
		for(int i=0;i<sm_myMatchMakingServerList.Length;i++)
		{
			string key = "matchMakingServer-" + i;
			if( PlayerPrefs.HasKey( key ) )
			{
				sm_myMatchMakingServerList[i] = PlayerPrefs.GetString(key);
			}
		}

		// DirectConnectionServers
		for(int i=0;i<sm_myDirectConnectServerList.Length;i++)
		{
			string key = "directConnectServer-" + i;
			if( PlayerPrefs.HasKey( key ) )
			{
				sm_myDirectConnectServerList[i] = PlayerPrefs.GetString(key);
			}
		}

		// Matches
		scriptServerScreenHostAGameManager.sm_matchName = PlayerPrefs.GetString("matchName");
		// Falls back to 25002 when no match port has been saved.
		scriptNetworkManager.NNUKE_sm_serverPort = PlayerPrefs.GetInt("matchPort", 25002);

		// Each match value uses its current value as the fallback, so missing keys leave it
		// unchanged.
		scriptMatchData.sm_timeLimitM = PlayerPrefs.GetInt("matchTimeLimit", scriptMatchData.sm_timeLimitM);
		scriptMatchData.sm_scoreTarget = PlayerPrefs.GetInt("matchScoreTarget", scriptMatchData.sm_scoreTarget);
		scriptMatchData.sm_maxPlayers = PlayerPrefs.GetInt("matchMaxPlayers", scriptMatchData.sm_maxPlayers);
		scriptMatchData.sm_pickUps = scriptMisc.IntToBool(PlayerPrefs.GetInt("matchPickUps", scriptMisc.BoolToInt(scriptMatchData.sm_pickUps)));
		scriptMatchData.sm_teams = scriptMisc.IntToBool(PlayerPrefs.GetInt("matchTeams", scriptMisc.BoolToInt(scriptMatchData.sm_teams)));
		// Called only after all match fields are loaded, so the backup holds the loaded values.
		scriptMatchData.BackupMatchData();

		// Update the game as needed
		scriptSFXManager.SetVolume(scriptSFXManager.sm_sfxVolume);
		// Re-applies the loaded quality to Unity's QualitySettings; assigning sm_gfxQuality alone
		// would not.
		SetGFXQuality(sm_gfxQuality);

		// Maps the flag to a vSyncCount of 1 (sync every vertical blank) or 0 (off).
		if( sm_vsync )
		{
			QualitySettings.vSyncCount = 1;
		}
		else
		{
			QualitySettings.vSyncCount = 0;
		}

		// Load user MatchMaking servers from memory
		for (int i=0; i<sm_myMatchMakingServerList.Length; i++)
		{
			if( string.IsNullOrEmpty(sm_myMatchMakingServerList[i]) == false)
			{
				// Rebuilds the network manager's personal server entries from the saved addresses,
				// skipping empty slots.
				NNUKE_UpdateMatchMakingServerPersonal(i, sm_myMatchMakingServerList[i]);
			}
		}

		// If no profile was found, create one
		if (saveGameFound == false)
		{
			// Runs after everything was loaded, so it overrides the profile data read above
			// whenever the checksum failed or the save was wiped.
			scriptPlayerProfiles.InitProfiles ();
		}
	}

	[Obfuscar.Obfuscate]
	public static void NNUKE_UpdateMatchMakingServerPersonal(int index, string ip)
	{
		scriptMatchMakingServer mms;

		// Reuses the existing entry at that index when the list is long enough.
		if( index < scriptNetworkManager.sm_personalMatchMakingServers.Count )
		{
			// Already exists
			mms = scriptNetworkManager.sm_personalMatchMakingServers[index];
		}
		else
		{
			// Needs to be created
			mms = new scriptMatchMakingServer();
			while( scriptNetworkManager.sm_personalMatchMakingServers.Count < index ) scriptNetworkManager.sm_personalMatchMakingServers.Add(new scriptMatchMakingServer());
			// The loop above pads with blank servers so the new entry lands exactly at index; for
			// example, with Count 0 and index 2 it adds two blanks, then this entry at position 2.
			scriptNetworkManager.sm_personalMatchMakingServers.Add(mms);
		}

		// The same address serves as both the match-making server and the NAT facilitator, each
		// with its own fixed port.
		mms.m_mmsIP = ip;
		mms.m_mmsPort = 23466;
		mms.m_natFacilitatorIP = ip;
		mms.m_natFacilitatorPort = 50005;

		// index must be below the length of sm_myMatchMakingServerList (3), or this assignment
		// throws IndexOutOfRangeException after the network list has already been changed.
		sm_myMatchMakingServerList [index] = ip;
	}

	[Obfuscar.Obfuscate]
	public static void NNUKE_UpdateDirectConnectServer(int index, string ip)
	{
		// Indices past the end are ignored; a negative index is not checked here.
		if( index >= sm_myDirectConnectServerList.Length )
		{
			return;
		}

		sm_myDirectConnectServerList [index] = ip;
	}

	[Obfuscar.Obfuscate]
	public static void NNUKE_UpdateMatchMakingServerSystem()
	{
		// Every slot is reset to "N/A" first, so slots with no matching system server keep that
		// label.
		for(int i=0;i<sm_systemMatchMakingServerList.Length;i++)
		{
			sm_systemMatchMakingServerList [i] = "N/A";
		}

		// Copies screen names for the first min(3, server count) entries only.
		for(int i=0;i<sm_systemMatchMakingServerList.Length && i < scriptNetworkManager.sm_systemMatchMakingServers.Count;i++)
		{
			sm_systemMatchMakingServerList [i] = scriptNetworkManager.sm_systemMatchMakingServers[i].m_screenName;
		}
	}

	/// <summary>
	/// Fixed-size slot arrays; their lengths set how many keys the save and load loops use for each
	/// list.
	/// </summary>
	public static string[] sm_myDirectConnectServerList = new string[6];
	public static string[] sm_myMatchMakingServerList = new string[3];
	public static string[] sm_systemMatchMakingServerList = new string[3];

	private IEnumerator LoadLevels( string s )
	{
		// Runs _DecLv as a nested coroutine and finishes only when it does.
		yield return StartCoroutine( _DecLv( s ) );
	}

	[Obfuscar.Obfuscate]
	private IEnumerator _DecLv (string s)
	{
		// Dummy, 1 frame delay
		yield return 0;

		// Extract serial number and format into int
		string [] blocks;
		// s must contain at least one "-" and an integer in its second part, or indexing or
		// int.Parse throws. For example, "A-12-B" gives 12.
		blocks = s.Split('-');

		NNUKE_sm_builtInLevelsAdder = int.Parse( blocks[1] );
	}

	/// <summary>
	/// Set only by _DecLv from the parsed middle part of its input string.
	/// </summary>
	public static int NNUKE_sm_builtInLevelsAdder = 0;
}
