// Stand-in for UnityEngine's Quaternion: rotations in degrees, Unity's Euler order
// (Z first, then X, then Y), eulerAngles each in [0, 360).
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Quaternion : IEquatable<Quaternion>
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			double len = Math.Sqrt((double)axis.x * axis.x + (double)axis.y * axis.y + (double)axis.z * axis.z);
			if (len < 1e-9) return identity;
			double half = angle * (Math.PI / 360.0);
			double s = Math.Sin(half) / len;
			return new Quaternion((float)(axis.x * s), (float)(axis.y * s), (float)(axis.z * s), (float)Math.Cos(half));
		}

		// q = qY * qX * qZ: a vector is turned about Z, then X, then Y
		public static Quaternion Euler(float x, float y, float z)
		{
			double k = Math.PI / 360.0;
			double sx = Math.Sin(x * k), cx = Math.Cos(x * k);
			double sy = Math.Sin(y * k), cy = Math.Cos(y * k);
			double sz = Math.Sin(z * k), cz = Math.Cos(z * k);
			return new Quaternion(
				(float)(cy * sx * cz + sy * cx * sz),
				(float)(sy * cx * cz - cy * sx * sz),
				(float)(cy * cx * sz - sy * sx * cz),
				(float)(cy * cx * cz + sy * sx * sz));
		}

		public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

		public Vector3 eulerAngles
		{
			get
			{
				double n = (double)x * x + (double)y * y + (double)z * z + (double)w * w;
				if (n < 1e-20) return Vector3.zero;
				double s = 2.0 / n;
				// rotation matrix entries needed by the Y*X*Z decomposition
				double m00 = 1.0 - s * (y * y + z * z);
				double m02 = s * (x * z + w * y);
				double m10 = s * (x * y + w * z);
				double m11 = 1.0 - s * (x * x + z * z);
				double m12 = s * (y * z - w * x);
				double m20 = s * (x * z - w * y);
				double m22 = 1.0 - s * (x * x + y * y);
				double ex, ey, ez;
				double sinX = Math.Clamp(-m12, -1.0, 1.0);
				if (Math.Abs(sinX) < 0.9999999)
				{
					ex = Math.Asin(sinX);
					ey = Math.Atan2(m02, m22);
					ez = Math.Atan2(m10, m11);
				}
				else
				{
					// gimbal lock: put all of the remaining turn into y
					ex = sinX > 0 ? Math.PI / 2 : -Math.PI / 2;
					ey = Math.Atan2(-m20, m00);
					ez = 0.0;
				}
				return new Vector3(Wrap360(ex), Wrap360(ey), Wrap360(ez));
			}
		}

		static float Wrap360(double radians)
		{
			double d = (radians * (180.0 / Math.PI)) % 360.0;
			if (d <= 0) d += 360.0; // also turns -0 into +0
			float f = (float)d;
			return f >= 360f ? 0f : f;
		}

		public static Quaternion Inverse(Quaternion q)
		{
			float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
			if (n < 1e-20f) return identity;
			return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}

		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
			a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			// v' = v + 2w(u x v) + 2 u x (u x v), u = (x, y, z)
			float tx = 2f * (q.y * v.z - q.z * v.y);
			float ty = 2f * (q.z * v.x - q.x * v.z);
			float tz = 2f * (q.x * v.y - q.y * v.x);
			return new Vector3(
				v.x + q.w * tx + (q.y * tz - q.z * ty),
				v.y + q.w * ty + (q.z * tx - q.x * tz),
				v.z + q.w * tz + (q.x * ty - q.y * tx));
		}

		/// <summary>
		/// Compares the four components exactly, as Unity's Equals does. This stub defines no ==
		/// operator, whereas Unity's == counts two rotations as equal when their dot product is
		/// within a small epsilon of 1.
		/// </summary>
		public bool Equals(Quaternion o) => x.Equals(o.x) && y.Equals(o.y) && z.Equals(o.z) && w.Equals(o.w);
		public override bool Equals(object o) => o is Quaternion q && Equals(q);
		public override int GetHashCode() => HashCode.Combine(x, y, z, w);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
	}
}
