/*
 * Holds a match participant's identity, colour and statistics as per-match counts plus accumulated
 * totals; AccumulateStatistics moves the counts into the totals and ClearStatistics resets both.
 */
using UnityEngine;

public sealed class scriptRemotePlayer
{
	public string m_name;
	public string m_countryCode;
	public string m_iD;
	public int    m_localPlayerIndex = 0;
	
	public bool   m_labelVisibility = true;
	public int    m_startSpawnPointID;

	public int    m_deaths = 0;
	public int    m_deathsAccum = 0;
	public int    m_suicides = 0;
	public int    m_suicidesAccum = 0;
	public int    m_kills = 0;
	public int    m_killsAccum = 0;
	public float  m_playTimeS = 0.0f;
	public int    m_score = 0;
	public int    m_scoreAccum = 0;
	public int    m_color = 0;
	public Color  m_colorColor = new Color(1,1,1,1);
	
	public string m_lastKilledByWithColor;
	public Vector3 m_lastKilledPosition = new Vector3();

	//-----------------------------------------------------------------------
	public scriptRemotePlayer(string name, string countryCode, string iD, int localPlayerIndex, int deaths, int suicides, int kills, float playTimeS, int color)
	{
		m_name = name;
		m_countryCode = countryCode;
		m_iD = iD;
		m_localPlayerIndex = localPlayerIndex;
		m_deaths = deaths;
		m_suicides = suicides;
		m_kills = kills;
		// Score starts as kills minus suicides, so 5 kills and 1 suicide give 4.
		m_score = kills - suicides;
		m_playTimeS = playTimeS;
		m_color = color;
		m_colorColor = scriptMisc.IntToColor(color);
	}

	//-----------------------------------------------------------------------
	[Obfuscar.Obfuscate]
	public void AccumulateStatistics()
	{
		// Each current count is added to its total and then zeroed, so a second call without new
		// data adds nothing.
		m_deathsAccum += m_deaths;
		m_deaths = 0;
		m_killsAccum += m_kills;
		m_kills = 0;
		m_suicidesAccum += m_suicides;
		m_suicides = 0;
		m_scoreAccum += m_score;
		m_score = 0;
	}

	//-----------------------------------------------------------------------
	[Obfuscar.Obfuscate]
	public void ClearStatistics()
	{
		m_deaths = 0;
		m_deathsAccum = 0;
		m_suicides = 0;
		m_suicidesAccum = 0;
		m_kills = 0;
		m_killsAccum = 0;
		m_score = 0;
		m_scoreAccum = 0;
		// Only this method resets play time; AccumulateStatistics leaves it untouched.
		m_playTimeS = 0.0f;
	}

	//-----------------------------------------------------------------------
	[Obfuscar.Obfuscate]
	public string GetColorCodedName()
	{
		return scriptMisc.ColorCodeString(m_name, m_color);
	}
}
