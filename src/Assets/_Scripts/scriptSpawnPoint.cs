/*
 * Keeps static registries of enabled spawn points and chooses among them. OnEnable adds each point
 * to sm_instances and to the list for its m_type, and OnDisable removes it from both, so only
 * active points are returned. Lookups go by index with wraparound, uniformly at random, or, for
 * players, by sampling points and preferring ones far from every rocket ship in
 * scriptRocketShip.sm_instances.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class scriptSpawnPoint : MonoBehaviour
{

	public const int					TYPE_PLAYER = 0;
	public const int					TYPE_UFO = 1;

	/// <summary>
	/// Indexed by m_type, so the order must match TYPE_PLAYER and TYPE_UFO.
	/// </summary>
	public static readonly string[]		TYPE_STRINGS = new string[]{"Player", "U.F.O."};
	/// <summary>
	/// All enabled spawn points, whatever their type.
	/// </summary>
	public static List<Transform>		sm_instances = new List<Transform>();
	public static List<Transform>		sm_instancesPlayer = new List<Transform>();
	public static List<Transform>		sm_instancesUFO = new List<Transform>();

	public int							m_type = TYPE_PLAYER;

	//----------------------------------------------------------------------------
	[Obfuscar.Obfuscate]
	public string GetTypeString()
	{
		return (TYPE_STRINGS[m_type]);
	}

	//----------------------------------------------------------------------------
	[Obfuscar.Obfuscate]
	public int ChangeType(int direction)
	{

		// Cycles through the two types: below 0 wraps to TYPE_UFO and past TYPE_UFO wraps to
		// TYPE_PLAYER, e.g. TYPE_PLAYER with direction -1 gives TYPE_UFO.
		m_type += direction;
		if (m_type < 0)
		{
			m_type = TYPE_UFO;
		}
		if (m_type > TYPE_UFO)
		{
			m_type = TYPE_PLAYER;
		}

		return (m_type);

	}

	//----------------------------------------------------------------------------
	void Start()
	{
	}

	//----------------------------------------------------------------------------
	void OnEnable()
	{

		sm_instances.Add(transform);
		// The per-type list is chosen by the type held at enable time.
		List<Transform>			l = GetMyInstancesList(m_type);
		l.Add(transform);

	}

	//----------------------------------------------------------------------------
	void OnDisable()
	{

		sm_instances.Remove(transform);
		List<Transform>			l = GetMyInstancesList(m_type);
		l.Remove(transform);

	}

	//----------------------------------------------------------------------------
	[Obfuscar.Obfuscate]
	public static List<Transform> GetMyInstancesList(int type)
	{

		List<Transform>			list = null;
		// Any type other than the two constants yields null.
		if (type == TYPE_PLAYER)
		{
			list = sm_instancesPlayer;
		}
		else if (type == TYPE_UFO)
		{
			list = sm_instancesUFO;
		}

		return (list);

	}

	//----------------------------------------------------------------------------
	[Obfuscar.Obfuscate]
	public static Transform GetSpawnPoint(int iD, int type)
	{

		List<Transform>			list = GetMyInstancesList(type);
		int						count = list.Count;
		if (count <= 0) { return (null); }
		// Wraps the index, e.g. iD 5 with 3 points returns index 2; an empty list returns null
		// above.
		iD = iD % count;
		return (list[iD]);

	}

	//----------------------------------------------------------------------------
	[Obfuscar.Obfuscate]
	public static Transform GetRandomSpawnPointNonPlayer(int type)
	{

		List<Transform>			list = GetMyInstancesList(type);
		if ((list == null) ||
			(list.Count <= 0)) { return (null); }
		int				count = list.Count;
		int iD = Random.Range(0, count);
		return (list[iD]);

	}

	//----------------------------------------------------------------------------
	[Obfuscar.Obfuscate]
	public static Transform GetRandomSpawnPointPlayer(int type)
	{

		List<Transform>			swList = GetMyInstancesList(type);
		List<Transform>			playerList = scriptRocketShip.sm_instances;
		float					bestD = 0;
		Transform				bestSW = null;
		// First pass: up to 10 random samples, each scored by squared distance to its nearest
		// ship.
		for (int c = 0; c < 10; c++)
		{

			// Find spawnpoint that is FAR from all other players
			int				count = swList.Count;
			int				iD = Random.Range(0, count);
			Transform		sw = GetSpawnPoint(iD, type);
			// Starting at 1e9 means that with no ships the first sample beats the threshold and is
			// returned at once.
			float			D2 = 1000000000;
			foreach (Transform rs in playerList)
			{
				// Find closest D2 from any player
				float			tD2 = (sw.position - rs.position).sqrMagnitude;
				if (tD2 < D2) { D2 = tD2; }
			}

			// If FAR from all players, return it!
			if (D2 > 1000000.0f)
			{
				// The nearest ship is over 1000 units away (squared 1,000,000), so this point is
				// taken immediately.
				return (sw);
			}
			else if (D2 >= bestD)
			{
				// Remembers the sample farthest from its nearest ship; this best carries over into
				// the second pass.
				bestD = D2;
				bestSW = sw;
			}

		}

		// Otherwise the best sample is accepted if its nearest ship is over 500 units away.
		if (bestD > 500.0f * 500.0f)
		{
			return (bestSW);
		}

		// Try 10 times to find spawnpoint that is NOT that close to another player
		for (int c = 0; c < 10; c++)
		{

			// Find spawnpoint that is FAR from all other players
			int				count = swList.Count;
			// Second pass: 10 more samples, now returning any point over 150 units from every
			// ship.
			int				iD = Random.Range(0, count);
			Transform		sw = GetSpawnPoint(iD, type);
			float			D2 = 1000000000;
			foreach (Transform rs in playerList)
			{
				// Find closest D2 from any player
				float			tD2 = (sw.position - rs.position).sqrMagnitude;
				if (tD2 < D2) { D2 = tD2; }
			}

			// If FAR from all players, return it!
			if (D2 > 150.0f * 150.0f)
			{
				return (sw);
			}
			else if (D2 >= bestD)
			{
				bestD = D2;
				bestSW = sw;
			}

		}

		// If nothing was found, just pick any spawnpoint
		if (bestSW == null)
		{
			// Reached only if no sample was ever recorded; any random point is taken.
			int				count = swList.Count;
			int				iD = Random.Range(0, count);
			bestSW = GetSpawnPoint(iD, type);
		}

		return (bestSW);

	}
}
