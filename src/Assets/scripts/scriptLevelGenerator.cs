/*
 * Builds a random cave level on a dX by dY cell grid and turns it into one semicolon-separated
 * string. Generate fills every cell with solid (1), and random-walking miners carve empty cells
 * (0) until slightly more than caveSizePct of the area is open. It then smooths the result,
 * removes thin debris, marks solid outer rows and columns as -1, builds a mask of open cells and
 * picks corner shapes. GetLevelAsString reads the grids that Generate filled and writes block
 * polygons, player spawns, turrets and UFOs to the string. It also stores step and offset, which
 * AddPhysicsObjects reads, and sets m_bad when a spawn or item cannot be placed.
 */
using UnityEngine;
using System;
using Obfuscar;

////////////////////////////////////////////////////////////////////////////////
public class scriptLevelGenerator
{
	/// <summary>
	/// Full square cell, emitted as a merged rectangle polygon; also the default form of every
	/// cell, empty ones included.
	/// </summary>
	private const int FORM_BLOCK		= 0;
	
	/// <summary>
	/// Corner forms are chosen in Generate for solid cells whose neighbours on one corner are open;
	/// each is emitted as a three-vertex triangle.
	/// </summary>
	private const int FORM_TL			= 1;
	private const int FORM_TR			= 2;
	private const int FORM_BL			= 3;
	private const int FORM_BR			= 4;
	
	private int m_dX;
	private int m_dY;
	/// <summary>
	/// Cell state by index y * dX + x: 1 solid, 0 open, -1 solid edge strip or a reserved spawn
	/// cell.
	/// </summary>
	private int[] m_levelData;
	private int[] m_levelDataType;
	private int[] m_levelDataForm;
	/// <summary>
	/// 1 on open cells that lie between the first and last non-open cells of their row, in rows 2
	/// to dY-3; these cells are the UFO candidates.
	/// </summary>
	private int[] m_levelMask;
	public System.Random m_random;
	public int m_newMinerChance;
	/// <summary>
	/// Incremented by miners while carving, then recounted from the grid once smoothing has changed
	/// it.
	/// </summary>
	public int m_mined;
	public int m_playersN;
	public int m_theme;
	public int m_gunTurrets;
	public int m_rocketTurrets;
	public int m_ufos;
	public float m_caveSizePct;
	/// <summary>
	/// Set when players or items could not all be placed; it is never cleared here.
	/// </summary>
	public bool m_bad;
	private Miner[] m_miners;
	private int m_minersN;
	/// <summary>
	/// Written by GetLevelAsString so that AddPhysicsObjects uses the same cell size and half
	/// extent.
	/// </summary>
	private float m_step;
	private float m_offset;
	
	/// <summary>
	/// Random-walk digger; its own m_dX and m_dY hold the grid size, not a direction.
	/// </summary>
	private struct Miner
	{
		public int m_pX;
		public int m_pY;
		public int m_dX;
		public int m_dY;
		public bool m_active;
		
		[Obfuscate]		
		public void SetMiner(int pX, int pY, bool active, int dX, int dY)
		{
			m_pX = pX;
			m_pY = pY;
			m_dX = dX;
			m_dY = dY;
			m_active = active;
		}
		
		[Obfuscate]
		public bool Mine(int[] levelData, scriptLevelGenerator levelGenerator)
		{
			const int MAX_TRIES = 16;
			for (int tries = 0; tries < MAX_TRIES; tries++)
			{
				int newX = m_pX;
				int newY = m_pY;
				// Picks one of the four orthogonal steps.
				int direction = levelGenerator.m_random.Next(0, 4);
				if (direction == 0) newY--;
				else if (direction == 1) newY++;
				else if (direction == 2) newX--;
				else if (direction == 3) newX++;
				else {tries--; continue;}
				// Clamping keeps miners at least two cells from every edge, so the outer two rows
				// and columns are never carved and the neighbour lookups later stay in bounds.
				newX = Mathf.Clamp(newX, 2, m_dX - 3);
				newY = Mathf.Clamp(newY, 2, m_dY - 3);
				int pos = newY * m_dX + newX;
				// Stepping onto a solid cell carves it and ends this turn. Next(0,101) yields 0 to
				// 100, so a chance of 25 spawns a new miner for 25 of the 101 values.
				if (levelData[pos] != 0)
				{
					m_pX = newX;
					m_pY = newY;
					levelData[pos] = 0;
					levelGenerator.m_mined++;
					if (levelGenerator.m_random.Next(0, 101) < levelGenerator.m_newMinerChance)
						return true;
					return false;
				}
				else if (tries == MAX_TRIES - 1) // give up
				{ 
					// On the last failed try the miner still moves onto the open cell, so it
					// resumes from there if it is reactivated.
					m_pX = newX;
					m_pY = newY;
				}
			}
			
			// give up		
			m_active = false;
			return false;
		}
		
		[Obfuscate]
		public void Reactivate()
		{ m_active = true; }
	}
	
	////////////////////////////////////////////
	// public
	
	[Obfuscate]
	public void Generate(int dX, int dY, int playersN, int newMinerChance, float caveSizePct, int theme, int gunTurrets, int rocketTurrets, int ufos)
	{
		sm_running = true;
		m_dX = dX;
		m_dY = dY;
		m_theme = theme;
		m_playersN = playersN;
		m_newMinerChance = newMinerChance;
		m_gunTurrets = gunTurrets;
		m_rocketTurrets = rocketTurrets;
		m_ufos = ufos;
		m_caveSizePct = caveSizePct;
		// Carving stops once more cells than this are open; for 64x48 at 0.3 this is (int)921.6 =
		// 921.
		int minFreeCells = (int)(((float)dX * dY) * caveSizePct);
			
		// miner
		m_random = new System.Random();
		m_levelData = new int[dX * dY];
		m_levelDataType = new int[dX * dY];
		m_levelDataForm = new int[dX * dY];
		m_levelMask = new int[dX * dY];
		int brickType = scriptLand.TYPE_BORDER_STONE;
		for(int i = 0; i < dX * dY; i++) 
		{
			m_levelData[i] = 1;
			m_levelDataType[i] = brickType;
			m_levelDataForm[i] = FORM_BLOCK;
			m_levelMask[i] = 0;
		}
		
		// miner
		int maxMiners = dX * dY / 16;
		m_miners = new Miner[maxMiners];
		m_minersN = 1;
		m_mined = 1;
		// The centre cell is carved by hand and counted in m_mined = 1, so the first miner starts
		// inside open space.
		m_levelData[(dY >> 1) * dX + (dX >> 1)] = 0;
		m_miners[0].SetMiner(dX >> 1, dY >> 1, true, m_dX, m_dY);
		int reactivationN = 0;
		bool running = true;
		// Each pass gives every active miner one Mine call. The loop ends when the open count
		// passes the target, or after the pass in which the miner array fills, even if the target
		// was not reached.
		while(running)
		{
			int activeMiners = 0;
			for (int i = 0; i < m_minersN; i++)
			{
				if (m_miners[i].m_active == true)
				{
					bool result = m_miners[i].Mine(m_levelData, this);
					if (result == true)
					{
						if (m_minersN < maxMiners)
						{ m_miners[m_minersN++].SetMiner(m_miners[i].m_pX, m_miners[i].m_pY, true, m_dX, m_dY); }
					}
				}
				if (m_miners[i].m_active == true) {activeMiners++;}
				if (m_mined > minFreeCells) {running = false; break;}
			}					
			if (m_minersN >= maxMiners) break;
			// When every miner has stalled, one random miner is woken so that carving can
			// continue.
			if (activeMiners <= 0) // inactive
			{
				int minerIndex = m_random.Next(0, m_minersN);
				m_miners[minerIndex].Reactivate();
				reactivationN++;
			}			
		}
		
		// smooth
		int[] data = m_levelData;
		// Border cells keep 1.0, so the threshold below never removes them; each interior cell
		// gets the fraction of its eight neighbours that are solid.
		float[] floatData = new float[dX * dY];
		for(int i = 0; i < dX * dY; i++)
		{ floatData[i] = 1.0f; }
		
		for(int j = 2; j < dY - 2; j++)
		{
			float oneEighth = 1.0f / 8.0f;
			for(int i = 2; i < dX - 2; i++)
			{
				int pos = j * m_dX + i;
				
				int neighbours = 
					data[pos - 1] + data[pos + 1] + data[pos - dX] + data[pos + dX] +
					data[pos - 1 - dX] + data[pos - 1 + dX] + 
					data[pos + 1 - dX] + data[pos + 1 + dX];
				
				floatData[pos] = neighbours * oneEighth;
			}
		}
		
		int debrisN = 0;
		for(int i = 0; i < dX * dY; i++)
		{
			// A solid cell survives only if more than 0.4 of its neighbours are solid, that is at
			// least 4 of 8 (3/8 = 0.375 fails, 4/8 = 0.5 passes). Open cells stay open.
			if (data[i] == 1 && floatData[i] > 0.4f) 
			{ data[i] = 1; }
			else
			{ 
				if (data[i] == 1){debrisN++;}
				data[i] = 0; 
			}
		}

		// 1px debris off		
		for(int j = 2; j < dY - 2; j++)
		{
			for(int i = 2; i < dX - 2; i++)
			{
				int pos = j * m_dX + i;
				if (data[pos] == 1) 
				{ 
					// Removes solid cells that are open on both the left and right, or both above
					// and below. The edit is made in place, so a removal can expose the next cell
					// in scan order.
					if	((data[pos - 1] == 0 && data[pos + 1] == 0) || 
						 (data[pos - m_dX] == 0 && data[pos + m_dX] == 0))
					{data[pos] = 0;}
				}
			}
		}

		// 1x1 debris off - second pass
		for(int j = 2; j < dY - 2; j++)
		{
			for(int i = 2; i < dX - 2; i++)
			{
				int pos = j * m_dX + i;
				// Removes solid cells with all four orthogonal neighbours open.
				if (	data[pos] == 1 && 
						data[pos - 1] == 0 && data[pos + 1] == 0 && data[pos - m_dX] == 0 && data[pos + m_dX] == 0 )
				{data[pos] = 0;}
			}
		}
		
		// 3 lines or more clear -> 1 line
		int[] solidLines = new int[dY];
		// A row counts as solid when it has no 0 cell.
		for(int j = 0; j < dY; j++)
		{
			solidLines[j] = 1;
			int pos = j * m_dX;
			for(int i = 0; i < dX; i++)
			{
				if (data[pos++] == 0)
				{
					solidLines[j] = 0;
					break;
				}
			}
		}
		// Starting from the top, row j becomes -1 while rows j, j+1 and j+2 are all solid; the
		// first failure stops the loop. With rows 0 to 4 solid, rows 0 to 2 become -1 and rows 3
		// and 4 stay 1.
		for(int j = 0; j < dY / 2; j++)
		{
			if	(	solidLines[j + 0] == 1 &&
					solidLines[j + 1] == 1 &&
					solidLines[j + 2] == 1)
			{
				int pos = j * dX;
				for(int i = 0; i < dX; i++)
				{data[pos++] = -1;}
			}
			else
			{break;}
		}
		// Same as the top pass, working upward from the bottom row.
		for(int j = dY - 1; j > dY / 2; j--)
		{
			if	(	solidLines[j - 0] == 1 &&
					solidLines[j - 1] == 1 &&
					solidLines[j - 2] == 1)
			{
				int pos = j * dX;
				for(int i = 0; i < dX; i++)
				{data[pos++] = -1;}
			}
			else
			{break;}
		}
		
		// vertical lines
		solidLines = new int[dX];
		// Recomputed after the row passes; -1 cells are not 0, so they count as solid.
		for(int i = 0; i < dX; i++)
		{
			solidLines[i] = 1;
			int pos = i;
			for(int j = 0; j < dY; j++)
			{
				if (data[pos] == 0)
				{
					solidLines[i] = 0;
					break;
				}
				pos += dX;
			}
		}
		for(int j = 0; j < dX / 2; j++)
		{
			if	(	solidLines[j + 0] == 1 &&
					solidLines[j + 1] == 1 &&
					solidLines[j + 2] == 1)
			{
				int pos = j;
				for(int i = 0; i < dY; i++)
				{data[pos] = -1; pos+=dX;}
			}
			else
			{break;}
		}
		for(int j = dX - 1; j > dX / 2; j--)
		{
			if	(	solidLines[j - 0] == 1 &&
					solidLines[j - 1] == 1 &&
					solidLines[j - 2] == 1)
			{
				int pos = j;
				for(int i = 0; i < dY; i++)
				{data[pos] = -1; pos+=dX;}
			}
			else
			{break;}
		}
		
		// left to right data mask
		int[] mask = m_levelMask;
		for(int j = 2; j < dY - 2; j++)
		{
			// start and stop find the first and last non-open cells of the row; the open cells
			// between them are masked.
			int start = 0;
			for( ; start < dX; start ++)
			{
				int pos = j * m_dX + start;
				if (data[pos] != 0) 
				{break;}
			}
			
			int stop = dX - 1;
			for( ; stop >= 0; stop --)
			{
				int pos = j * m_dX + stop;
				if (data[pos] != 0) 
				{break;}
			}
			
			for(int i = start; i < stop; i++)
			{
				int pos = j * m_dX + i;
				if (data[pos] == 0) 
				{ mask[pos] = 1; }
			}
		}

		// mined
		m_mined = GetMinedCount();
		
		// 3 forms
		int[] dataType = m_levelDataType;
		int[] dataForm = m_levelDataForm;
		int brickTypeSurface = scriptLand.TYPE_BORDER_STONE;
		for(int y = 2; y < (dY - 2); y++)
		for(int x = 2; x < (dX - 2); x++)
		{
			int pos = y * m_dX + x;
			if (data[pos] == 1)
			{
				// modifiers
				int toRight = data[pos + 1];
				int toLeft = data[pos - 1];
				
				// Cells at or below 0, including -1 strips, count as open when choosing a form. A
				// solid cell that is open on its left, upper-left and top and solid on its right
				// becomes a top-left corner; the other three cases mirror this.
				if	( toLeft <= 0 && data[pos - 1 - dX] <= 0 && data[pos - dX] <= 0 && toRight > 0)
				{ dataForm[pos] = FORM_TL; }
					
				else if	(toRight <= 0 && data[pos + 1 - dX] <= 0 && data[pos - dX] <= 0 && toLeft > 0) 
				{ dataForm[pos] = FORM_TR; }
					
				else if	(toRight <= 0 && data[pos + 1 + dX] <= 0 && data[pos + dX] <= 0 && toLeft > 0) 
				{ dataForm[pos] = FORM_BR; }
					
				else if	( toLeft <= 0 && data[pos - 1 + dX] <= 0 && data[pos + dX] <= 0 && toRight > 0)
				{ dataForm[pos] = FORM_BL; }
			}
		}

		// theme-dependent
		if (theme == scriptGeneratorSettings.THEME_DARK_CAVE) // volcano surface
		{
			brickTypeSurface = scriptLand.TYPE_LAVA;
			for(int y = dY - 1; y > (dY - 5); y--)
			for(int x = 0; x < dX; x++)
			{
				int pos = y * dX + x;
				if (data[pos] == 0)
				{ 
					data[pos] = 1; 
					dataType[pos] = brickTypeSurface;
					mask[pos] = 0;
				}
				dataForm[pos] = FORM_BLOCK;
			}
		}
	}
	
	[Obfuscate]
	public float GetMinedPercentage()
	{
		float mined = GetMinedCount();
		return mined / (m_dX * m_dY);
	}

	[Obfuscate]
	public int GetMinedCount()
	{
		int mined = 0;
		for (int i = 0; i < m_dX * m_dY; i++)
		{ if (m_levelData[i] == 0) mined++; }
		return mined;
	}
	
	[Obfuscate]
	public string GetLevelAsString()
	{
		int backgroundType = 0;
		int backgroundModifier = 0;
		int gravity = 0;
		if (m_theme == scriptGeneratorSettings.THEME_ALIEN_WORLD)
		{backgroundType = 0; backgroundModifier = 3; gravity = 40;}
		
		else if (m_theme == scriptGeneratorSettings.THEME_DARK_CAVE)
		{backgroundType = 1; backgroundModifier = 2; gravity = 60;}
		
		else if (m_theme == scriptGeneratorSettings.THEME_DEEP_SPACE)
		{backgroundType = 2; backgroundModifier = 0; gravity = 15;}
		
		else if (m_theme == scriptGeneratorSettings.THEME_TOY_LAND)
		{backgroundType = 3; backgroundModifier = 1; gravity = 40;}
		
		string output = "cam;0.000;0.000;1600.000;scr;1;1;gra;" + gravity + ";bim;" + backgroundType + ";bgm; " + backgroundModifier + ";";
		// Each cell is 350 units wide. The half extent is 176, one unit more than half a cell, so
		// neighbouring polygons overlap by 2 units.
		float step = 350.0f;
		float offset = step * 0.5f + 1.0f;
		m_step = step;
		m_offset = offset;
		string offsetLow = f2S(-offset);
		string offsetHigh = f2S(offset);
		
		int[] data = m_levelData;
		int[] dataType = m_levelDataType;
		int[] dataForm = m_levelDataForm;
		int[] mask = m_levelMask;
		
		int dX = m_dX;
		int dY = m_dY;
		int halfX = dX >> 1;
		int halfY = dY >> 1;
		int wallType = scriptLand.TYPE_BORDER_STONE;
		
		// Toy land changes every wall-typed cell to rubber, and wallType follows, so spawn spots
		// below still find their wall cells.
		if (m_theme == scriptGeneratorSettings.THEME_TOY_LAND)
		{
			int dXY = dX * dY;
			int brickTypeTunnels = scriptLand.TYPE_RUBBER;
			for(int i = 0; i < dXY; i++)
			{
				if (dataType[i] == wallType)	
				{dataType[i] = brickTypeTunnels;}
			}
			wallType = brickTypeTunnels;
		}
		
		int ptr = 0;
		float color = 0.0f;
		
		for(int j = 0; j < dY; j++)
		{
			for(int i = 0; i < dX; i++)
			{
				int value = data[ptr];
				// Only cells equal to 1 are emitted; -1 strips and open cells produce no geometry.
				if (value == 1)
				{
					int type = dataType[ptr];
					// Positions are centred on the grid, and y is negated so that row 0 is at the
					// top: with dX 64 and i = 0, x = -32 * 350 = -11200.
					float x = (i - halfX) * step;
					float y = -(j - halfY) * step;					
					output += "aA;" + f2S(x) + ";" + f2S(y) + ";" + type + ";" + scriptMisc.FloatToString(color, 3) + ";";
					int form = dataForm[ptr];
					if (form == FORM_BLOCK)
					{						
						int countI = i;
						int countPtr = ptr;
						int count = 0;
						// Merges up to 6 consecutive block cells of the same type into one polygon
						// with 2 + 2 * count vertices, relative to the first cell. For count 3 the
						// vertices are (-176,-176), (176,-176), (526,-176), (876,-176), (876,176),
						// (526,176), (176,176), (-176,176).
						while(countI < dX && count < 6)
						{
							if (data[countPtr] == 1 && dataType[countPtr] == type && dataForm[countPtr] == form)
							{countI++; countPtr++; count++;}
							else {break;}
						}
						countI--;
						int range = countI - i;
						output += (4 + range * 2) + ";";
						output += offsetLow + ";" + offsetLow + ";";
						range++;

						// top
						float verticalOffset = offset;
						for(int cell = 0; cell < range; cell ++)
						{
							output += f2S(verticalOffset) + ";" + offsetLow + ";";
							verticalOffset += step;
						}
						// bottom
						for(int cell = 0; cell < range; cell ++)
						{
							verticalOffset -= step;
							output += f2S(verticalOffset) + ";" + offsetHigh + ";";
						}

						output += offsetLow + ";" + offsetHigh + ";";
						range--;
						// Skips the merged cells; the loop increments then step past the last one.
						// color advances once per polygon.
						ptr += range;
						i += range;
					}
					else if (form == FORM_TL){output += "3;"; output += offsetLow + ";" + offsetLow + ";"; output += offsetHigh + ";" + offsetLow + ";"; output += offsetHigh + ";" + offsetHigh + ";";}
					else if (form == FORM_TR){output += "3;"; output += offsetHigh + ";" + offsetLow + ";"; output += offsetLow + ";" + offsetLow + ";"; output += offsetLow + ";" + offsetHigh + ";";}
					else if (form == FORM_BR){output += "3;"; output += offsetHigh + ";" + offsetHigh + ";"; output += offsetLow + ";" + offsetHigh + ";"; output += offsetLow + ";" + offsetLow + ";";}
					else if (form == FORM_BL){output += "3;"; output += offsetLow + ";" + offsetHigh + ";"; output += offsetHigh + ";" + offsetHigh + ";"; output += offsetHigh + ";" + offsetLow + ";";}
					
					// The colour value grows by 0.011 per emitted shape and wraps to 0 at the end
					// of a row once it passes 10.
					color += 0.011f;
				}
				ptr++;
			}
			if (color > 10.0f) color = 0.0f;
		}
				
		// players
		int freeTop = 0;
		int[] freeTopX = new int[dX * dY];
		int[] freeTopY = new int[dX * dY];
		
		int eraseFromCandidatesN = 0;
		int[] eraseFromCandidatesX = new int[dX * dY];
		int[] eraseFromCandidatesY = new int[dX * dY];
		
		for(int j = 2; j < dY - 2; j++)
		{
			for(int i = 2; i < dX - 2; i++)
			{
				int pos = j * dX + i;
				int posBelow = pos + dX;
				// A spawn spot is an open cell directly above a solid full block of the wall type.
				// It is marked -1 in m_levelData, which removes it from GetMinedCount and from any
				// later call.
				if (// player free top
					(data[pos] == 0) && 
					(data[posBelow] == 1 && dataType[posBelow] == wallType && dataForm[posBelow] == FORM_BLOCK))
				{
					// reserve as used
					data[pos] = -1;
					freeTopX[freeTop] = i;
					freeTopY[freeTop] = j;
					freeTop++;
				}
				else if (mask[pos] == 1 && dataForm[posBelow] == FORM_BLOCK)
				{
						eraseFromCandidatesX[eraseFromCandidatesN] = i;
						eraseFromCandidatesY[eraseFromCandidatesN] = j;
						eraseFromCandidatesN++;
				}
			}
		}
				
		for(int player = 0; player < m_playersN; player++)
		{
			// Used spots have their X set to -1. With no spots, Next(0,0) returns 0, every try
			// fails, and m_bad is set after 65 tries.
			int where = -1;
			int tries = 0;
			while(true)
			{
				where = m_random.Next(0, freeTop);
				if (where < freeTop && freeTopX[where] >= 0)
				{
					float x = (freeTopX[where] - halfX) * step;
					// Subtracting offset moves y to the lower edge of the open cell, which is the
					// top surface of the block beneath it.
					float y = -(freeTopY[where] - halfY) * step - offset; 
					
					// point remove from list
					freeTopX[where] = -1;
					
					output += "a2;" + f2S(x) + ";" + f2S(y + 8.0f) + ";" + "0;50;" + 		"b;" + f2S(x + 145.0f) + ";" + f2S(y + 33.0f + 5.0f) + ";";
					output += "a1;" + f2S(x) +         ";" + f2S(y + 30.0f + 5.0f) + ";";
					break;
				}
				
				// dead end
				tries++;
				if (tries > 64) {m_bad = true; break;}
			}
		}

		// game items		
		if (m_gunTurrets > 0)
		{output += AddPhysicsObjects(m_gunTurrets, scriptEditorPhysicsObject.TYPE_TURRET_GUN, freeTopX, freeTopY, freeTop);}

		if (m_rocketTurrets > 0)
		{output += AddPhysicsObjects(m_rocketTurrets, scriptEditorPhysicsObject.TYPE_TURRET_ROCKET, freeTopX, freeTopY, freeTop);}

		if (m_ufos > 0)
		{output += AddPhysicsObjects(m_ufos, scriptEditorPhysicsObject.TYPE_UFO, eraseFromCandidatesX, eraseFromCandidatesY, eraseFromCandidatesN, 2);}
			
		// return
		return output;
	}

	[Obfuscate]
	private string AddPhysicsObjects(int amount, int type, int[] placesX, int[] placesY, int placesN, int amountMultiplier = 1)
	{
		// The item count is drawn inclusively from the AMOUNTS_MIN and AMOUNTS_MAX entries for the
		// amount index, each scaled by amountMultiplier; UFOs pass 2.
		int count = m_random.Next(scriptGeneratorSettings.AMOUNTS_MIN[amount] * amountMultiplier, scriptGeneratorSettings.AMOUNTS_MAX[amount] * amountMultiplier + 1);
		string output = string.Empty;
		
		int halfX = m_dX >> 1;
		int halfY = m_dY >> 1;
		float step = m_step;
		float offset = m_offset;
		
		// placesN includes spots already taken, so this check can pass while too few free spots
		// remain; the try limit below then sets m_bad.
		if (count > placesN)
		{m_bad = true; return output;}
		
		for(int i = 0; i < count; i++)
		{
			int where = -1;
			int tries = 0;
			while(true)
			{
				where = m_random.Next(0, placesN);
				if (placesX[where] >= 0)
				{
					float x = (placesX[where] - halfX) * step;
					float y = -(placesY[where] - halfY) * step;
					// Turrets sit on the block surface; UFOs stay at the cell centre.
					if (type == scriptEditorPhysicsObject.TYPE_TURRET_GUN || type == scriptEditorPhysicsObject.TYPE_TURRET_ROCKET)
					{y -= offset;}
					
					// point remove from list
					placesX[where] = -1;
					
					output += "a3+;" + f2S(x) + ";" + f2S(y + 80.0f) + ";"  + type + ";30;0;1;";
					break;
				}
				
				// dead end
				tries++;
				if (tries > 64) {m_bad = true; return output;}
			}
		}
		return output;
	}
	
	[Obfuscate]
	private static string f2S(float val, int decimals = 1)
	{
		// Truncates toward zero and ignores decimals: -176.0 gives "-176", 175.9 gives "175".
		return string.Empty + (int)(val);
	}
	
	public static bool sm_running = false;
}
