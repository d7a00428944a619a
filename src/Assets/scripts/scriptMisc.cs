using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

// Small helpers shared by the whole game: conversions, NGUI widget access, hierarchy walks,
// angles, and the line-of-sight, explosion force and damage rules.
public static class scriptMisc
{
	// Land is a flat mesh near z = 0, so sight lines are probed with rays along +z (as the ships do).
	private const float SIGHT_STEP = 20.0f;
	private const float SIGHT_STEP_ACCURATE = 10.0f;
	private const float SIGHT_HALF_WIDTH_ACCURATE = 25.0f;	// about half a ship
	private const float SIGHT_END_MARGIN = 40.0f;			// turrets and bases stand on land

	public static int BoolToInt(bool value)
	{
		return value ? 1 : 0;
	}

	public static bool IntToBool(int value)
	{
		return value != 0;
	}

	// Colours travel as 0xRRGGBB; alpha is dropped, and is 1 on the way back.
	public static int ColorToInt(Color c)
	{
		return (Channel(c.r) << 16) | (Channel(c.g) << 8) | Channel(c.b);
	}

	private static int Channel(float v)
	{
		return Mathf.Clamp(Mathf.RoundToInt(v * 255.0f), 0, 255);
	}

	public static Color IntToColor(int rgb)
	{
		return new Color(((rgb >> 16) & 0xFF) / 255.0f, ((rgb >> 8) & 0xFF) / 255.0f, (rgb & 0xFF) / 255.0f, 1.0f);
	}

	// NGUI inline colour: "[RRGGBB]text[-]".
	public static string ColorCodeString(string text, int rgb)
	{
		return "[" + (rgb & 0xFFFFFF).ToString("X6") + "]" + text + "[-]";
	}

	public static void DebugLog(string message, bool flag)
	{
		Debug.Log(message);
	}

	// Thread-safe and culture-invariant: the level format is read with '.' as the separator.
	public static string FloatToString(float value, int decimals)
	{
		return value.ToString("F" + decimals, CultureInfo.InvariantCulture);
	}

	// value clamped to [inMin, inMax] and mapped linearly onto [outMin, outMax] (reversed when invert).
	public static float ClampMul(float value, float inMin, float inMax, float outMin, float outMax, bool invert)
	{
		float t = Mathf.Clamp01((value - inMin) / (inMax - inMin));
		if (invert)
		{
			t = 1.0f - t;
		}
		return outMin + (outMax - outMin) * t;
	}

	//-----------------------------------------------------------------------
	// Hierarchy and NGUI widgets

	// Every descendant of t, inactive ones included, depth first.
	private static IEnumerable<Transform> Descendants(Transform t)
	{
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			yield return child;
			foreach (Transform d in Descendants(child))
			{
				yield return d;
			}
		}
	}

	// The component on t itself, else on its first descendant that has one.
	private static T FindInTree<T>(Transform t) where T : Component
	{
		T c = t.GetComponent<T>();
		if (c != null)
		{
			return c;
		}
		foreach (Transform d in Descendants(t))
		{
			c = d.GetComponent<T>();
			if (c != null)
			{
				return c;
			}
		}
		return null;
	}

	// The first descendant (any depth, inactive ones too) named 'name', or null; warns when a required one is missing.
	public static GameObject FindChildRecursive(GameObject root, string name, bool required)
	{
		if (root != null)
		{
			foreach (Transform d in Descendants(root.transform))
			{
				if (d.name == name)
				{
					return d.gameObject;
				}
			}
		}
		if (required)
		{
			Debug.LogWarning("FindChildRecursive: no \"" + name + "\" under " + (root != null ? root.name : "null"));
		}
		return null;
	}

	// Shows or hides t's children together with t (t's own state is already set by the caller).
	public static void SetVisibility(Transform t)
	{
		NGUITools.SetActiveChildren(t.gameObject, t.gameObject.activeSelf);
	}

	// Switches the renderers of t and its descendants on or off; the objects stay active.
	public static void SetVisibilityRecursive(Transform t, bool visible)
	{
		if (t == null)
		{
			return;
		}
		foreach (Renderer r in t.GetComponentsInChildren<Renderer>(true))
		{
			r.enabled = visible;
		}
	}

	public static void SetLabelText(Transform t, string text)
	{
		UILabel label = FindInTree<UILabel>(t);
		if (label != null && label.text != text)
		{
			label.text = text;
		}
	}

	public static bool ReadCheckBox(Transform t)
	{
		UICheckbox checkbox = FindInTree<UICheckbox>(t);
		return checkbox != null && checkbox.isChecked;
	}

	public static void WriteCheckBox(Transform t, bool value)
	{
		UICheckbox checkbox = FindInTree<UICheckbox>(t);
		if (checkbox != null && checkbox.isChecked != value)
		{
			checkbox.isChecked = value;
		}
	}

	// alpha = value's place between min (0) and max (1), set on every widget of t and below; returned.
	public static float SetUISpriteAlpha(Transform t, float min, float max, float value)
	{
		float alpha = Mathf.Clamp01((value - min) / (max - min));
		if (t != null)
		{
			foreach (UIWidget w in t.GetComponentsInChildren<UIWidget>(true))
			{
				w.alpha = alpha;
			}
		}
		return alpha;
	}

	//-----------------------------------------------------------------------
	// Angles (degrees)

	// The counter-clockwise turn in [0, 360) that takes direction b onto direction a.
	public static float GetAngle(Vector2 a, Vector2 b)
	{
		float angle = Mathf.Atan2(b.x * a.y - b.y * a.x, b.x * a.x + b.y * a.y) * Mathf.Rad2Deg;
		return angle < 0.0f ? angle + 360.0f : angle;
	}

	// The unsigned angle between a and b, 0..180.
	public static float GetShortestAngle(Vector2 a, Vector2 b)
	{
		return Mathf.Abs(Mathf.Atan2(a.x * b.y - a.y * b.x, a.x * b.x + a.y * b.y)) * Mathf.Rad2Deg;
	}

	// Direction from 'from' to 'to' in the XY plane, counter-clockwise from +x.
	public static float CalculateAngleOnXY(Vector3 from, Vector3 to)
	{
		return Mathf.Atan2(to.y - from.y, to.x - from.x) * Mathf.Rad2Deg;
	}

	public static Vector3 GetCollisionNormal(Collision collision)
	{
		Vector3 sum = Vector3.zero;
		foreach (ContactPoint contact in collision.contacts)
		{
			sum += contact.normal;
		}
		return sum.sqrMagnitude > 0.0f ? sum.normalized : Vector3.up;
	}

	//-----------------------------------------------------------------------
	// Sight: only land blocks, water does not.

	public static bool NNUKE_CanASeeB(Transform a, Transform b, float maxDistanceSqr, out Vector3 relativePosition)
	{
		relativePosition = b.position - a.position;
		if (relativePosition.sqrMagnitude > maxDistanceSqr)
		{
			return false;
		}
		return !NNUKE_IsLandBetween(a.position, b.position, SIGHT_STEP);
	}

	// Stricter: denser samples along the centre line and both sides of a ship-wide corridor.
	public static bool NNUKE_CanASeeBAccurate(Transform a, Transform b)
	{
		Vector3 from = a.position;
		Vector3 to = b.position;
		Vector3 side = new Vector3(from.y - to.y, to.x - from.x, 0.0f).normalized * SIGHT_HALF_WIDTH_ACCURATE;
		return !NNUKE_IsLandBetween(from, to, SIGHT_STEP_ACCURATE)
			&& !NNUKE_IsLandBetween(from + side, to + side, SIGHT_STEP_ACCURATE)
			&& !NNUKE_IsLandBetween(from - side, to - side, SIGHT_STEP_ACCURATE);
	}

	private static bool NNUKE_IsLandBetween(Vector3 from, Vector3 to, float step)
	{
		Vector3 d = to - from;
		d.z = 0.0f;
		float length = d.magnitude;
		for (float s = SIGHT_END_MARGIN; s < length - SIGHT_END_MARGIN; s += step)
		{
			if (NNUKE_IsLandAt(from + d * (s / length)))
			{
				return true;
			}
		}
		return false;
	}

	private static bool NNUKE_IsLandAt(Vector3 p)
	{
		p.z = -100.0f;
		foreach (RaycastHit hit in Physics.RaycastAll(p, Vector3.forward, 200.0f))
		{
			GameObject gO = hit.transform.gameObject;
			if (gO.tag == "Land")
			{
				scriptLand land = gO.GetComponent<scriptLand>();
				if (land == null || land.m_type != scriptLand.TYPE_WATER)
				{
					return true;
				}
			}
		}
		return false;
	}

	//-----------------------------------------------------------------------
	// Explosions

	// XY distance from the centre to the target's surface (its collider's bounds), or to its pivot without one.
	private static float DistanceToSurfaceXY(GameObject target, float x, float y)
	{
		Collider c = target.GetComponentInChildren<Collider>();
		Vector3 p = target.transform.position;
		float dx = x - p.x;
		float dy = y - p.y;
		if (c != null)
		{
			Bounds b = c.bounds;
			dx = Mathf.Max(Mathf.Abs(x - b.center.x) - b.extents.x, 0.0f);
			dy = Mathf.Max(Mathf.Abs(y - b.center.y) - b.extents.y, 0.0f);
		}
		return Mathf.Sqrt(dx * dx + dy * dy);
	}

	// Pushes t's body away from the centre in the XY plane, fading to nothing at the radius.
	// The callers scale 'force' by the mass, so the change of velocity does not depend on it.
	public static void NNUKE_AddExplosionForce(Transform t, float force, Vector3 center, float radius)
	{
		Rigidbody body = t.GetComponent<Rigidbody>();
		if (body == null || body.isKinematic)
		{
			return;
		}
		float distance = DistanceToSurfaceXY(t.gameObject, center.x, center.y);
		if (distance >= radius)
		{
			return;
		}
		Vector3 away = t.position - center;
		away.z = 0.0f;
		body.velocity += away.normalized * (force * (1.0f - distance / radius) / body.mass);
	}

	// damage = radius * (1 - d / radius) at distance d from the target's surface; false when out of range.
	public static bool NNUKE_CalculateExplosionDamage(float x, float y, float radius, GameObject target, out float damage)
	{
		damage = 0.0f;
		float distance = DistanceToSurfaceXY(target, x, y);
		if (distance >= radius)
		{
			return false;
		}
		damage = radius - distance;
		return true;
	}

	// Same player means the same network player and the same local player index.
	public static bool NNUKE_AreFromTheSamePlayer(Transform a, Transform b)
	{
		string playerA, playerB;
		int localA, localB;
		scriptNetworkID.NNUKE_GetPlayerAndLocalIDs(a, out playerA, out localA);
		scriptNetworkID.NNUKE_GetPlayerAndLocalIDs(b, out playerB, out localB);
		return playerA == playerB && localA == localB;
	}
}
