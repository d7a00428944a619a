/*
 * Runs one path search at a time and spreads it over physics steps. FindPath only records the
 * endpoints. FixedUpdate waits for a ready scriptNavigationEngine, then StartSearch resets the
 * nodes and seeds the open list. Each later step, Search pops up to EXPANSIONS_PER_STEP lowest-f
 * nodes from a sorted linked list and relaxes their eight neighbours. BuildPath then follows the
 * m_cameFrom links into m_pathX/m_pathY. Callers poll m_state and read the arrays once it is
 * STATE_FOUND.
 */
using UnityEngine;

/////////////////////////////////////////////////////////////////////		

// A* over scriptNavigationEngine's cell grid, stepped over several FixedUpdates.
// m_state: 0 idle, 1 searching, 2 path found, 3 no path.
// The path runs from the goal (index 0) to the start (index m_pathLength - 1).
public class scriptAStar : MonoBehaviour
{
	public const int STATE_IDLE			= 0;
	public const int STATE_SEARCHING	= 1;
	public const int STATE_FOUND		= 2;
	public const int STATE_FAILED		= 3;
	
	/// <summary>
	/// A longer chain is cut at this length, which drops the cells nearest the start.
	/// </summary>
	public const int MAX_PATH_LENGTH	= 2048;
	const int EXPANSIONS_PER_STEP		= 200;
	const float CELL_DIAMETER			= scriptNavigationEngine.CELL_RADIUS * 2.0f;
	/// <summary>
	/// A diagonal step is the cell diameter times about √2.
	/// </summary>
	const float CELL_DIAGONAL			= CELL_DIAMETER * 1.41421356f;
	
	public int m_state;
	public int m_pathLength;
	public float[] m_pathX = new float[MAX_PATH_LENGTH];
	public float[] m_pathY = new float[MAX_PATH_LENGTH];
	
	scriptNavigationEngine m_engine;
	scriptMapNode[] m_nodes;
	scriptMapNode m_open;
	scriptMapNode m_goal;
	bool m_searchStarted;
	float m_startX;
	float m_startY;
	float m_goalX;
	float m_goalY;
	
	public void FindPath(float startX, float startY, float goalX, float goalY)
	{
		m_startX = startX;
		m_startY = startY;
		m_goalX = goalX;
		m_goalY = goalY;
		m_pathLength = 0;
		// Clearing this makes the next FixedUpdate reset the nodes, so calling FindPath during a
		// search restarts it.
		m_searchStarted = false;
		m_state = STATE_SEARCHING;
	}
	
	void FixedUpdate()
	{
		if (m_state != STATE_SEARCHING)
		{
			return;
		}
		
		// While no engine exists, the state stays at searching and the check is repeated on every
		// step.
		if (m_engine == null)
		{
			m_engine = (scriptNavigationEngine)FindObjectOfType(typeof(scriptNavigationEngine));
			if (m_engine == null)
			{
				return;
			}
		}
		
		if (m_engine.m_state != scriptNavigationEngine.STATE_READY)
		{
			return;
		}
		
		if (!m_searchStarted)
		{
			if (m_engine.m_map == null)
			{
				m_state = STATE_FAILED;
				return;
			}
			StartSearch();
		}
		
		Search();
	}
	
	void StartSearch()
	{
		int nX = m_engine.m_mapNX;
		int n = nX * m_engine.m_mapNY;
		// The node array is rebuilt only when the grid size changes; otherwise it is reused and
		// reset below.
		if (m_nodes == null || m_nodes.Length != n)
		{
			m_nodes = new scriptMapNode[n];
			for (int i = 0; i < n; i++)
			{
				m_nodes[i] = new scriptMapNode();
			}
		}
		
		for (int i = 0; i < n; i++)
		{
			scriptMapNode node = m_nodes[i];
			node.m_next = null;
			node.m_cameFrom = null;
			node.m_inOpen = false;
			node.m_inClosed = false;
			// The index is split back into cell coordinates: with nX = 10, i = 23 gives x = 3, y =
			// 2. m_g and m_f are left stale here; they are read only for nodes opened in this
			// search, which are set first.
			node.m_x = i % nX;
			node.m_y = i / nX;
		}
		
		// Start and goal cells are used even when blocked: a ship near a wall or a base on land stands in such cells.
		scriptMapNode start = GetNode(m_startX, m_startY);
		m_goal = GetNode(m_goalX, m_goalY);
		start.m_g = 0.0f;
		start.m_f = Heuristic(start);
		start.m_inOpen = true;
		m_open = start;
		m_searchStarted = true;
	}
	
	scriptMapNode GetNode(float x, float y)
	{
		// World to cell, with truncation and clamping, so points off the map snap to an edge cell.
		// A point 2.5 diameters right of m_mapMinX lands in column 2.
		int cX = Mathf.Clamp((int)((x - m_engine.m_mapMinX) / CELL_DIAMETER), 0, m_engine.m_mapNX - 1);
		int cY = Mathf.Clamp((int)((y - m_engine.m_mapMinY) / CELL_DIAMETER), 0, m_engine.m_mapNY - 1);
		return m_nodes[cY * m_engine.m_mapNX + cX];
	}
	
	float Heuristic(scriptMapNode node)
	{
		float dX = node.m_x - m_goal.m_x;
		float dY = node.m_y - m_goal.m_y;
		// Straight-line cell distance times the diameter, so it is in the same units as g.
		return Mathf.Sqrt(dX * dX + dY * dY) * CELL_DIAMETER;
	}
	
	void Search()
	{
		int nX = m_engine.m_mapNX;
		int nY = m_engine.m_mapNY;
		bool[] map = m_engine.m_map;
		float[] expense = m_engine.m_expense;
		
		for (int k = 0; k < EXPANSIONS_PER_STEP; k++)
		{
			scriptMapNode node = m_open;
			if (node == null)
			{
				m_state = STATE_FAILED;
				return;
			}
			
			m_open = node.m_next;
			node.m_next = null;
			node.m_inOpen = false;
			
			// The goal is tested when it is popped, not when it is pushed, so the path follows the
			// f order.
			if (node == m_goal)
			{
				BuildPath(node);
				return;
			}
			
			node.m_inClosed = true;
			
			for (int dY = -1; dY <= 1; dY++)
			{
				for (int dX = -1; dX <= 1; dX++)
				{
					int x = node.m_x + dX;
					int y = node.m_y + dY;
					if ((dX == 0 && dY == 0) || x < 0 || y < 0 || x >= nX || y >= nY)
					{
						continue;
					}
					
					int id = y * nX + x;
					scriptMapNode next = m_nodes[id];
					// Closed cells are skipped, and so are blocked cells unless the cell is the
					// goal.
					if (next.m_inClosed || (map[id] && next != m_goal))
					{
						continue;
					}
					
					float step = CELL_DIAMETER;
					if (dX != 0 && dY != 0)
					{
						// No cutting corners past blocked cells.
						if (map[node.m_y * nX + x] || map[y * nX + node.m_x])
						{
							continue;
						}
						step = CELL_DIAGONAL;
					}
					
					// Cost is step length plus the entered cell's expense. A diagonal move from
					// the start into a cell with zero expense gives g = CELL_DIAGONAL.
					float g = node.m_g + step + expense[id];
					if (next.m_inOpen)
					{
						// A cheaper route removes the node and reinserts it, so the list stays
						// sorted by the new f.
						if (g >= next.m_g)
						{
							continue;
						}
						RemoveFromOpen(next);
					}
					
					next.m_cameFrom = node;
					next.m_g = g;
					next.m_f = g + Heuristic(next);
					AddToOpen(next);
				}
			}
		}
	}
	
	// The open list is kept sorted by m_f, lowest first.
	void AddToOpen(scriptMapNode node)
	{
		node.m_inOpen = true;
		// On equal f a new node goes ahead of the existing ones, both at the head and in the walk
		// below, so the newest of equal nodes is popped first.
		if (m_open == null || node.m_f <= m_open.m_f)
		{
			node.m_next = m_open;
			m_open = node;
			return;
		}
		
		scriptMapNode prev = m_open;
		while (prev.m_next != null && prev.m_next.m_f < node.m_f)
		{
			prev = prev.m_next;
		}
		node.m_next = prev.m_next;
		prev.m_next = node;
	}
	
	void RemoveFromOpen(scriptMapNode node)
	{
		node.m_inOpen = false;
		if (m_open == node)
		{
			m_open = node.m_next;
		}
		else
		{
			scriptMapNode prev = m_open;
			// Expects node to be in the list; callers check m_inOpen first.
			while (prev.m_next != node)
			{
				prev = prev.m_next;
			}
			prev.m_next = node.m_next;
		}
		node.m_next = null;
	}
	
	void BuildPath(scriptMapNode node)
	{
		// Cell centres: min plus radius plus index times diameter.
		float minX = m_engine.m_mapMinX + scriptNavigationEngine.CELL_RADIUS;
		float minY = m_engine.m_mapMinY + scriptNavigationEngine.CELL_RADIUS;
		int n = 0;
		for (; node != null && n < MAX_PATH_LENGTH; node = node.m_cameFrom, n++)
		{
			m_pathX[n] = minX + node.m_x * CELL_DIAMETER;
			m_pathY[n] = minY + node.m_y * CELL_DIAMETER;
		}
		
		// The goal end is the exact goal rather than its cell centre.
		m_pathX[0] = m_goalX;
		m_pathY[0] = m_goalY;
		m_pathLength = n;
		m_open = null;
		m_state = STATE_FOUND;
	}
}
