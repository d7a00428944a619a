/*
 * Turns integer-coordinate polygons into flat Unity land pieces.
 * NNUKE_ConvertPolygonTo3DTriangleMesh triangulates a polygon into indices, vertices and texture
 * coordinates kept in three private fields. NNUKE_ReplaceMesh reads those fields back through the
 * getters, builds a mesh, flips its winding when needed, computes tangents, and sets up the
 * collider, material, scriptLand data and layer. Both NNUKE_CreateLandGameObject overloads
 * instantiate the prefab and pass it to NNUKE_ReplaceMesh; the editor overload first turns a
 * scriptEditorPolygon's vertices into a polygon with NNUKE_ConvertVector2ToPolygons. The getters
 * hold meaningful data only after a conversion has run.
 */
using System.Collections.Generic;
using UnityEngine;

using ClipperLib;
public sealed class scriptPolygonManager : MonoBehaviour
{
	/// <summary>
	/// Template for every land piece; its MeshFilter's shared mesh also marks a piece whose mesh
	/// has not yet been replaced, so that mesh is never destroyed.
	/// </summary>
	public Transform m_pieceOfLandPrefab;

	/// <summary>
	/// Indexed by land type, like m_physicMaterials; NNUKE_ReplaceMesh picks one of the three
	/// arrays from the saved material quality level.
	/// </summary>
	public Material[] m_materials;
	public Material[] m_materialsLowQuality;
	public Material[] m_materialsLowestQuality;

	public PhysicMaterial[] m_physicMaterials;

	// Algorithm calculates these
	private int[] m_meshIndices;
	/// <summary>
	/// Written together by NNUKE_ConvertPolygonTo3DTriangleMesh and overwritten on each call, so
	/// the getters return the result of the latest conversion only.
	/// </summary>
	private Vector3[] m_vertices3D;
	private Vector2[] m_texCoords2D;
	
	//-----------------------------------------------------------------------
	[Obfuscar.Obfuscate]
	public int[] NNUKE_GetIndices()
	{
		// This is the same array that NNUKE_ReplaceMesh may reorder in place, so after a winding
		// flip it holds the flipped order.
		return m_meshIndices;
	}
	
	//-----------------------------------------------------------------------
	[Obfuscar.Obfuscate]
	public Vector2[] NNUKE_GetTexCoords2D()
	{
		return m_texCoords2D;
	}

	//-----------------------------------------------------------------------
	[Obfuscar.Obfuscate]
	public Vector3[] NNUKE_GetVertices3D()
	{
		return m_vertices3D;
	}

	//-----------------------------------------------------------------------
	[Obfuscar.Obfuscate]
	private void NNUKE_ConvertPolygonTo3DTriangleMesh(List<IntPoint> polygon, Vector3 position, int type)
	{
		// Scale factor for this type, applied to the position-relative coordinates below.
		float uvScale = scriptLand.TEXTURE_MAP_UV_SCALE[type];

		int verticeCount = polygon.Count;
		Vector2[] vertices2D = new Vector2[verticeCount];

		for(int i = 0; i < verticeCount; i++)
		{
			vertices2D[i] = new Vector2((float)polygon[i].X, (float)polygon[i].Y);
		}
		
		// The triangulation indexes into vertices2D, so the 3D vertex and texture arrays below
		// keep the same order and count.
		Triangulator tr = new Triangulator(vertices2D);
		int[] indices = tr.Triangulate();
		
		Vector3[] vertices3D = new Vector3[verticeCount];
		Vector2[] texCoords2D = new Vector2[verticeCount];
		for(int i = 0; i < verticeCount; i++)
		{
			Vector2 vert = vertices2D[i];
			float vertX = vert.x;
			float vertY = vert.y;
			// Every vertex sits on the plane z = 1, so the piece is a flat shape in local space.
			vertices3D[i] = new Vector3(vertX, vertY, 1.0f);
			
			// Texture coordinates add the piece's position to the local vertex, so unrotated
			// pieces placed side by side sample one continuous texture; for example, position.x
			// 10, vertX 5 and uvScale 0.1 give u = 1.5.
			texCoords2D[i] = new Vector2((position.x + vertX) * uvScale, (position.y + vertY) * uvScale);
		}
		
		m_meshIndices = indices;
		m_vertices3D = vertices3D;
		m_texCoords2D = texCoords2D;
	}

	//-----------------------------------------------------------------------
	[Obfuscar.Obfuscate]
	public static List<List<IntPoint>> NNUKE_ConvertVector2ToPolygons(Vector2[] vertices2D, Vector2 offset)
	{
		int verticeCount = vertices2D.Length;

		// Always returns a list holding exactly one polygon, which
		// NNUKE_CreateLandGameObject(Transform) relies on when it reads index 0.
		List<List<IntPoint>> polygons = new List<List<IntPoint>>(1);
		polygons.Add(new List<IntPoint>(verticeCount));

		List<IntPoint> polygon = polygons[0];
		for(int i = 0; i < verticeCount; i++)
		{
			Vector2 vert = vertices2D[i];
			// The int cast truncates toward zero after the offset is added: 2.7 + 0.5 = 3.2
			// becomes 3, and -1.5 becomes -1.
			polygon.Add(new IntPoint(((int)(vert.x + offset.x)), ((int)(vert.y + offset.y))));
		}

		return polygons;
	}

	//-----------------------------------------------------------------------
	[Obfuscar.Obfuscate]
	public void NNUKE_ReplaceMesh(GameObject gO, List<IntPoint> polygon, int type)
	{
		// Fills the three fields that are read back just below; the piece's own position feeds the
		// texture coordinates.
		NNUKE_ConvertPolygonTo3DTriangleMesh(polygon, gO.transform.position, type);
		int[] indices = NNUKE_GetIndices();
		Vector2[] texCoords2D = NNUKE_GetTexCoords2D();
		Vector3[] vertices3D = NNUKE_GetVertices3D();

		Mesh mesh = new Mesh();
		mesh.vertices = vertices3D;
		mesh.triangles = indices;
		mesh.uv = texCoords2D;
		mesh.RecalculateNormals();

		Vector3[] normals = mesh.normals;
		// If the first normal does not point mostly along negative z, swapping the last two
		// indices of each triangle reverses every face, and the normals are then set directly to
		// (0, 0, -1) rather than recalculated.
		if(normals != null && normals.Length > 0 && normals[0].z > -0.9f)
		{
			int indicesLength = indices.Length;
			for(int i = 0; i < indicesLength; i += 3)
			{
				int tmp = indices[i + 1];
				indices[i + 1] = indices[i + 2];
				indices[i + 2] = tmp;
			}
			
			int normalsLength = normals.Length;
			for(int i = 0; i < normalsLength; i++)
			{
				normals[i] = new Vector3(0.0f, 0.0f, -1.0f);
			}
			mesh.triangles = indices;
			mesh.normals = normals;
		}

		mesh.RecalculateBounds();
		
		MeshFilter meshFilter = gO.GetComponent<MeshFilter>();
		if(meshFilter.sharedMesh != m_pieceOfLandPrefab.GetComponent<MeshFilter>().sharedMesh)
		{ // the piece's mesh made by an earlier call (a new piece still has the prefab's)
			Destroy(meshFilter.sharedMesh);
		}
		meshFilter.mesh = mesh;
		
		MeshCollider meshCollider = gO.GetComponent<MeshCollider>();
		meshCollider.sharedMesh = mesh;
		meshCollider.material = m_physicMaterials[type];

		if(type == scriptLand.TYPE_WATER)
		{
			// Water becomes a convex trigger, and its z is forced to -111 whatever position was
			// passed in.
			meshCollider.convex = true;
			meshCollider.isTrigger = true;
			Vector3 pos = gO.transform.position;
			pos.z = -111.0f;
			gO.transform.position = pos;
		}
		else if(type == scriptLand.TYPE_BACKGROUND_MASK && Application.loadedLevelName != "sceneEditor")
		{ // Fog collider is not needed anywhere except in SceneEditor
			GameObject.Destroy(meshCollider);
		}

		int materialQualityLevel = scriptSaveGameManager.GetMaterialQualityLevel();
		MeshRenderer meshRenderer = gO.GetComponent<MeshRenderer>();
		// Level 0 uses the full materials, 1 the low ones and any other value the lowest ones;
		// each array needs an entry at index type.
		if(materialQualityLevel == 0)
		{
			meshRenderer.material = m_materials[type];
		}
		else if(materialQualityLevel == 1)
		{
			meshRenderer.material = m_materialsLowQuality[type];
		}
		else
		{
			meshRenderer.material = m_materialsLowestQuality[type];
		}

		// Tangents need the uv and normals set above, so this runs only once the mesh is complete.
		NNUKE_calculateMeshTangents(mesh);

		scriptLand land = gO.GetComponent<scriptLand>();
		land.m_type = type;
		// The piece's stored outline is replaced by this single polygon before its AABB is
		// recomputed from it.
		land.m_polygons.Clear();
		land.m_polygons.Add(polygon);
		land.RecalculateAABB();
		
		// Needed for script editor 2D/3D camera switch
		if(type == scriptLand.TYPE_BORDER_STONE)
		{
			gO.layer = 10;
		}
		else
		{
			gO.layer = 8;
		}
	}

	//-----------------------------------------------------------------------
	[Obfuscar.Obfuscate]
	public Transform NNUKE_CreateLandGameObject(List<IntPoint> polygon, Vector3 pos, int type)
	{
		// The new piece gets no rotation, so its local x and y line up with the axes used for the
		// texture coordinates.
		Transform tranPolygonPiece = Instantiate(m_pieceOfLandPrefab, pos, Quaternion.identity) as Transform;
		GameObject gO = tranPolygonPiece.gameObject;
		
		NNUKE_ReplaceMesh(gO, polygon, type);
		
		return tranPolygonPiece;
	}
	
	//-----------------------------------------------------------------------
	// For Script Editor
	//
	[Obfuscar.Obfuscate]
	public Transform NNUKE_CreateLandGameObject(Transform polygonT)
	{
		scriptEditorPolygon sP = polygonT.GetComponent<scriptEditorPolygon>();

		List<List<IntPoint>> polygons = NNUKE_ConvertVector2ToPolygons(sP.GetVertice2Ds(), new Vector2(0.0f, 0.0f));

		// The editor polygon's vertices are converted with no offset; its transform position
		// places the piece.
		return NNUKE_CreateLandGameObject(polygons[0], polygonT.position, sP.m_type);
	}

	//-----------------------------------------------------------------------
	[Obfuscar.Obfuscate]
	private static void NNUKE_calculateMeshTangents(Mesh mesh)
	{
		// speed up math by copying the mesh arrays
		int[] triangles = mesh.triangles;
		Vector3[] vertices = mesh.vertices;
		Vector2[] uv = mesh.uv;
		Vector3[] normals = mesh.normals;
		
		//variable definitions
		int triangleCount = triangles.Length;
		int vertexCount = vertices.Length;
		
		Vector3[] tan1 = new Vector3[vertexCount];
		Vector3[] tan2 = new Vector3[vertexCount];
		
		Vector4[] tangents = new Vector4[vertexCount];
		
		// Each triangle's tangent (sdir) and bitangent (tdir) directions are added into all three
		// of its vertices, so a shared vertex accumulates the faces around it.
		for (long a = 0; a < triangleCount; a += 3)
		{
			long i1 = triangles[a + 0];
			long i2 = triangles[a + 1];
			long i3 = triangles[a + 2];
			
			Vector3 v1 = vertices[i1];
			Vector3 v2 = vertices[i2];
			Vector3 v3 = vertices[i3];
			
			Vector2 w1 = uv[i1];
			Vector2 w2 = uv[i2];
			Vector2 w3 = uv[i3];
			
			float x1 = v2.x - v1.x;
			float x2 = v3.x - v1.x;
			float y1 = v2.y - v1.y;
			float y2 = v3.y - v1.y;
			float z1 = v2.z - v1.z;
			float z2 = v3.z - v1.z;
			
			float s1 = w2.x - w1.x;
			float s2 = w3.x - w1.x;
			float t1 = w2.y - w1.y;
			float t2 = w3.y - w1.y;
			
			// r is the inverse of the uv-space triangle's determinant, which maps uv differences
			// back to position differences.
			float r = 1.0f / (s1 * t2 - s2 * t1);
			
			Vector3 sdir = new Vector3((t2 * x1 - t1 * x2) * r, (t2 * y1 - t1 * y2) * r, (t2 * z1 - t1 * z2) * r);
			Vector3 tdir = new Vector3((s1 * x2 - s2 * x1) * r, (s1 * y2 - s2 * y1) * r, (s1 * z2 - s2 * z1) * r);
			
			tan1[i1] += sdir;
			tan1[i2] += sdir;
			tan1[i3] += sdir;
			
			tan2[i1] += tdir;
			tan2[i2] += tdir;
			tan2[i3] += tdir;
		}
		
		for (long a = 0; a < vertexCount; a++)
		{
			Vector3 n = normals[a];
			Vector3 t = tan1[a];
			// OrthoNormalize makes the summed tangent perpendicular to the normal and of unit
			// length.
			Vector3.OrthoNormalize(ref n, ref t);
			
			tangents[a].x = t.x;
			tangents[a].y = t.y;
			tangents[a].z = t.z;
			
			// w stores handedness: -1 when the accumulated bitangent points against normal ×
			// tangent, otherwise 1.
			tangents[a].w = (Vector3.Dot(Vector3.Cross(n, t), tan2[a]) < 0f) ? -1f : 1f;
		}
		
		mesh.tangents = tangents;
	}
}
