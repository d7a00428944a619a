/*
 * On the class's first use, builds a shared 16-vertex circle of radius 1000. It converts the
 * circle through the polygon manager into the integer polygon list kept in sm_explosionPolygons.
 */
using System.Collections.Generic;
using UnityEngine;
using ClipperLib;

public sealed class scriptExplosionPolygon : MonoBehaviour
{
	public static List<List<IntPoint>> sm_explosionPolygons = new List<List<IntPoint>>(1);

	public static int sm_explosionCircleVerticeCount = 16;

	static scriptExplosionPolygon()
	{
		int verticeCount = sm_explosionCircleVerticeCount;
		float angleStep = (Mathf.PI * 2.0f) / verticeCount;
		float t = 0.0f;
		Vector2[] vertices = new Vector2[verticeCount];
		for (int i = 0; i < verticeCount; i++)
		{
			// Sine for x and cosine for y start the circle at (0, 1000) and step clockwise.
			float x = Mathf.Sin(t) * 1000.0f;
			float y = Mathf.Cos(t) * 1000.0f;
			vertices[i] = new Vector2(x, y);
			t += angleStep;
		}

		sm_explosionPolygons = scriptPolygonManager.NNUKE_ConvertVector2ToPolygons(vertices, new Vector2(0.0f, 0.0f));
	}
}
