using UnityEngine;
using System.Collections.Generic;
using ClipperLib;

/// <summary>
/// Script attached to every land piece in the game.
/// </summary>
public sealed class scriptLand : MonoBehaviour
{
	// Constants

	public static readonly float[] COLLISION_SPEED_DAMAGE_THRESHOLD = new float[] { 200f, 200f, 200f, 200f, 200f, 200f, 999f, 999f, 200f, 0f, 999f };

	/// <summary>
	/// Pieces left by an explosion with a Clipper area below this, in squared IntPoint units, are
	/// destroyed at once.
	/// </summary>
	private const double AUTO_KILL_AREA_LIMIT = 1000.0;

	// Types

	public const int TYPE_NONE             = -1;
	/// <summary>
	/// TYPE_* values index every per-type table below, so each table needs 11 entries in this
	/// order. TYPE_NONE must never be used as an index.
	/// </summary>
	public const int TYPE_GRASS            = 0; 
	public const int TYPE_STONE            = 1; 
	public const int TYPE_BORDER_STONE     = 2; 
	public const int TYPE_SAND             = 3; 
	public const int TYPE_METAL            = 4; 
	public const int TYPE_REFLECTOR        = 5; 
	public const int TYPE_WATER            = 6; 
	public const int TYPE_RUBBER           = 7; 
	public const int TYPE_COTTON           = 8; 
	public const int TYPE_LAVA             = 9; 
	public const int TYPE_BACKGROUND_MASK  = 10;

    /// <summary>
    /// A multiplier of 0 makes that type immune to explosions, because NNUKE_HandleExplosion then
    /// returns false.
    /// </summary>
    public static readonly float[] EXPLOSION_RADIUS_MULTIPLIERS = new float[] {
        1.0f, // TYPE_GRASS
        0.5f, // TYPE_STONE
		0f, // TYPE_BORDER_STONE
        0.85f, // TYPE_SAND
        0.5f, // TYPE_METAL
        0f, // TYPE_REFLECTOR
        0f, // TYPE_WATER
        0f, // TYPE_RUBBER
        1f, // TYPE_COTTON
        0f, // TYPE_LAVA
		0f // TYPE_BACKGROUND_MASK
    };

    public static readonly float[] COLLISION_DAMAGE_MULTIPLIERS = new float[] {
        0.5f, // TYPE_GRASS
        1f, // TYPE_STONE
        1f, // TYPE_BORDER_STONE
        0.65f, // TYPE_SAND
        1f, // TYPE_METAL
        1f, // TYPE_REFLECTOR
        0f, // TYPE_WATER
        0f, // TYPE_RUBBER
        0f, // TYPE_COTTON
        100f, // TYPE_LAVA
		0f // TYPE_BACKGROUND_MASK
    };

    public static readonly bool[] COLLISION_DAMAGE_ALWAYS = new bool[] {
        false, // TYPE_GRASS
        false, // TYPE_STONE
        false, // TYPE_BORDER_STONE
        false, // TYPE_SAND
        false, // TYPE_METAL
        false, // TYPE_REFLECTOR
        false, // TYPE_WATER
        false, // TYPE_RUBBER
		false, // TYPE_COTTON
        true, // TYPE_LAVA
		false // TYPE_BACKGROUND_MASK
    };

    public static readonly float[] TEXTURE_MAP_UV_SCALE = new float[] {
		0.0020f, // TYPE_GRASS
        0.0010f, // TYPE_STONE
        0.0010f, // TYPE_BORDER_STONE
        0.001f * 1.5f, // TYPE_SAND
        0.0010f * 3f, // TYPE_METAL
        0.0010f, // TYPE_REFLECTOR
        0.0010f, // TYPE_WATER
        0.0010f, // TYPE_RUBBER
		0.0010f, // TYPE_COTTON
        0.0010f, // TYPE_LAVA
		0.0010f // TYPE_BACKGROUND_MASK
    };

	/// <summary>
	/// The polygon transform.
	/// </summary>
	private Transform m_polygonManager;

	/// <summary>
	/// Is there an explosion on this frame?
	/// </summary>
	private bool m_explosion;

	/// <summary>
	/// The explosion radius.
	/// </summary>
	private float m_explosionRadius;

	/// <summary>
	/// The explosion position.
	/// </summary>
	private Vector2 m_explosionPosition;

	/// <summary>
	/// Added in Awake and removed in OnDisable. A piece that is disabled and enabled again is not
	/// added back.
	/// </summary>
	public static List<Transform> sm_instances = new List<Transform>();

	/// <summary>
	/// The list of polygons describing the object.
	/// </summary>
	public List<List<IntPoint>> m_polygons = new List<List<IntPoint>>( 1 );
	
	/// <summary>
	/// The types.
	/// </summary>
	public int m_type = TYPE_BORDER_STONE;
	
	/// <summary>
	/// The bounding box of all polygons in the polygons list
	/// </summary>
	public Rect m_aabb = new Rect( 0f, 0f, 0f, 0f );

	/// <summary>
	/// How thick this polygon will appear on the background - depends on the level (world space)
	/// </summary>
	public float m_depth = 5.0f;

	/// <summary>
	/// The prefab rubble.
	/// </summary>
	public Transform m_prefabRubble;

	// methods
	
	void Start()
	{
		// Get the polygon manager

		m_polygonManager = GameObject.Find( "Polygon Manager" ).transform;
	}

	void Awake()
	{
		sm_instances.Add( transform );
	}

	void OnDisable()
	{
		sm_instances.Remove( transform );
	}

	/// <summary>
	/// Recalculates the A AB.
	/// </summary>
	public void RecalculateAABB()
	{
		m_aabb = calculateAABB( gameObject );
	}

	/// <summary>
	/// Calculates the AABB for a gameObject
	/// </summary>
	/// <returns>The AA bb.</returns>
	/// <param name="gO">GameObject</param>
	public static Rect calculateAABB( GameObject gO )
	{
		MeshFilter l_mF = gO.GetComponent<MeshFilter>();

		return calculateAABB( l_mF.mesh.vertices );
	}

	/// <summary>
	/// Calculates the AABB for a list of vetices.
	/// 
	/// Private as this should not be used out of this class since it doesn't take into account the transform of the land game object.
	/// </summary>
	/// <returns>The AA bb.</returns>
	/// <param name="vertices">Vertices.</param>
	static private Rect calculateAABB( Vector3[] vertices )
	{
		// Check is valid

		if ( vertices == null || vertices.Length <= 0 )
		{
			return new Rect( 0f, 0f, 0f, 0f );
		}		
		
		Vector3 l_currentVector = vertices[0];
		
		// Seeding with the first vertex keeps the origin out of the box unless some vertex lies
		// there.
		Rect l_aABB = new Rect( l_currentVector.x, l_currentVector.y, 0f, 0f );
		l_aABB.xMin = l_currentVector.x;
		l_aABB.xMax = l_currentVector.x;
		l_aABB.yMin = l_currentVector.y;
		l_aABB.yMax = l_currentVector.y;
		
		// Loop through all and update AABB if needs be
		
		int l_count = vertices.Length;
		
		for( int i = 0 ; i < l_count ; i++ )
		{
			l_currentVector = vertices[i];
			
			if ( l_aABB.xMin > l_currentVector.x )
			{
				l_aABB.xMin = l_currentVector.x;
			}
			
			if ( l_aABB.xMax < l_currentVector.x )
			{
				l_aABB.xMax = l_currentVector.x;
			}
			
			if ( l_aABB.yMin > l_currentVector.y )
			{
				l_aABB.yMin = l_currentVector.y;
			}
			
			if ( l_aABB.yMax < l_currentVector.y )
			{
				l_aABB.yMax = l_currentVector.y;
			}
		}

		return l_aABB;
	}

	/// <summary>
	/// Uses only the first polygon. Each point is scaled, then offset, then truncated to long;
	/// (1000, 0) with multiplier 0.05 and offset (10, 20) gives (60, 20).
	/// </summary>
	public static List<List<IntPoint>> offsetPolygon( List<List<IntPoint>> vertices, Vector2 offset, float multiplier )
	{
		// Scale and offset the first polygon of the list

		List<IntPoint> l_points = vertices[0];

		List<List<IntPoint>> l_pointList = new List<List<IntPoint>>( 1 );
		l_pointList.Add( new List<IntPoint>( l_points.Count ) );
		
		List<IntPoint> l_pointListZero = l_pointList[0];
		
		for ( int i = 0 ; i < l_points.Count ; i++ )
		{
			l_pointListZero.Add( new IntPoint( (long)( l_points[i].X * multiplier + offset.x ), (long)( l_points[i].Y * multiplier + offset.y ) ) );
		}
		
		return l_pointList;
	}

	/// <summary>
	/// Updates the depth of the object
	/// </summary>
	public void UpdateDepth()
	{
        // Depth 5 gives 500 + 100 = 600, and water gives 500 + 3500 = 4000. A background mask
        // ignores the ×100 and gives 1 + 5 = 6. Depths less than 0.01 apart share a queue.
        int l_queue = (int)( m_depth * 100f ); // Multiply by 100 - multiple land same depth at same time...
        
        if ( m_type == TYPE_WATER )
        {
            l_queue += 3500;
        }
        else if ( m_type == TYPE_BACKGROUND_MASK )
        {
            l_queue = 1 + (int)m_depth;
        }
        else
        {
            l_queue += 100;
        }

		if ( GetComponent<Renderer>().material.renderQueue != l_queue )
		{
			GetComponent<Renderer>().material.renderQueue = l_queue;
		}
	}

	/// <summary>
	/// Update is called once per frame after Start
	/// </summary>
	void Update()
	{
        UpdateDepth();
		
		if ( m_explosion )
		{
			// Only the last explosion recorded before this frame's Update is handled, since
			// NNUKE_HandleExplosion overwrites position and radius.
			m_explosion = false;

			// Get explosion polygon

			List<List<IntPoint>> l_pointList2 = offsetPolygon( scriptExplosionPolygon.sm_explosionPolygons, m_explosionPosition, m_explosionRadius / 1000.0f );
		
			// Break up the area with the new explosion as a hole

			List<ExPolygon> polygons = new List<ExPolygon>();

			Clipper l_clipper = new Clipper();
			
			l_clipper.AddPolygons( m_polygons, PolyType.ptSubject );
			l_clipper.AddPolygons( l_pointList2, PolyType.ptClip );
			// Only each result's outer outline is used below; holes are ignored.
			l_clipper.Execute( ClipType.ctDifference, polygons );

            // Add rubble...
            
            float l_rubbleMultiplier = scriptSaveGameManager.GetAddRubbleMultiplier();
            
            if ( polygons.Count <= 0 ) // All destroyed?
            {
                // Nothing survived, so rubble is based on the whole original area before this
                // object is destroyed.
                AddRubble( l_rubbleMultiplier, m_explosionPosition, CalculateAABBCenter( m_aabb ) + transform.position, Clipper.Area( m_polygons[0] ) );

                Destroy( gameObject );
            }
            else
			{
				// Create all the new shapes

				scriptPolygonManager m_polygonManagerScript = m_polygonManager.GetComponent<scriptPolygonManager>();

				// Create holes if any

				List<List<IntPoint>> l_pointList = new List<List<IntPoint>>( 1 );
				// The outline from before the explosion, used below to work out the removed chunk
				// for rubble.
				l_pointList.Add( m_polygons[0] );

				for ( int i = 0 ; i < polygons.Count ; i++ )
				{
					List<IntPoint> l_currentPolygon = polygons[i].outer;

                    // Check if is not clockwise...

                    if ( !Clipper.Orientation( l_currentPolygon ) )
                    {
                        scriptMisc.DebugLog( "scriptLand::Update() - POLYGON REVERSED!", true );

                        Clipper.ReversePolygon( l_currentPolygon );
                    }

                    Transform l_transform = gameObject.transform;

					// The first surviving piece reuses this object. Each other piece becomes a new
					// land object with the same type, position and depth.
					if ( i == 0 )
					{
						m_polygonManagerScript.NNUKE_ReplaceMesh( gameObject, l_currentPolygon, m_type );

                        UpdateDepth();
                    }
					else 
					{
						// Create new hole with the new polygons...

                        l_transform = m_polygonManagerScript.NNUKE_CreateLandGameObject( l_currentPolygon, transform.position, m_type );
						
						scriptLand l_landScript = l_transform.GetComponent<scriptLand>();

                        l_landScript.m_depth = m_depth;
                        l_landScript.UpdateDepth();
					}
	
					// Kill land if the area is too small (prevent vertex explosion crash bug? *see notice attached to #PC-198)

					double l_area = Clipper.Area( l_currentPolygon );

					// This check covers the first piece too, so this object itself can be
					// destroyed here.
					if ( l_area < AUTO_KILL_AREA_LIMIT )
					{
                        scriptMisc.DebugLog( "scriptLand::Update() - POLYGON AUTO-KILLED - AREA " + l_area + " TOO SMALL (< " + AUTO_KILL_AREA_LIMIT + ")!", true );
                        
						GameObject.Destroy( l_transform.gameObject );
					}
				}

                // Add rubble...
                
                if ( l_rubbleMultiplier > 0.0f )
                {
                    // Calculate the destroyed part

                    l_clipper = new Clipper();

                    l_clipper.AddPolygons( l_pointList, PolyType.ptSubject );
                    l_clipper.AddPolygons( l_pointList2, PolyType.ptClip );
                    // Old outline intersected with the explosion gives the removed chunk. A
                    // temporary land object is built only to read its AABB, and is destroyed right
                    // after.
                    l_clipper.Execute( ClipType.ctIntersection, polygons );

                    if ( polygons.Count > 0 )
                    {
                        Transform l_transform = m_polygonManagerScript.NNUKE_CreateLandGameObject( polygons[0].outer, transform.position, m_type );

                        scriptLand l_landScript = l_transform.GetComponent<scriptLand>();

                        AddRubble( l_rubbleMultiplier, m_explosionPosition, CalculateAABBCenter( l_landScript.m_aabb ) + l_transform.position, Clipper.Area( polygons[0].outer ) );

                        GameObject.Destroy( l_transform.gameObject );
                    }
                }
			}

			// All done
		}
	}

    public Vector3 CalculateAABBCenter( Rect aabb )
    {
        float o_X = ( aabb.xMin + aabb.xMax ) * 0.5f;
        float o_Y = ( aabb.yMin + aabb.yMax ) * 0.5f;

        return new Vector3( o_X, o_Y, 0f );
    }

    public void AddRubble( float rubbleMultiplier, Vector3 explosionPos, Vector3 pieceCenter, double area )
    {
        // Truncated count: area 10000 with multiplier 1 gives 5 pieces, and any area × multiplier
        // under 2000 gives none.
        int l_amount = (int)( area * rubbleMultiplier / 2000.0 );

        for ( int l_iteration = 0 ; l_iteration < l_amount ; l_iteration++ )
        {
            Vector3 l_randomPos = pieceCenter + new Vector3( Random.Range( -20f, 20f ), Random.Range( -20f, 20f ), 0f );

            Transform l_rubble = Object.Instantiate( m_prefabRubble, l_randomPos, Quaternion.identity ) as Transform;
            l_rubble.GetComponent<Renderer>().material = GetComponent<Renderer>().material;

            // Each piece gets speed 20 aimed from its position toward explosionPos, turned by a
            // random angle of up to ±10°.
            Vector3 l_trajectory = explosionPos - l_randomPos;
            l_trajectory.Normalize();
            l_trajectory *= 20f;

            float l_angle = Random.Range( -1f, 1f ) * 10f;
            
            l_trajectory = Quaternion.Euler( 0f, 0f, l_angle ) * l_trajectory;

            l_rubble.GetComponent<Rigidbody>().velocity = l_trajectory;
        }
    }

	/// <summary>
	/// Handles the explosion - Checks if the explosion has an effect on it...
	/// 
	/// Note: Callers should make sure that pX and pY are NOT NaN
	/// </summary>
	public bool NNUKE_HandleExplosion( float pX, float pY, float radius )
	{
        // This scales the caller's radius by the land type's multiplier before any test.
        radius *= EXPLOSION_RADIUS_MULTIPLIERS[m_type];

        if ( radius <= 0.01f )
        {
            return false;
        }

		// Moves the point into the piece's own space, by position only, to match the mesh-space
		// AABB.
		pX -= transform.position.x;
		pY -= transform.position.y;
		
		Rect l_aABB = m_aabb;
		
		// The box grown by the radius is a coarse test. True means the clip in Update runs, and
		// that clip may still remove nothing.
		if ( pX >= l_aABB.xMin - radius && pX <= l_aABB.xMax + radius && pY >= l_aABB.yMin - radius && pY <= l_aABB.yMax + radius )
		{
			m_explosion = true;
			m_explosionPosition = new Vector2( pX, pY );
			m_explosionRadius = radius;
			
			// Hit!
			
			return true;
		}
		else
		{			
			return false;
		}
	}
}
