using System.Collections.Generic;
using System.Linq;

// The match being set up or played: its three level slots, its rules, its progress and its players.
// Level ID 0 is an empty slot. InitMatch(true) runs on a worker thread: nothing here touches the Unity API.
public static class scriptMatchData
{
	public const int LEVEL_SLOTS = 3;

	public static int[]    sm_levels = new int[LEVEL_SLOTS];
	public static string[] sm_levelNames = new string[]{"---", "---", "---"};
	public static string[] sm_levelData = new string[]{string.Empty, string.Empty, string.Empty};
	public static bool[]   sm_levelRotate180 = new bool[LEVEL_SLOTS];
	public static string[] sm_levelGeneratorParameters = new string[]{string.Empty, string.Empty, string.Empty};

	public static int   sm_level = 0;				// the slot being played
	public static int   sm_runningLevelNumber = 0;	// rounds played before this one
	public static float sm_timeS = 0.0f;
	public static float sm_totalPlayTimeS = 0.0f;

	public static int  sm_scoreTarget = 10;			// 0 = OFF
	public static int  sm_timeLimitM = 5;			// 0 = OFF
	public static int  sm_maxPlayers = 8;
	public static bool sm_pickUps = true;
	public static bool sm_teams = false;
	public static bool sm_ownBulletsCollideWithEachOthers = false;

	public static string sm_matchName = string.Empty;
	public static string sm_networkPlayerToString = string.Empty;

	public static List<scriptRemotePlayer> sm_playerList = new List<scriptRemotePlayer>();

	// The host's own settings, kept while a joined match overwrites the live ones.
	private sealed class Settings
	{
		public int[] m_levels;
		public string[] m_levelNames;
		public bool[] m_levelRotate180;
		public string[] m_levelGeneratorParameters;
		public int m_timeLimitM, m_scoreTarget, m_maxPlayers;
		public bool m_pickUps, m_teams, m_ownBullets;
	}
	private static Settings sm_backup = Capture();	// the defaults until the first backup

	private static Settings Capture()
	{
		return new Settings {
			m_levels = (int[])sm_levels.Clone(),
			m_levelNames = (string[])sm_levelNames.Clone(),
			m_levelRotate180 = (bool[])sm_levelRotate180.Clone(),
			m_levelGeneratorParameters = (string[])sm_levelGeneratorParameters.Clone(),
			m_timeLimitM = sm_timeLimitM, m_scoreTarget = sm_scoreTarget, m_maxPlayers = sm_maxPlayers,
			m_pickUps = sm_pickUps, m_teams = sm_teams, m_ownBullets = sm_ownBulletsCollideWithEachOthers,
		};
	}

	public static void BackupMatchData()
	{
		sm_backup = Capture();
	}

	public static void RestoreMatchData()
	{
		Settings b = sm_backup;
		b.m_levels.CopyTo(sm_levels, 0);
		b.m_levelNames.CopyTo(sm_levelNames, 0);
		b.m_levelRotate180.CopyTo(sm_levelRotate180, 0);
		b.m_levelGeneratorParameters.CopyTo(sm_levelGeneratorParameters, 0);
		sm_timeLimitM = b.m_timeLimitM;
		sm_scoreTarget = b.m_scoreTarget;
		sm_maxPlayers = b.m_maxPlayers;
		sm_pickUps = b.m_pickUps;
		sm_teams = b.m_teams;
		sm_ownBulletsCollideWithEachOthers = b.m_ownBullets;
	}

	// isHost: the host's slots are its own, and a home-made level it no longer has is dropped;
	// a client keeps the slots it has just received.
	public static void InitMatch(bool isHost)
	{
		if (isHost)
		{
			for (int i = 0; i < LEVEL_SLOTS; i++)
			{
				sm_levelData[i] = string.Empty;
				if (!IsPlayableHere(sm_levels[i]))
				{
					sm_levels[i] = 0;
				}
			}
		}
		sm_level = NextSlot(-1);
		if (sm_level < 0)
		{
			sm_level = 0;
		}
		sm_runningLevelNumber = 0;
		sm_timeS = 0.0f;
		sm_totalPlayTimeS = 0.0f;
	}

	// A home-made level (-1 .. -10) can be played only while its profile slot holds data.
	private static bool IsPlayableHere(int levelID)
	{
		if (levelID < 0 && levelID > -100)
		{
			int slot = -levelID - 1;
			return slot < scriptPlayerProfiles.MAX_LEVELS && !string.IsNullOrEmpty(scriptPlayerProfiles.sm_levels[slot]);
		}
		return true;
	}

	// The first non-empty slot after 'slot', or -1.
	private static int NextSlot(int slot)
	{
		for (int i = slot + 1; i < LEVEL_SLOTS; i++)
		{
			if (sm_levels[i] != 0)
			{
				return i;
			}
		}
		return -1;
	}

	public static int GetLevelCount()
	{
		int count = 0;
		for (int i = 0; i < LEVEL_SLOTS; i++)
		{
			if (sm_levels[i] != 0)
			{
				count++;
			}
		}
		return count;
	}

	public static int GetValidMatchLevelCount()
	{
		int count = 0;
		for (int i = 0; i < LEVEL_SLOTS; i++)
		{
			if (sm_levels[i] != 0 && IsPlayableHere(sm_levels[i]))
			{
				count++;
			}
		}
		return count;
	}

	// Server only: true when the round must end.
	public static bool EnforceRules()
	{
		if (sm_timeLimitM > 0 && sm_timeS >= sm_timeLimitM * 60.0f)
		{
			return true;
		}
		if (sm_scoreTarget > 0)
		{
			foreach (scriptRemotePlayer player in sm_playerList)
			{
				if (player.m_score >= sm_scoreTarget)
				{
					return true;
				}
			}
		}
		return false;
	}

	// Called once per finished round on every peer: false when the match is over.
	public static bool MoveToNextLevel()
	{
		int next = NextSlot(sm_level);
		if (next < 0)
		{
			return false;
		}
		sm_level = next;
		sm_runningLevelNumber++;
		return true;
	}

	public static void AccumulateStatistics()
	{
		foreach (scriptRemotePlayer player in sm_playerList)
		{
			player.AccumulateStatistics();
		}
	}

	public static void ClearRemotePlayersStatistics()
	{
		foreach (scriptRemotePlayer player in sm_playerList)
		{
			player.ClearStatistics();
		}
	}

	public static List<scriptRemotePlayer> GetPlayerList()
	{
		return sm_playerList;
	}

	public static scriptRemotePlayer GetPlayerWithID(string iD, int localIndex)
	{
		foreach (scriptRemotePlayer player in sm_playerList)
		{
			if (player.m_iD == iD && player.m_localPlayerIndex == localIndex)
			{
				return player;
			}
		}
		return null;
	}

	// Stable sorts, best first.
	public static void SortPlayers()
	{
		SortBy(p => p.m_score);
	}

	public static void SortPlayersAccum()
	{
		SortBy(p => p.m_scoreAccum);
	}

	private static void SortBy(System.Func<scriptRemotePlayer, int> score)
	{
		List<scriptRemotePlayer> sorted = sm_playerList.OrderByDescending(score).ToList();
		sm_playerList.Clear();
		sm_playerList.AddRange(sorted);
	}

	// Every peer re-sends its details whenever someone joins: a known player is updated, not added again.
	public static void AddRemotePlayer(string name, string countryCode, string iD, int localIndex, int deaths, int suicides, int kills, float playTimeS, int color)
	{
		scriptRemotePlayer player = GetPlayerWithID(iD, localIndex);
		if (player == null)
		{
			sm_playerList.Add(new scriptRemotePlayer(name, countryCode, iD, localIndex, deaths, suicides, kills, playTimeS, color));
			return;
		}
		player.m_name = name;
		player.m_countryCode = countryCode;
		player.m_color = color;
		player.m_colorColor = scriptMisc.IntToColor(color);
	}

	// 'name' is a placeholder from the disconnect message.
	public static void RemoveRemotePlayer(string name, string iD, int localIndex)
	{
		sm_playerList.RemoveAll(p => p.m_iD == iD && p.m_localPlayerIndex == localIndex);
	}

	public static void ResetPlayerList()
	{
		sm_playerList.Clear();
	}
}
