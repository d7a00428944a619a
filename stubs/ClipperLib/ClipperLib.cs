// Stand-in for ClipperLib (Angus Johnson's Clipper, C# 4.x API with ExPolygon) as the game calls it.
// The polygon clipping itself is handed to the Clipper2 package (namespace Clipper2Lib).
// Orientation convention (as in Clipper 4): positive signed area = counter-clockwise with Y up =
// Orientation true; outer contours of a result are positive, holes negative.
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

	public class ExPolygon
	{
		public List<IntPoint> outer;
		public List<List<IntPoint>> holes;
	}

	public enum PolyType { ptSubject, ptClip }

	public enum ClipType { ctIntersection, ctUnion, ctDifference, ctXor }

	public class Clipper
	{
		readonly C2.Paths64 m_subjects = new C2.Paths64();
		readonly C2.Paths64 m_clips = new C2.Paths64();

		// Polygons with fewer than 3 points enclose nothing and are skipped; true if any was added.
		public bool AddPolygons(List<List<IntPoint>> ppg, PolyType polyType)
		{
			bool added = false;
			foreach (List<IntPoint> poly in ppg)
			{
				if (poly == null || poly.Count < 3)
					continue;
				(polyType == PolyType.ptSubject ? m_subjects : m_clips).Add(ToPath(poly));
				added = true;
			}
			return added;
		}

		// Clears solution, then fills it with the result's outer contours (Orientation true), each with
		// its holes (Orientation false). Islands inside holes become ExPolygons of their own. Subject and
		// clip are filled even-odd (the Clipper 4 default). An empty solution means nothing is left.
		public bool Execute(ClipType clipType, List<ExPolygon> solution)
		{
			solution.Clear();
			C2.Clipper64 clipper = new C2.Clipper64();
			clipper.PreserveCollinear = false;
			clipper.AddSubject(m_subjects);
			clipper.AddClip(m_clips);
			C2.PolyTree64 tree = new C2.PolyTree64();
			if (!clipper.Execute(ToClipper2(clipType), C2.FillRule.EvenOdd, tree))
				return false;
			AddOuters(tree, solution);
			return true;
		}

		// Children of the tree root and of holes are outer contours.
		static void AddOuters(C2.PolyPath64 parent, List<ExPolygon> solution)
		{
			for (int i = 0; i < parent.Count; i++)
			{
				C2.PolyPath64 outerNode = parent[i];
				ExPolygon ex = new ExPolygon();
				ex.outer = FromPath(outerNode.Polygon);
				if (!Orientation(ex.outer))
					ReversePolygon(ex.outer);
				ex.holes = new List<List<IntPoint>>(outerNode.Count);
				solution.Add(ex);
				for (int j = 0; j < outerNode.Count; j++)
				{
					C2.PolyPath64 holeNode = outerNode[j];
					List<IntPoint> hole = FromPath(holeNode.Polygon);
					if (Orientation(hole))
						ReversePolygon(hole);
					ex.holes.Add(hole);
					AddOuters(holeNode, solution);
				}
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

		static C2.ClipType ToClipper2(ClipType clipType)
		{
			switch (clipType)
			{
				case ClipType.ctIntersection: return C2.ClipType.Intersection;
				case ClipType.ctUnion: return C2.ClipType.Union;
				case ClipType.ctDifference: return C2.ClipType.Difference;
				default: return C2.ClipType.Xor;
			}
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
