/*
 * Keeps an editable polygon of vertex objects and rebuilds a land object from them. Each vertex
 * stores its offset from this object's position, and RepositionPivot keeps that position at the
 * vertices' average. A vertex change sets a flag, and Update answers it by rebuilding the land
 * through the polygon manager. Every frame Update also moves the land to the pivot and pushes
 * m_depth into it. The editing and transform calls change the list or the offsets and then rebuild
 * at once.
 */
using System.Collections.Generic;
using UnityEngine;
using ClipperLib;

public sealed class scriptEditorPolygon : MonoBehaviour
{
	/// <summary>
	/// Indexed by m_type. ChangeType wraps within indices 0 to 10, which matches these eleven
	/// entries.
	/// </summary>
	public static readonly string[] TYPE_STRINGS = new string[]
	{
		"Grass",
		"Stone",
		"Border stone",
		"Sand",
		"Metal",
		"Reflector",
		"Water",
		"Rubber",
		"Moon stone",
		"Lava",
		"Background mask"
	};

	public Transform m_land;

	private Transform m_polygonManager;

	/// <summary>
	/// Set by VertexChanged and consumed by Update, so many vertex changes in one frame cost a
	/// single rebuild.
	/// </summary>
	private bool m_changed;

	public List<Transform> m_vertices = new List<Transform>();

	public float m_depth = 5.0f;

	public int m_type = scriptLand.TYPE_BORDER_STONE;

	[Obfuscar.Obfuscate]
	public string GetTypeString()
	{
		return TYPE_STRINGS[m_type];
	}

	[Obfuscar.Obfuscate]
	public void VertexChanged(Transform vertexT)
	{
		m_changed = true;
	}

	[Obfuscar.Obfuscate]
	public void ChangeType(int direction)
	{
		// Wraps both ways: 10 plus 1 becomes 0 and 0 minus 1 becomes 10. A larger step past either
		// end also lands on the opposite end, e.g. 9 plus 3 gives 0.
		m_type += direction;
		if (m_type < 0)
		{
			m_type = 10;
		}
		if (m_type > 10)
		{
			m_type = 0;
		}
		RecreateMesh();
	}

	// Use this for initialization
	void Start()
	{
		m_polygonManager = GameObject.Find("Polygon Manager").transform;
	}

	// Update is called once per frame
	public void Update()
	{
		if (m_changed)
		{
			RecreateMesh();
			// Cleared after the rebuild because RecreateMesh repositions the pivot, and each
			// vertex's RecalculateOffset sets the flag again. Clearing it first would rebuild the
			// land every frame.
			m_changed = false;
		}

		// Update land position
		if (m_land != null)
		{
			m_land.transform.position = transform.position;
		}

		// Update land depth
		UpdateLandDepth(m_land);
	}

	[Obfuscar.Obfuscate]
	public Vector2[] GetVertice2Ds()
	{
		// Returns offsets from the pivot rather than world positions, with z dropped, or null when
		// there are no vertices.
		if (m_vertices != null && m_vertices.Count > 0)
		{
			int verticeCount = m_vertices.Count;
			Vector2[] vertices = new Vector2[verticeCount];

			for (int i = 0; i < verticeCount; i++)
			{
				Transform vertexT = m_vertices[i];
				var vertexS = vertexT.GetComponent<scriptEditorPolygonVertex>();
				Vector3 offset = vertexS.m_offset;
				vertices[i] = new Vector2(offset.x, offset.y);
			}
			return vertices;
		}
		return null;
	}

	[Obfuscar.Obfuscate]
	public void Reset()
	{
		// Destroy vertices
		foreach (var vertexT in m_vertices)
		{
			Destroy(vertexT.gameObject);
		}

		// Destroy land
		if (m_land != null)
		{
			Destroy(m_land.gameObject);
			m_land = null;
		}
	}

	[Obfuscar.Obfuscate]
	public void RepositionPivot()
	{
		// Calculate vertices center point
		int verticeCount = m_vertices.Count;
		// Example: vertices at (0,0), (2,0), (2,2) and (0,2) give a center of (1,1), and each
		// offset becomes plus or minus one on both axes.
		Vector3 center = new Vector3(0.0f, 0.0f, 0.0f);
		for (int i = 0; i < verticeCount; i++)
		{
			Transform vertexT = m_vertices[i];
			center += vertexT.position;
		}
		// With no vertices the pivot stays where it is, which avoids dividing by zero.
		if (verticeCount > 0)
		{
			center = center / verticeCount;
			transform.position = center;

			// Update vertices offset
			for (int i = 0; i < verticeCount; i++)
			{
				Transform vertexT = m_vertices[i];
				var vertexS = vertexT.GetComponent<scriptEditorPolygonVertex>();
				vertexS.RecalculateOffset(true);
			}
		}
	}


	#region Editor Functions

	[Obfuscar.Obfuscate]
	public void AddVertex(Transform t, bool show)
	{
		m_vertices.Add(t);
		var vertexS = t.GetComponent<scriptEditorPolygonVertex>();
		vertexS.SetPolygon(transform, true);

		if (t.GetComponent<Renderer>() != null)
		{
			t.GetComponent<Renderer>().enabled = show;
		}

		// SetPolygon above already flagged the change. Recentering keeps the pivot at the average
		// with the new vertex included.
		RepositionPivot();
	}

	[Obfuscar.Obfuscate]
	public void RemoveVertex(Transform t)
	{
		m_vertices.Remove(t);
		RepositionPivot();
	}

	[Obfuscar.Obfuscate]
	public void CreateNewVertex(Transform v1, Transform v2, Transform prefabsT)
	{
		// Get vertices indices
		int v1_index = m_vertices.IndexOf(v1);
		int v2_index = m_vertices.IndexOf(v2);

		// Sort
		if (v2_index < v1_index)
		{
			int temp = v1_index;
			v1_index = v2_index;
			v2_index = temp;
		}

		// Check that vertices are side by side
		bool side_by_side = false;
		// The new vertex goes right after the lower index, e.g. for vertices 2 and 3 it is
		// inserted at position 3.
		int insert_index = v1_index;
		if (v1_index == v2_index - 1)
		{
			side_by_side = true;
		}

		// The first and last vertices are also neighbours, closing the loop. The new vertex is
		// then appended after the last one, between it and the first.
		if (v1_index == 0 && v2_index == m_vertices.Count - 1)
		{
			side_by_side = true;
			insert_index = m_vertices.Count - 1;
		}

		// Create vertex
		if (side_by_side)
		{
			var v1_vertexS = v1.GetComponent<scriptEditorPolygonVertex>();
			// The vertex is attached without flagging the polygon, since the list is rebuilt and
			// the mesh recreated right here.
			var new_vertexT = v1_vertexS.CreateVertexBetween(v2, prefabsT);

			// Insert the new vertex to the vertex list
			var newVertices = new List<Transform>();
			int vertice_count = m_vertices.Count;
			for (int i = 0; i < vertice_count; i++)
			{
				newVertices.Add(m_vertices[i]);
				if (i == insert_index)
				{
					newVertices.Add(new_vertexT);
				}
			}
			m_vertices = newVertices;

			RecreateMesh();
		}
	}

	[Obfuscar.Obfuscate]
	public void SetVerticesVisibility(bool show)
	{
		if (m_vertices == null)
		{
			return;
		}

		for (int i = 0; i < m_vertices.Count; i++)
		{
			Transform vertexT = m_vertices[i];
			if (vertexT.GetComponent<Renderer>() != null)
			{
				vertexT.GetComponent<Renderer>().enabled = show;
			}
		}
	}

	#endregion

	#region Land Functions

	[Obfuscar.Obfuscate]
	public void RecreateMesh()
	{
		// Destroy the previously created land
		if (m_land != null)
		{
			Destroy(m_land.gameObject);
		}

		m_land = null;

		// Two or fewer vertices enclose no area, so the old land is removed and no new one is
		// made.
		if (m_vertices == null || m_vertices.Count <= 2)
		{
			return;
		}

		// Find polygon manager
		if (m_polygonManager == null)
		{
			// Looked up again here in case Start has not run yet.
			m_polygonManager = GameObject.Find("Polygon Manager").transform;
		}
		var polygonManagerS = m_polygonManager.GetComponent<scriptPolygonManager>();

		// Create new land from landWall
		m_land = polygonManagerS.NNUKE_CreateLandGameObject(gameObject.transform);

		// Set pivot to center of polygon
		RepositionPivot();

		// Update land depth
		UpdateLandDepth(m_land);
	}

	[Obfuscar.Obfuscate]
	public void UpdateLandDepth(Transform landT)
	{
		if (landT == null)
		{
			return;
		}

		var landS = landT.GetComponent<scriptLand>();
		landS.m_depth = m_depth;
		landS.UpdateDepth();
	}

	[Obfuscar.Obfuscate]
	public void CopyPropertiesToLand(Transform landT)
	{
		UpdateLandDepth(landT);
	}

	[Obfuscar.Obfuscate]
	public void UpdateChanges()
	{
		foreach (var vertexT in m_vertices)
		{
			var vertexS = vertexT.GetComponent<scriptEditorPolygonVertex>();
			vertexS.UpdateChanges();
		}

		RepositionPivot();
	}

	#endregion

	#region Transform Functions

	[Obfuscar.Obfuscate]
	public void Scale(float scale)
	{
		foreach (var vertexT in m_vertices)
		{
			var vertexS = vertexT.GetComponent<scriptEditorPolygonVertex>();
			vertexS.Scale(scale);
		}

		RecreateMesh();
	}

	[Obfuscar.Obfuscate]
	public void Rotate(float rotation)
	{
		int vertexCount = m_vertices.Count;
		for (int i = 0; i < vertexCount; i++)
		{
			Transform vertexT = m_vertices[i];
			var vertexS = vertexT.GetComponent<scriptEditorPolygonVertex>();
			// Rotates each offset about the pivot around z by rotation degrees, e.g. offset
			// (1,0,0) turned by 90 becomes (0,1,0). The vertex is then placed at pivot plus
			// offset.
			vertexS.m_offset = Quaternion.Euler(0.0f, 0.0f, rotation) * vertexS.m_offset;
			vertexS.transform.position = transform.position + vertexS.m_offset;
		}

		RecreateMesh();
	}

	[Obfuscar.Obfuscate]
	public void Flip(float xMul, float yMul)
	{
		int vertexCount = m_vertices.Count;
		for (int i = 0; i < vertexCount; i++)
		{
			Transform vertexT = m_vertices[i];
			var vertexS = vertexT.GetComponent<scriptEditorPolygonVertex>();
			// A multiplier of -1 mirrors across the pivot on that axis and 1 leaves the axis as it
			// is, so Flip(-1, 1) mirrors left to right.
			vertexS.m_offset = new Vector3(vertexS.m_offset.x * xMul, vertexS.m_offset.y * yMul, vertexS.m_offset.z);
			vertexS.transform.position = transform.position + vertexS.m_offset;
		}

		RecreateMesh();
	}

	#endregion
}
