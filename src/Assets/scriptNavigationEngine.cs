/*
 * Builds and maintains a coarse occupancy grid of the play area for AI bots, and all of it pauses
 * while scriptGameController.sm_aiBotsN is zero or less. FixedUpdate steps m_state through three
 * setup stages. First it sizes and allocates the grid once the game is on. Then it sphere-casts
 * every cell in batches to mark blocked ones in m_map. Then it raises m_expense inside gravity
 * fields. Once ready, areas queued through the static UpdateMap_NNUKE overloads are re-tested on a
 * later frame, and the static members reach the grid only through sm_this.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Obfuscar;

public class scriptNavigationEngine : MonoBehaviour 
{
		/// <summary>
		/// Set by Awake and cleared by OnDisable, so the static methods that reach the grid through
		/// it need an enabled instance.
		/// </summary>
		static scriptNavigationEngine sm_this = null;

	/// <summary>
	/// Setup stages in order: each stage adds one to m_state when it finishes, and
	/// AllocateTileMap_NNUKE jumps straight to STATE_READY when there is no land.
	/// </summary>
	public const int STATE_INIT_0 	= 0;
	public const int STATE_INIT_1 	= 1;
	public const int STATE_INIT_2	= 2;
	public const int STATE_READY	= 3;
	
		public int m_state;
	
		/// <summary>
		/// Resume point of the batched cell scan in CalculateWorldMap_NNUKE, kept between
		/// FixedUpdate calls and reset to zero when the scan completes.
		/// </summary>
		int m_cellY;
		int m_cellX;

		public scriptGameController m_gameController;
		/// <summary>
		/// One flag per cell, row-major with index y * m_mapNX + x, true where the sphere cast
		/// found land other than water, a live star or mine object, or a live mine bullet.
		/// </summary>
		public bool[] m_map;
		public int m_mapNX;
		public int m_mapNY;
		/// <summary>
		/// World bounds of the grid after padding and truncation to whole cells, set so that each
		/// max equals its min plus the cell count times 160.
		/// </summary>
		public float m_mapMinX;
		public float m_mapMinY;
		public float m_mapMaxX;
		public float m_mapMaxY;
		public float m_mapDX;
		public float m_mapDY;
		/// <summary>
		/// Per-cell cost with the same indexing as m_map; cells inside a gravity field get 100 and
		/// the rest keep the default zero.
		/// </summary>
		public float[] m_expense;
		/// <summary>
		/// Queued world rectangles packed as minX, minY, maxX, maxY in x, y, z, w.
		/// </summary>
		List<Vector4> m_pendingAreas = new List<Vector4>();
		/// <summary>
		/// Frame of the most recent queue request; the queue is drained only on a later frame.
		/// </summary>
		int m_pendingFrame;
		static readonly byte[] EXPENSE_MASK = new byte[]
		{
			2, 2, 2, 2, 2, 2, 
			7, 7, 7, 2, 2, 
			7, 0, 7, 2, 2,
			7, 7, 7, 2, 2, 
			2, 2, 2, 2, 2
		};
	
		/// <summary>
		/// Half the side of a square cell, so cells are 160 world units wide and each sphere cast
		/// covers the cell's inscribed circle.
		/// </summary>
		public const float CELL_RADIUS  = 80.0f;
		/// <summary>
		/// Cells sphere-cast per FixedUpdate during the STATE_INIT_1 scan, spreading the physics
		/// queries over several steps.
		/// </summary>
		const int CELLS_PER_ITERATION	= 64;
	
		void Awake()
		{
			sm_this = this;
		}

    	void OnDisable()
    	{
			sm_this = null;
    	}

		void FixedUpdate () 
		{
			// Without AI bots no navigation data is needed, so setup and queued updates both wait.
			if(scriptGameController.sm_aiBotsN <= 0)
				return;

			switch(m_state)
			{
				case STATE_INIT_0:
				{
					AllocateTileMap_NNUKE();
				}
				break;
			
				case STATE_INIT_1:
				{
					CalculateWorldMap_NNUKE();
				}
				break;
			
				case STATE_INIT_2:
				{
					CalculateExpenseMap_NNUKE();
				}
				break;
			
				case STATE_READY:
				{
					// Strictly greater: areas queued during this frame wait for the next one, and
					// each new request pushes the whole queue back again.
					if(m_pendingAreas.Count > 0 && Time.frameCount > m_pendingFrame)
					{
						foreach(Vector4 a in m_pendingAreas)
							TestArea_NNUKE(a.x, a.y, a.z, a.w);
						m_pendingAreas.Clear();
					}
				}
				break;
			};
		}

		[Obfuscate]
		void CalculateExpenseMap_NNUKE()
		{
			// With no physics objects there can be no gravity fields, so the stage ends at once.
			List<Transform> pE_List = scriptEditorPhysicsObject.sm_instances;
			if(pE_List == null || pE_List.Count <= 0)
			{
				m_state+=1;
				return;
			}
		
			foreach(Transform t in pE_List)
			{
				scriptEditorPhysicsObject pScript = t.GetComponent<scriptEditorPhysicsObject>();
				if(pScript.m_type != scriptEditorPhysicsObject.TYPE_GRAVITY_FIELD)
					continue;
		
				Vector3 pos = t.position;
				// Field radius in world units is 13 times the object's scale, e.g. scale 20 gives
				// 260.
				float fieldRadius = pScript.m_scale * 13.0f;

				float cX = pos.x;
				float cY = pos.y;

				// Quad
				float q_minX = cX - fieldRadius;
				float q_maxX = cX + fieldRadius;
				float q_minY = cY - fieldRadius;
				float q_maxY = cY + fieldRadius;

				// Set min to map pos
				cX -= m_mapMinX;
				cY -= m_mapMinY;

				q_minX -= m_mapMinX;
				q_minY -= m_mapMinY;

				q_maxX -= m_mapMinX;
				q_maxY -= m_mapMinY;

				// Get map cell size
				const float INV_CELL_DIAMETER = 1.0f / (CELL_RADIUS*2.0f);

				// Size of the circle in map cells
				fieldRadius *= INV_CELL_DIAMETER;

				// Position of the circle
				int cCX = (int)(cX * INV_CELL_DIAMETER);
				int cCY = (int)(cY * INV_CELL_DIAMETER);

			    int nX1 = (int)(q_minX * INV_CELL_DIAMETER);
			    int nY1 = (int)(q_minY * INV_CELL_DIAMETER);
				int nX2 = (int)(q_maxX * INV_CELL_DIAMETER);
				int nY2 = (int)(q_maxY * INV_CELL_DIAMETER);

				// Scan the bounding square, skip cells outside the grid and keep those inside the
				// radius: with 1.625 cells, offset (1,1) gives 2 <= 2.64 and is kept, while (2,0)
				// gives 4 and is skipped.
				for(int outerY=nY1; outerY<=nY2; outerY+=1)
				{
					for(int outerX=nX1; outerX<=nX2; outerX+=1)
				    {
						if(outerX < 0 || outerY < 0 || outerX >= m_mapNX || outerY >= m_mapNY)
							continue;
				
						int newX = outerX - cCX;
						int newY = outerY - cCY;
					
						// Check if in the circle
						if(newX*newX + newY*newY > fieldRadius * fieldRadius)
							continue;
				
						// Index the cell
						int i = outerY * m_mapNX + outerX;

						// Expense value
						m_expense[i] = 100.0f;
					}
				}
			}
		
			// Reached from STATE_INIT_2, so this moves the engine to STATE_READY.
			m_state +=1;
		}
	
	
		[Obfuscate]
		public static void UpdateMap_NNUKE(float pX, float pY, float radius)
		{
			// A circle is queued as its bounding square, since the grid is re-tested by whole
			// rectangles.
			if(scriptGameController.sm_aiBotsN <= 0)
				return;
		
			float minX = (pX - radius);
			float maxX = (pX + radius);
			float minY = (pY - radius);
			float maxY = (pY + radius);
		
			UpdateMap_NNUKE(minX, minY, maxX, maxY);
		}

		// Land carves its hole in its next Update and drops its old pieces at the end of that frame: the cells are re-tested a frame later.
		[Obfuscate]
		public static void UpdateMap_NNUKE(float minX, float minY, float maxX, float maxY)
		{
			if(scriptGameController.sm_aiBotsN <= 0)
				return;

			// Nothing is tested here; areas queued before setup finishes stay queued until
			// FixedUpdate reaches STATE_READY.
			sm_this.m_pendingAreas.Add(new Vector4(minX, minY, maxX, maxY));
			sm_this.m_pendingFrame = Time.frameCount;
		}

		[Obfuscate]
		static void TestArea_NNUKE(float minX, float minY, float maxX, float maxY)
		{
			if(scriptGameController.sm_aiBotsN <= 0)
				return;

			// Shift to grid-local coordinates and divide by the 160-unit cell width to get an
			// inclusive cell range. For example, world x 300 with m_mapMinX -820 gives 1120 / 160
			// = column 7. Cells outside the grid are rejected by TestAndMarkCell_NNUKE.
			minX -= sm_this.m_mapMinX;
			minY -= sm_this.m_mapMinY;
			maxX -= sm_this.m_mapMinX;
			maxY -= sm_this.m_mapMinY;

			const float INV_CELL_DIAMETER = 1.0f / (CELL_RADIUS*2.0f);
		
			int nX1 = (int)(minX * INV_CELL_DIAMETER);
			int nY1 = (int)(minY * INV_CELL_DIAMETER);
			int nX2 = (int)(maxX * INV_CELL_DIAMETER);
			int nY2 = (int)(maxY * INV_CELL_DIAMETER);

			for(int outerY=nY1; outerY<=nY2; outerY+=1)
			{
				for(int outerX=nX1; outerX<=nX2; outerX+=1)
					sm_this.TestAndMarkCell_NNUKE(outerX, outerY);
			}
		}
	
		[Obfuscate]
		public void TestAndMarkCell_NNUKE(int cX, int cY)
		{
			// Out-of-range coordinates are ignored, which lets callers pass unclamped ranges.
			if(cX < 0 || cY < 0 || cX >= m_mapNX || cY >= m_mapNY)
				return;

			// Test if cell is empty
			float cell_minX = CELL_RADIUS; // Just radius
			float cell_length = cell_minX + cell_minX;	// Just radius
			// World center of the cell: with m_mapMinX -820, column 0 is centered at -740.
			float cell_offsetX = m_mapMinX + cX * cell_length + cell_minX;
			float cell_offsetY = m_mapMinY + cY * cell_length + cell_minX;
			
			// Perform raycasts, see if there are objects and match with whitelist
			bool mapValue = false;
			bool expenseValue = false;

			{
				// Sweeps a sphere of the cell's half width from z = -1000 along +z, reporting
				// colliders that lie further along +z inside the cell's circle.
				RaycastHit[] hits = Physics.SphereCastAll(new Vector3(cell_offsetX, cell_offsetY, -1000.0f), cell_minX, new Vector3(0.0f, 0.0f, 1.0f));
				
				foreach(RaycastHit hit in hits)
				{
					bool foundSomething = false;
					Transform hitTransform = hit.transform;
					GameObject hitObject = hitTransform.gameObject;
					
					string tag = hitObject.tag;
					switch(tag)
					{
						case "Land":
						{
							// If it's a base, ignore it
							scriptLand pScript = hitObject.GetComponent<scriptLand>();
							if(pScript.m_type != scriptLand.TYPE_WATER)
								foundSomething = true;
						}
						break;
		
						case "PhysicsObject":
						{
							scriptEditorPhysicsObject pScript = hitObject.GetComponent<scriptEditorPhysicsObject>();
							int pType = pScript.m_type;
							// continue moves to the next hit, so dead objects never block a cell.
							if(pScript.m_dead)
								continue;
							
							switch(pType)
							{
								case scriptEditorPhysicsObject.TYPE_STAR:
								case scriptEditorPhysicsObject.TYPE_MINE:
								{
									foundSomething = true;
								}
								break;
							}
						}
						break;
			
						case "Bullet":
						{
							scriptBullet pScript = hitObject.GetComponent<scriptBullet>();
							if(pScript.m_dead)
								continue;

							int pType = pScript.m_type;
							switch(pType)
							{
								case scriptBullet.TYPE_MINE:
								{
									foundSomething = true;
								}
								break;
							};
						}
						break;
					};
					
					// If hit something that will not be voted, mark the cell
					if(foundSomething)
					{
						mapValue = true;
					}
				}
			}

			int id = cY * m_mapNX + cX;
			// Written on every test, so a cell turns free again once its blockers are gone.
			m_map[id] = mapValue;
			if(expenseValue)
				m_expense[id] = 15.0f;
		}

		[Obfuscate]
		void CalculateWorldMap_NNUKE()
		{
			// Visits cells row by row from the saved m_cellX and m_cellY, returning after 64
			// tests; a 13 x 10 grid takes three calls of 64, 64 and 2 cells.
			int cell_Count = 0;

			while(m_cellY < m_mapNY)
			{
				while(m_cellX < m_mapNX)
				{
					TestAndMarkCell_NNUKE(m_cellX, m_cellY);
			
					m_cellX += 1;
					cell_Count+= 1;
				
					if(cell_Count >= CELLS_PER_ITERATION) 
						return;
				}
		
				m_cellY += 1;
				m_cellX = 0;
			}
		
			// Cursor goes back to the origin before the stage advances.
			m_cellY = 0;
			m_cellX = 0;
		
			// Next state!
			m_state += 1;
		}

		[Obfuscate]
		void AllocateTileMap_NNUKE()
		{
			// Polled each FixedUpdate until the game starts, since the tagged objects that define
			// the bounds must exist first.
			if(!m_gameController.m_gameIsOn)
			{
				return;
			}
		
			int landCount = 0;
			GameObject [] objects = UnityEngine.Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];
			// Sentinel start values so the first tagged object sets all four bounds.
			const float maxInt = 1000000000.0f;
			float minX = maxInt;
			float minY = maxInt;
			float maxX = -minX;
			float maxY = -minY;
			foreach (GameObject go in objects) 
			{
				float pX = go.transform.position.x;
				float pY = go.transform.position.y;
				
				string tag = go.tag;
				switch(tag)
				{
					// These widen the bounds only by their position, while land contributes its
					// whole m_aabb offset by its position.
					case "Base":
					case "SpawnPoint":
					case "PhysicsObject":
					{
						if(minX > pX)
							minX = pX;
						if(minY > pY)
							minY = pY;
						if(maxX < pX)
							maxX = pX;
						if(maxY < pY)
							maxY = pY;
					}
					break;
			
					case "Land":
					{
						scriptLand pScript = go.GetComponent<scriptLand>();
						Rect aabb = pScript.m_aabb;

						float aabb_minX = aabb.xMin + pX;
						if(minX > aabb_minX)
							minX = aabb_minX;
						aabb_minX = aabb.yMin + pY;
						if(minY > aabb_minX)
							minY = aabb_minX;

						aabb_minX = aabb.xMax + pX;
						if(maxX < aabb_minX)
							maxX = aabb_minX;
						aabb_minX = aabb.yMax + pY;
						if(maxY < aabb_minX)
							maxY = aabb_minX;
					
						landCount += 1;
					}
					break;
				};
			}

			// Without land there is nothing to mark, so the grid is not built and the engine goes
			// straight to STATE_READY.
			if(landCount <= 0)
			{
				m_state = STATE_READY;
				return;
			}

			const float CELL_DIAM = CELL_RADIUS*2.0f;
		
			// Leave 2 cells in each direction. No need to waste a lot of time on this.
			minX -= (CELL_DIAM * 2.0f);
			minY -= (CELL_DIAM * 2.0f);
			maxX += (CELL_DIAM * 2.0f);
			maxY += (CELL_DIAM * 2.0f);
		
			const float cellLenX = CELL_DIAM;
			const float cellLenY = CELL_DIAM;
		
			m_mapMinX = minX; 
			m_mapMinY = minY;
			m_mapMaxX = maxX;
			m_mapMaxY = maxY;
		
			m_mapDX = (maxX - minX);
			m_mapDY = (maxY - minY);
			// Truncate to whole cells: 2140 / 160 = 13.375 gives 13 columns, so m_mapDX becomes
			// 2080 and m_mapMaxX becomes -820 + 2080 = 1260, trimming the far edge.
			m_mapNX = (int)(m_mapDX / cellLenX);
			m_mapNY = (int)(m_mapDY / cellLenY);
		
			m_mapDX = m_mapNX * cellLenX;
			m_mapDY = m_mapNY * cellLenY;
		
			m_mapMaxX = m_mapMinX + m_mapDX;
			m_mapMaxY = m_mapMinY + m_mapDY;
		
			m_map = new bool[m_mapNY * m_mapNX];
			m_expense = new float[m_mapNY * m_mapNX];
			if(m_map == null || m_expense == null)
			{
				m_state = STATE_READY;
				return;
			}
			
			// Move to first processing stage
			m_state+=1;
		}
}
