// Stand-in for UnityEngine's Rect, Bounds, Ray and Plane value types with Unity's semantics
// (Rect edge setters keep the opposite edge; Bounds tests used by the physics stand-in).
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// This Rect has no center, position, size, Contains or Overlaps, all of which Unity's Rect
	/// provides.
	/// </summary>
	public struct Rect : IEquatable<Rect>
	{
		float m_x, m_y, m_width, m_height;

		public Rect(float x, float y, float width, float height) { m_x = x; m_y = y; m_width = width; m_height = height; }

		public float x { get => m_x; set => m_x = value; }
		public float y { get => m_y; set => m_y = value; }
		public float width { get => m_width; set => m_width = value; }
		public float height { get => m_height; set => m_height = value; }

		// min setters move the edge and keep the max edge where it was; max setters change the size
		public float xMin { get => m_x; set { float xMax0 = xMax; m_x = value; m_width = xMax0 - m_x; } }
		public float yMin { get => m_y; set { float yMax0 = yMax; m_y = value; m_height = yMax0 - m_y; } }
		public float xMax { get => m_x + m_width; set => m_width = value - m_x; }
		public float yMax { get => m_y + m_height; set => m_height = value - m_y; }

		public bool Equals(Rect o) => m_x == o.m_x && m_y == o.m_y && m_width == o.m_width && m_height == o.m_height;
		public override bool Equals(object o) => o is Rect r && Equals(r);
		public override int GetHashCode() => HashCode.Combine(m_x, m_y, m_width, m_height);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture,
			"(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_x, m_y, m_width, m_height);
	}

	public struct Bounds : IEquatable<Bounds>
	{
		Vector3 m_center, m_extents;

		public Bounds(Vector3 center, Vector3 size) { m_center = center; m_extents = size * 0.5f; }

		public Vector3 center { get => m_center; set => m_center = value; }
		public Vector3 extents { get => m_extents; set => m_extents = value; }
		public Vector3 size { get => m_extents * 2f; set => m_extents = value * 0.5f; }
		public Vector3 min { get => m_center - m_extents; set => SetMinMax(value, max); }
		public Vector3 max { get => m_center + m_extents; set => SetMinMax(min, value); }

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			m_extents = (max - min) * 0.5f;
			m_center = min + m_extents;
		}

		public void Encapsulate(Vector3 point) => SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
		public void Expand(float amount) => m_extents += new Vector3(amount, amount, amount) * 0.5f;

		public bool Contains(Vector3 p)
		{
			Vector3 mn = min, mx = max;
			return p.x >= mn.x && p.x <= mx.x && p.y >= mn.y && p.y <= mx.y && p.z >= mn.z && p.z <= mx.z;
		}

		public Vector3 ClosestPoint(Vector3 p)
		{
			Vector3 mn = min, mx = max;
			return new Vector3(Math.Clamp(p.x, mn.x, mx.x), Math.Clamp(p.y, mn.y, mx.y), Math.Clamp(p.z, mn.z, mx.z));
		}

		public float SqrDistance(Vector3 p) => (ClosestPoint(p) - p).sqrMagnitude;

		// slab test; distance is 0 when the origin is inside
		public bool IntersectRay(Ray ray, out float distance)
		{
			Vector3 o = ray.origin, d = ray.direction, mn = min, mx = max;
			double tmin = 0.0, tmax = double.PositiveInfinity;
			distance = 0f;
			for (int i = 0; i < 3; i++)
			{
				double oi = i == 0 ? o.x : i == 1 ? o.y : o.z;
				double di = i == 0 ? d.x : i == 1 ? d.y : d.z;
				double lo = i == 0 ? mn.x : i == 1 ? mn.y : mn.z;
				double hi = i == 0 ? mx.x : i == 1 ? mx.y : mx.z;
				if (Math.Abs(di) < 1e-12)
				{
					if (oi < lo || oi > hi) return false;
					continue;
				}
				double t1 = (lo - oi) / di, t2 = (hi - oi) / di;
				if (t1 > t2) (t1, t2) = (t2, t1);
				if (t1 > tmin) tmin = t1;
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			distance = (float)tmin;
			return true;
		}
		public bool IntersectRay(Ray ray) => IntersectRay(ray, out _);

		public bool Equals(Bounds o) => m_center.Equals(o.m_center) && m_extents.Equals(o.m_extents);
		public override bool Equals(object o) => o is Bounds b && Equals(b);
		public override int GetHashCode() => HashCode.Combine(m_center, m_extents);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", m_center, m_extents);
	}

	public struct Ray
	{
		Vector3 m_origin, m_direction;

		public Ray(Vector3 origin, Vector3 direction) { m_origin = origin; m_direction = direction.normalized; }

		public Vector3 origin { get => m_origin; set => m_origin = value; }
		public Vector3 direction { get => m_direction; set => m_direction = value.normalized; }

		public Vector3 GetPoint(float distance) => m_origin + m_direction * distance;

		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Origin: {0}, Dir: {1}", m_origin, m_direction);
	}

	/// <summary>
	/// This Plane keeps its normal and distance private and has no normal, distance or
	/// GetDistanceToPoint members, which Unity's Plane exposes.
	/// </summary>
	public struct Plane
	{
		Vector3 m_normal;
		float m_distance;

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			m_normal = inNormal.normalized;
			m_distance = -Vector3.Dot(m_normal, inPoint);
		}

		// enter is the distance along the ray; false (enter 0) when parallel, false with a
		// negative enter when the plane is behind the ray
		public bool Raycast(Ray ray, out float enter)
		{
			float vdot = Vector3.Dot(ray.direction, m_normal);
			float ndot = -Vector3.Dot(ray.origin, m_normal) - m_distance;
			if (Mathf.Approximately(vdot, 0f)) { enter = 0f; return false; }
			enter = ndot / vdot;
			return enter > 0f;
		}
	}
}
