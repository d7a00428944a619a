// Stand-in for the Unity-wiki "Triangulator" class: ear clipping of a simple polygon (either winding)
// into triangle indices into the given point array. Triangles wind the same way as the polygon.
using System.Collections.Generic;
using UnityEngine;

public class Triangulator
{
	readonly Vector2[] m_points;

	public Triangulator(Vector2[] points)
	{
		m_points = points ?? new Vector2[0];
	}

	// n - 2 triangles for n points; empty for fewer than 3 points or zero total area
	// (all points collinear or coincident). Every pass clips one vertex, so it always ends.
	public int[] Triangulate()
	{
		int n = m_points.Length;
		double area = 0.0;
		for (int i = 0, j = n - 1; i < n; j = i++)
			area += (double)m_points[j].x * m_points[i].y - (double)m_points[i].x * m_points[j].y;
		if (n < 3 || area == 0.0)
			return new int[0];

		// Work counter-clockwise; write triangles back in the polygon's own winding.
		bool ccw = area > 0.0;
		List<int> ring = new List<int>(n);
		for (int i = 0; i < n; i++)
			ring.Add(ccw ? i : n - 1 - i);

		List<int> indices = new List<int>((n - 2) * 3);
		while (ring.Count > 3)
		{
			int ear = FindEar(ring);
			int count = ring.Count;
			AddTriangle(indices, ring[(ear + count - 1) % count], ring[ear], ring[(ear + 1) % count], ccw);
			ring.RemoveAt(ear);
		}
		AddTriangle(indices, ring[0], ring[1], ring[2], ccw);
		return indices.ToArray();
	}

	// Position in ring of the vertex to clip: a proper ear if there is one; else a vertex with a
	// zero-area corner (collinear or duplicate point); else any convex vertex; else the first.
	int FindEar(List<int> ring)
	{
		int count = ring.Count;
		int flat = -1, convex = -1;
		for (int i = 0; i < count; i++)
		{
			int prev = ring[(i + count - 1) % count], cur = ring[i], next = ring[(i + 1) % count];
			double corner = Cross(m_points[prev], m_points[cur], m_points[next]);
			if (corner == 0.0)
			{
				if (flat < 0)
					flat = i;
				continue;
			}
			if (corner < 0.0)
				continue;
			if (convex < 0)
				convex = i;
			if (!ContainsOther(ring, prev, cur, next))
				return i;
		}
		if (flat >= 0)
			return flat;
		return convex >= 0 ? convex : 0;
	}

	// True if a ring vertex other than a, b, c lies inside or on the counter-clockwise triangle abc.
	bool ContainsOther(List<int> ring, int a, int b, int c)
	{
		Vector2 pa = m_points[a], pb = m_points[b], pc = m_points[c];
		foreach (int k in ring)
		{
			if (k == a || k == b || k == c)
				continue;
			Vector2 p = m_points[k];
			if (Cross(pa, pb, p) >= 0.0 && Cross(pb, pc, p) >= 0.0 && Cross(pc, pa, p) >= 0.0)
				return true;
		}
		return false;
	}

	// z of (b - a) x (c - b): positive when a, b, c turn counter-clockwise.
	static double Cross(Vector2 a, Vector2 b, Vector2 c)
	{
		return ((double)b.x - a.x) * ((double)c.y - b.y) - ((double)b.y - a.y) * ((double)c.x - b.x);
	}

	static void AddTriangle(List<int> indices, int a, int b, int c, bool ccw)
	{
		indices.Add(a);
		if (ccw)
		{
			indices.Add(b);
			indices.Add(c);
		}
		else
		{
			indices.Add(c);
			indices.Add(b);
		}
	}
}
