// Stand-in for ClipperLib (Angus Johnson's Clipper, C# 4.x API with ExPolygon) as the game calls it.
// The polygon clipping itself is handed to the Clipper2 package (namespace Clipper2Lib).
// Orientation convention (as in Clipper 4): positive signed area = counter-clockwise with Y up =
// Orientation true; outer contours of a result are positive.
using System.Collections.Generic;
using C2 = Clipper2Lib;

namespace ClipperLib
{
	public struct IntPoint
	{
		public long X;
		public long Y;

		public IntPoint(long X, long Y)
		{
			this.X = X;
			this.Y = Y;
		}
	}

	// The game reads a result's outer contours only, so the holes are not kept.
	public class ExPolygon
	{
		public List<IntPoint> outer;
	}

	public enum PolyType { ptSubject, ptClip }

	public enum ClipType { ctIntersection, ctDifference }

	public class Clipper
	{
		readonly C2.Paths64 m_subjects = new C2.Paths64();
		readonly C2.Paths64 m_clips = new C2.Paths64();

		// Polygons with fewer than 3 points enclose nothing and are skipped.
		public void AddPolygons(List<List<IntPoint>> ppg, PolyType polyType)
		{
			foreach (List<IntPoint> poly in ppg)
				if (poly != null && poly.Count >= 3)
					(polyType == PolyType.ptSubject ? m_subjects : m_clips).Add(ToPath(poly));
		}

		// Clears solution, then fills it with the result's outer contours (Orientation true); islands
		// inside holes become ExPolygons of their own. Subject and clip are filled even-odd (the Clipper 4
		// default). An empty solution means nothing is left.
		public void Execute(ClipType clipType, List<ExPolygon> solution)
		{
			solution.Clear();
			C2.Clipper64 clipper = new C2.Clipper64();
			clipper.PreserveCollinear = false;
			clipper.AddSubject(m_subjects);
			clipper.AddClip(m_clips);
			C2.PolyTree64 tree = new C2.PolyTree64();
			C2.ClipType type = clipType == ClipType.ctDifference ? C2.ClipType.Difference : C2.ClipType.Intersection;
			// Clipper 4's Execute returns whether the clip succeeded, but this one returns
			// nothing, so a failed clip shows only as an empty solution.
			if (clipper.Execute(type, C2.FillRule.EvenOdd, tree))
				AddOuters(tree, solution);
		}

		// Children of the tree root and of holes are outer contours.
		static void AddOuters(C2.PolyPath64 parent, List<ExPolygon> solution)
		{
			for (int i = 0; i < parent.Count; i++)
			{
				C2.PolyPath64 outerNode = parent[i];
				List<IntPoint> outer = FromPath(outerNode.Polygon);
				if (!Orientation(outer))
					ReversePolygon(outer);
				solution.Add(new ExPolygon { outer = outer });
				for (int j = 0; j < outerNode.Count; j++)
					AddOuters(outerNode[j], solution);
			}
		}

		// Signed area: positive for counter-clockwise contours (Y up).
		public static double Area(List<IntPoint> poly)
		{
			return C2.Clipper.Area(ToPath(poly));
		}

		// True when the contour is counter-clockwise with Y up (area >= 0).
		public static bool Orientation(List<IntPoint> poly)
		{
			return C2.Clipper.IsPositive(ToPath(poly));
		}

		public static void ReversePolygon(List<IntPoint> poly)
		{
			poly.Reverse();
		}

		static C2.Path64 ToPath(List<IntPoint> poly)
		{
			C2.Path64 path = new C2.Path64(poly.Count);
			foreach (IntPoint p in poly)
				path.Add(new C2.Point64(p.X, p.Y));
			return path;
		}

		static List<IntPoint> FromPath(C2.Path64 path)
		{
			List<IntPoint> poly = new List<IntPoint>(path.Count);
			foreach (C2.Point64 p in path)
				poly.Add(new IntPoint(p.X, p.Y));
			return poly;
		}
	}
}
