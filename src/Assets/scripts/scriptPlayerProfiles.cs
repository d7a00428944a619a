/*
 * Keeps profile and level data in static arrays, shared process-wide and filled by the static
 * constructor. Profile data sits in parallel arrays indexed by slot 0 to MAX_PROFILES-1. Gun and
 * ship statistics have two layers: ResetUsageTimes clears the per-match arrays, RecordUsageTimes
 * and RecordGunshot add to them during play, and AccumulateUsageTimes folds them into lifetime
 * totals. Level IDs encode their category by sign and range: 1 to 99 built-in, 100 and up bonus,
 * -1 to -MAX_LEVELS home-made slots, -100 and below generator, and 0 none. Profile IDs of 10 and
 * above are non-human: 11 to 13 have fixed names and colours, and higher IDs are "CPU".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Obfuscar;

// scriptPlayerProfiles /////////////////////////////////////////////////////
//

public sealed class scriptPlayerProfiles : MonoBehaviour
{
	public enum Handedness { Right, Left };

	public static readonly int MAX_PROFILES = 5;
	public static readonly int MAX_LEVELS = 10;
	
	// dynamic state
	public static int[] sm_selectedPlayerProfile = new int[4];
	
	// profile for each player NAME,DSKPC
	public static string[] sm_names = new string[MAX_PROFILES];
	/// <summary>
	/// Indexed by profile slot. An empty entry in sm_names marks the slot as unused in
	/// GetValidProfiles.
	/// </summary>
	public static int[] sm_deaths = new int[MAX_PROFILES];
	public static int[] sm_suicides = new int[MAX_PROFILES];
	public static int[] sm_kills = new int[MAX_PROFILES];
	public static bool[] sm_showInFlightHUD = new bool[MAX_PROFILES];
	public static Color[] sm_colors = new Color[MAX_PROFILES];
	public static float[] sm_playTimeS = new float[MAX_PROFILES];
	
	// specific player stats
	public static float[,] sm_accumGunWieldTimeS = new float[MAX_PROFILES,scriptGameController.GUNS_MAX];
	public static int[,] sm_accumGunFired = new int[MAX_PROFILES,scriptGameController.GUNS_MAX];
	public static float[,] sm_accumRocketShipUsageTimeS = new float[MAX_PROFILES,scriptRocketShip.TYPES_MAX];
	/// <summary>
	/// The match arrays cover only the current match. ResetUsageTimes zeroes them, and
	/// AccumulateUsageTimes adds them into the lifetime arrays above.
	/// </summary>
	public static float[,] sm_matchGunWieldTimeS = new float[MAX_PROFILES,scriptGameController.GUNS_MAX];
	public static int[,] sm_matchGunFired = new int[MAX_PROFILES,scriptGameController.GUNS_MAX];
	public static float[,] sm_matchRocketShipUsageTimeS = new float[MAX_PROFILES,scriptRocketShip.TYPES_MAX];
	
	// level memory
	public static string[] sm_levels = new string[MAX_LEVELS];
	/// <summary>
	/// Slot i pairs with sm_levels[i] and has level ID -(i+1). GetAllLevels lists the slot only
	/// when both strings are non-empty.
	/// </summary>
	public static string[] sm_levelNames = new string[MAX_LEVELS];
	
	// other
	public static int[] sm_matchesPlayed = new int[MAX_LEVELS];
	public static Handedness[] sm_handedness = new Handedness[MAX_PROFILES];
	public static int[] sm_currentGun1 = new int[MAX_PROFILES];
	public static int[] sm_currentGun2 = new int[MAX_PROFILES];
	public static int[] sm_currentRocketShipType = new int[MAX_PROFILES];
	
	private static readonly string[] GUN_NAMES_FOR_ANALYTICS = {
		"MACHINE GUN", "BIG ROCKET", "RUBBER BALL",
		"FLAMER", "MINI-ROCKETS", "CLUSTER BOMB",
		"SEEKER MISSILE", "MINES", "ELECTRIFIER",
		"IMPULSE GUN", "WARP", "MEGATHRUST",
		"CLOAKING DEVICE", "HEAL"
	};
	
	private static readonly string[] SHIP_NAMES_FOR_ANALYTICS = {
		"CUTTLEFISH", "RETRO ROCKET", "SPACESHIP", "OCTOPUS"
	};
	
    public static int NNUKE_sm_dummy = 0;

    /// <summary>
    /// Runs once, before the first use of any static member, so the arrays hold defaults even if no
    /// instance of this component exists.
    /// </summary>
    static scriptPlayerProfiles()
    {
        InitProfiles();
    }
	
	/// <summary>
	/// Clears every profile and level slot, then names only slot 0, with a random number from 0 to
	/// 9999. That leaves exactly one valid profile. Calling this again wipes all stored stats.
	/// </summary>
	[Obfuscate]
	public static void InitProfiles()
	{
		// init
		for(int i=0; i<MAX_PROFILES; i++)
		{
			InitializeProfile(i, true);
		}
		// level memory
		for(int i=0; i<MAX_LEVELS; i++)
		{
			sm_levels[i] = string.Empty;
			sm_levelNames[i] = string.Empty;
		}
		
		System.Random rnd = new System.Random();
		sm_names[0] = "PLAYER " + rnd.Next(0, 10000);
	}
	
	/// <summary>
	/// Example: 3 gives BUILT_IN_LEVEL_NAMES[2], 101 gives BONUS_LEVEL_NAMES[1], and -102 gives
	/// GENERATOR_LEVEL_NAMES[2]. Built-in, bonus and generator names are cut at the first ';'.
	/// Home-made names are returned exactly as stored.
	/// </summary>
	[Obfuscate]
	public static string GetLevelNameForDistribution(int levelID)
	{
		if(levelID > 0)
		{
			string lidName = null;
			if(levelID >= 100)
				lidName = scriptLevelData.BONUS_LEVEL_NAMES[levelID-100];
			else
				lidName = scriptLevelData.BUILT_IN_LEVEL_NAMES[levelID-1];
			return GetCleanLevelName(lidName, true);
		}
		else if(levelID == 0)
			return "?";
		else if(levelID <= -100)
		{
			// Example: -100 becomes index 0 and -103 becomes index 3.
			levelID = -levelID - 100;
			string generatorName = scriptLevelData.GENERATOR_LEVEL_NAMES[levelID];
			return GetCleanLevelName(generatorName, true);
		}
		// Home-made IDs run from -1 to -99, so -1 reads slot 0 and -5 reads slot 4.
		return sm_levelNames[-levelID-1];
	}
	
	/// <summary>
	/// Expects at least six ';'-separated integers: size, player count, theme, gun turrets, rocket
	/// turrets and UFOs. A missing field throws an index exception, and a non-number makes
	/// int.Parse throw.
	/// </summary>
	[Obfuscate]
	public static string GenerateLevel(string parameters)
	{
		string[] inputValues = parameters.Split(new char[] {';'});
		int size = int.Parse(inputValues[0]);
		int playersN = int.Parse(inputValues[1]);
		int theme = int.Parse(inputValues[2]);
		int gunTurrets = int.Parse(inputValues[3]);
		int rocketTurrets = int.Parse(inputValues[4]);
		int ufos = int.Parse(inputValues[5]);
		return GenerateLevel(size, playersN, theme, gunTurrets, rocketTurrets, ufos);
	}
	
	[Obfuscate]
	public static string GenerateLevel(int size, int playersN, int theme, int gunTurrets, int rocketTurrets, int ufos)
	{
		// custom: size
        int W = 0;
        int players = 0;
        float holesK = 0.0f;
        switch(size)
		{
		case 0: // small
			W = 30;
			players = 5;
			holesK = 0.2f;
			break;
		case 1: // medium
			W = 30;
			players = 5;
			holesK = 0.3f;
			break;
		case 2: // large
			W = 40;
			players = 4;
			holesK = 0.3f;
			break;
		}
		string levelString = null;
		
		// regenerate if bad
		while(true)
		{
			// A fresh generator on each attempt keeps a rejected layout from carrying state into
			// the next try. The loop has no attempt limit and returns only once m_bad is false.
			scriptLevelGenerator generator = new scriptLevelGenerator();
			generator.Generate(W, W, playersN, players, holesK, theme, gunTurrets, rocketTurrets, ufos);
			levelString = generator.GetLevelAsString();
			if(generator.m_bad == false) break;
		}
		
		return levelString;
	}
		
	/// <summary>
	/// Built-in and bonus IDs return an empty string. A generator ID builds a new random layout on
	/// every call. A home-made ID maps to its slot, so -3 gives slot 2, and anything past the last
	/// slot is clamped to it: -12 becomes 11, then 9.
	/// </summary>
	[Obfuscate]
	public static string GetLevelDataForDistribution(int levelID, string generatorConfiguration)
	{
		if(levelID >= 0)
			return string.Empty;
		else if(levelID <= -100)
			return GenerateLevel(generatorConfiguration);
		levelID = -levelID - 1;
		if(levelID > MAX_LEVELS - 1)
			levelID = MAX_LEVELS - 1;
		return sm_levels[levelID];
	}

	// accesss to DSKPC
	[Obfuscate]
	public static string GetPlayerName(int profileID)
	{
		if(profileID == 11)
			return "Boomer";
		if(profileID == 12)
			return "MEGA BLASTER";
		if(profileID == 13)
			return "Videoman";
		if(profileID > 13)
			return "CPU";
		return sm_names[profileID];
	}
	
	/// <summary>
	/// Returns a packed integer colour: fixed constants for IDs above 10, otherwise the slot colour
	/// converted by scriptMisc.ColorToInt.
	/// </summary>
	[Obfuscate]
	public static int GetPlayerColor(int profileID)
	{
		if(profileID == 11)
			return 0xff0000;
		if(profileID == 12)
			return 0x00dfff;
		if(profileID == 13)
			return 0xc700ff;
		if(profileID > 13)
			return 0xffffff;
		return scriptMisc.ColorToInt(sm_colors[profileID]);
	}
	
	[Obfuscate]
	public static int GetPlayerScore(int profileID)
	{
		// Score is kills minus suicides. For example, 7 kills and 2 suicides give 5.
		if(profileID >= 10)
			return 0;
		return sm_kills[profileID] - sm_suicides[profileID];
	}
	
	/// <summary>
	/// IDs of 10 and above get zeroed stats but still receive their fixed colour through
	/// GetPlayerColor.
	/// </summary>
	[Obfuscate]
	public static void GetPlayerDSKPC(int profileID, out int deaths, out int suicides, out int kills, out float playTimeS, out int color)
	{
		if(profileID >= 10)
		{
			deaths = 0;
			suicides = 0;
			kills = 0;
			playTimeS = 0.0f;
			color = GetPlayerColor(profileID);
			return;
		}
		deaths = sm_deaths[profileID];
		suicides = sm_suicides[profileID];
		kills = sm_kills[profileID];
		playTimeS = sm_playTimeS[profileID];
		color = scriptMisc.ColorToInt(sm_colors[profileID]);
	}
	
	/// <summary>
	/// Adds one match's numbers to the running totals and counts one more match played. IDs of 10
	/// and above are ignored.
	/// </summary>
	[Obfuscate]
	public static void AddMatchResults(int profileID, int deaths, int suicides, int kills, float playTimeS)
	{
		if(profileID >= 10)
		{
			return;
		}
		sm_deaths[profileID] += deaths;
		sm_suicides[profileID] += suicides;
		sm_kills[profileID] += kills;
		sm_playTimeS[profileID] += playTimeS;
		sm_matchesPlayed[profileID]++;
	}
	
	/// <summary>
	/// With clearName false the name survives and everything else returns to defaults. The defaults
	/// are: big rocket and machine gun, ship TYPE_B, white, right-handed, HUD shown. Lifetime gun
	/// and ship totals are zeroed, but the per-match arrays are left alone.
	/// </summary>
	[Obfuscate]
	public static void InitializeProfile(int i, bool clearName)
	{
		if(clearName)
			sm_names[i] = string.Empty;
		sm_deaths[i] = 0;
		sm_suicides[i] = 0;
		sm_kills[i] = 0;
		sm_showInFlightHUD[i] = true;
		sm_playTimeS[i] = 0.0f;
		sm_handedness[i] = Handedness.Right;
		sm_matchesPlayed[i] = 0;
		sm_currentGun1[i] = scriptGameController.GUN_BIG_ROCKET;
		sm_currentGun2[i] = scriptGameController.GUN_MACHINE_GUN;
		sm_currentRocketShipType[i] = scriptRocketShip.TYPE_B;
		sm_colors[i] = new Color(1.0f,1.0f,1.0f);
		
		for(int j=0; j<scriptGameController.GUNS_MAX; j++)
		{
			sm_accumGunWieldTimeS[i,j] = 0.0f;
			sm_accumGunFired[i,j] = 0;
		}
		for(int j=0; j<scriptRocketShip.TYPES_MAX; j++)
		{
			sm_accumRocketShipUsageTimeS[i,j] = 0.0f;
		}
	}
	
	/// <summary>
	/// Must be called at the start of a match, before any RecordUsageTimes or RecordGunshot call.
	/// </summary>
	[Obfuscate]
	public static void ResetUsageTimes()
	{
		for(int j=0; j<MAX_PROFILES; j++)
		{
			for(int i=0; i<scriptGameController.GUNS_MAX; i++)
			{
				sm_matchGunWieldTimeS[j,i] = 0.0f;
				sm_matchGunFired[j,i] = 0;
			}
			for(int i=0; i<scriptRocketShip.TYPES_MAX; i++)
			{
				sm_matchRocketShipUsageTimeS[j,i] = 0.0f;
			}	
		}
	}
	
	// unique to match play: should be accessed at end of match
	[Obfuscate]
	public static void AccumulateUsageTimes()
	{
		// accumulate per-match data into persistent data 
		for(int j=0; j<MAX_PROFILES; j++)
		{
			// Each call adds the whole match again, so two calls without ResetUsageTimes between
			// them count that match twice.
			for(int i=0; i<scriptGameController.GUNS_MAX; i++)
			{
				sm_accumGunWieldTimeS[j,i] += sm_matchGunWieldTimeS[j,i];
				sm_accumGunFired[j,i] += sm_matchGunFired[j,i];
			}
			for(int i=0; i<scriptRocketShip.TYPES_MAX; i++)
			{
				sm_accumRocketShipUsageTimeS[j,i] += sm_matchRocketShipUsageTimeS[j,i];
			}	
		}
	}
	
	/// <summary>
	/// Meant to be called with the frame's deltaTime. If gun1 equals gun2, that gun gains twice the
	/// deltaTime. Negative IDs and IDs of 10 and above are ignored.
	/// </summary>
	[Obfuscate]
	public static void RecordUsageTimes(int profileID, int gun1, int gun2, int rocketShip, float deltaTime)
	{
		if(profileID < 0 || profileID >= 10)
		{
			return;
		}
		sm_matchGunWieldTimeS[profileID,gun1] += deltaTime;
		sm_matchGunWieldTimeS[profileID,gun2] += deltaTime;
		sm_matchRocketShipUsageTimeS[profileID,rocketShip] += deltaTime;
	}
	
	[Obfuscate]
	public static void RecordGunshot(int profileID, int gun)
	{
		if(profileID < 0 || profileID >= 10)
		{
			return;
		}
		// Each call counts one shot for the current match only.
		sm_matchGunFired[profileID,gun]++;
	}
	
	[Obfuscate]
	public static void SendAnalytics(int profileID)
	{
		if(profileID >= 10)
		{
			return;
		}
		// most/least liked
		int leastAccessed = -1;
		int mostAccessed = -1;
		float minT = float.MaxValue;
		float maxT = float.MinValue;
		for(int i=0; i<scriptGameController.GUNS_MAX; i++)
		{
			if(sm_matchGunWieldTimeS[profileID,i] > maxT)
			{
				mostAccessed = i;
				maxT = sm_matchGunWieldTimeS[profileID,i];
			}
			if(sm_matchGunWieldTimeS[profileID,i] < minT)
			{
				leastAccessed = i;
				minT = sm_matchGunWieldTimeS[profileID,i];
			}
		}
		leastAccessed = -1;
		mostAccessed = -1;
		minT = float.MaxValue;
		maxT = float.MinValue;
		for(int i=0; i<scriptRocketShip.TYPES_MAX; i++)
		{
			if(sm_matchRocketShipUsageTimeS[profileID,i] > maxT)
			{
				mostAccessed = i;
				maxT = sm_matchRocketShipUsageTimeS[profileID,i];
			}
			if(sm_matchRocketShipUsageTimeS[profileID,i] < minT)
			{
				leastAccessed = i;
				minT = sm_matchRocketShipUsageTimeS[profileID,i];
			}
		}
	}
	
	[Obfuscate]
	public static void PostBestResultToLeaderboards()
	{
		int bestScore = int.MinValue;
		for(int i=0; i<MAX_PROFILES; i++)
		{
			bestScore = Mathf.Max(sm_kills[i] - sm_suicides[i], bestScore);
		}
		if(bestScore > int.MinValue)
		{
		}
	}
	
	/// <summary>
	/// Example: "name;12" gives "name", or "name12" with returnOnlyFirstPart false. Only the first
	/// two parts are used, so "a;b;c" gives "ab". A null name throws.
	/// </summary>
	[Obfuscate]
	public static string GetCleanLevelName(string levelName, bool returnOnlyFirstPart)
	{
		if(levelName.Contains(";")) // f.ex. "name;12", expect only "name"
		{
			string[] parts = levelName.Split(new char[] {';'});
			if(returnOnlyFirstPart)
				levelName = parts[0];
			else
				levelName = parts[0] + parts[1];
		}
		return levelName;
	}
	
	/// <summary>
	/// ID 0 is the "no level" code, which GetLevelNameForDistribution turns into "?".
	/// </summary>
	[Obfuscate]
	public static scriptLevel GetNonExistingLevel()
	{					
		return new scriptLevel() { m_iD = 0, m_name = "---" };
	}
	
	/// <summary>
	/// Lists the named slots in slot order. If none are named, a single "*EMPTY*" entry with ID 0
	/// is returned, so callers always get at least one element.
	/// </summary>
	[Obfuscate]
	public static void GetValidProfiles(out string[] names, out int[] iDs, bool colorCoding)
	{
		List<string> retNames = new List<string>();
		List<int> retIDs = new List<int>();
		int count = 0;
		for(int i=0; i<MAX_PROFILES; i++)
		{
			if(sm_names[i] != string.Empty)
			{
				if(colorCoding)
					retNames.Add(scriptMisc.ColorCodeString(sm_names[i], scriptMisc.ColorToInt(sm_colors[i])));
				else
					retNames.Add(sm_names[i]);
				retIDs.Add(i);
				count++;
			}
		}
		if(count <= 0)
		{
			retNames.Add("*EMPTY*");
			retIDs.Add(0);
		}
		names = retNames.ToArray();
		iDs = retIDs.ToArray();
	}

	private IEnumerator RunParseDummy(string s)
	{
		yield return StartCoroutine(ParseDummy(s));
	}

	[Obfuscate]
	private IEnumerator ParseDummy(string s)
	{
		yield return 0;
		string[] blocks = s.Split(new char[] {'-'});
		NNUKE_sm_dummy = int.Parse(blocks[1]);
	}

    [Obfuscate]
    public static int NNUKE_GetBuiltInLevelsCount()
    {
        // GetAllLevels indexes BUILT_IN_LEVEL_NAMES up to this count, so the adder must keep it
        // within that array's length.
        return 4 + scriptSaveGameManager.NNUKE_sm_builtInLevelsAdder;
    }

    /// <summary>
    /// Fills two parallel lists: categoryNames[k] labels levels[k]. Each level ID follows the
    /// encoding that GetLevelNameForDistribution and GetLevelDataForDistribution decode. For
    /// example, built-in index 0 has ID 1, home-made slot 2 has ID -3, generator index 1 has ID
    /// -101, and the only bonus entry has ID 100.
    /// </summary>
    [Obfuscate]
    public static void GetAllLevels(out List<string> categoryNames, out List<List<scriptLevel>> levels)
    {
        categoryNames = new List<string>();
        levels = new List<List<scriptLevel>>();

        // built-in
        categoryNames.Add("BUILT-IN");

        int builtInLevelsCount = NNUKE_GetBuiltInLevelsCount();

        List<scriptLevel> categoryLevels = new List<scriptLevel>();

        for (int i = 0; i < builtInLevelsCount; i++)
        {
            scriptLevel level = new scriptLevel();
            level.m_iD = i + 1;
            level.m_name = scriptLevelData.BUILT_IN_LEVEL_NAMES[i];
            categoryLevels.Add(level);
        }
        levels.Add(categoryLevels);

        // home-made
        categoryLevels = new List<scriptLevel>();

        for (int i = 0; i < MAX_LEVELS; i++)
        {
            if (sm_levels[i] == string.Empty || sm_levelNames[i] == string.Empty)
                continue;
            scriptLevel level = new scriptLevel();
            level.m_iD = -i - 1;
            level.m_name = sm_levelNames[i];
            categoryLevels.Add(level);
        }

        // The home-made category is added only when it has entries, and its name and list are
        // added together so the two lists stay aligned.
        if (categoryLevels.Count > 0)
        {
            levels.Add(categoryLevels);
            categoryNames.Add("HOME MADE");
        }

        // generator
        categoryNames.Add("GENERATOR");
        categoryLevels = new List<scriptLevel>();

        for (int i = 0; i < scriptLevelData.GENERATOR_LEVEL_NAMES.Length; i++)
        {
            scriptLevel level = new scriptLevel();
            level.m_iD = -100 - i;
            level.m_name = scriptLevelData.GENERATOR_LEVEL_NAMES[i];
            categoryLevels.Add(level);
        }
        levels.Add(categoryLevels);

        // bonus
        categoryNames.Add("BONUS");
        categoryLevels = new List<scriptLevel>();

        for (int i = 0; i < 1; i++)
        {
            scriptLevel level = new scriptLevel();
            level.m_iD = 100 + i;
            level.m_name = scriptLevelData.BONUS_LEVEL_NAMES[i];
            categoryLevels.Add(level);
        }
        levels.Add(categoryLevels);
    }

}
