/*
 * Each vertex keeps its offset from its owning polygon's position. RecalculateOffset derives the
 * offset from the current positions and may notify the polygon. UpdateChanges and Scale go the
 * other way, placing the vertex at polygon position plus offset.
 */
using UnityEngine;
using ClipperLib;

// Used by Editor to handle editing of a polygon being created
public sealed class scriptEditorPolygonVertex : MonoBehaviour
{
	public Transform m_polygon = null;

	public Vector3 m_offset = new Vector3(0.0f, 0.0f, 0.0f);

	[Obfuscar.Obfuscate]
	public void SetPolygon(Transform t, bool refreshPolygon = true)
	{
		m_polygon = t;

		// Calculate vertex offset
		RecalculateOffset(refreshPolygon);
	}

	[Obfuscar.Obfuscate]
	public void RecalculateOffset(bool refreshPolygon = true)
	{
		Vector3 vertexPos = transform.position;
		Vector3 polygonPos = m_polygon.position;
		// Example: a vertex at (3,1,0) and a polygon at (1,1,0) give an offset of (2,0,0).
		m_offset = vertexPos - polygonPos;

		if (refreshPolygon)
		{
			// Update polygon
			var polygonS = m_polygon.GetComponent<scriptEditorPolygon>();
			polygonS.VertexChanged(transform);
		}
	}

	[Obfuscar.Obfuscate]
	public void UpdateChanges()
	{
		transform.position = m_polygon.position + m_offset;
	}

	[Obfuscar.Obfuscate]
	public void Scale(float scale)
	{
		// Scales about the polygon position, e.g. offset (2,0,0) with scale 0.5 becomes (1,0,0).
		m_offset *= scale;
		UpdateChanges();
	}

	[Obfuscar.Obfuscate]
	public Transform CreateVertexBetween(Transform v2, Transform prefabsT)
	{
		var prefabsS = prefabsT.GetComponent<scriptLevelItemPrefabs>();

		// Calculate the position
		Vector3 v1Pos = transform.position;
		Vector3 v2Pos = v2.position;
		Vector3 newPos = (v1Pos + v2Pos) * 0.5f;

		// Create new vertex
		Transform newVertexT = (Transform)Object.Instantiate(prefabsS.m_polygonVertexPrefab, newPos, Quaternion.identity);
		var newVertexS = newVertexT.GetComponent<scriptEditorPolygonVertex>();
		// Passing false leaves the polygon unflagged, because CreateNewVertex inserts the vertex
		// and rebuilds the mesh itself.
		newVertexS.SetPolygon(m_polygon, false);

		return newVertexT;
	}
}
