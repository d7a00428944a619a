using System.Collections.Generic;
using UnityEngine;

// TV overscan: while scriptSaveGameManager.sm_overscan is on, everything anchored to a screen edge
// (the children of each active UIAnchor) is moved inwards by a margin; off, it goes back.
// The shift applied to each child is remembered, so repeated calls do not add up.
public static class SafeZoneManagerScript
{
	private const float MARGIN = 0.05f;	// of the UI's virtual height

	private static Dictionary<Transform, Vector3> sm_applied = new Dictionary<Transform, Vector3>();

	public static void ApplySafeZone(float scale)
	{
		List<Transform> gone = new List<Transform>();
		foreach (Transform t in sm_applied.Keys)
		{
			if (t == null)
			{
				gone.Add(t);
			}
		}
		foreach (Transform t in gone)
		{
			sm_applied.Remove(t);
		}

		foreach (UIAnchor anchor in Object.FindObjectsOfType(typeof(UIAnchor)))
		{
			Transform anchorT = anchor.transform;
			Vector3 inwards = Vector3.zero;
			if (scriptSaveGameManager.sm_overscan)
			{
				inwards = anchorT.InverseTransformDirection(Inwards(anchor.side)) * (MARGIN * scale * VirtualHeight(anchorT));
			}
			for (int i = 0; i < anchorT.childCount; i++)
			{
				Transform child = anchorT.GetChild(i);
				Vector3 old;
				sm_applied.TryGetValue(child, out old);
				child.localPosition += inwards - old;
				sm_applied[child] = inwards;
			}
		}
	}

	// Towards the middle of the screen from the anchored edge or corner.
	private static Vector3 Inwards(UIAnchor.Side side)
	{
		switch (side)
		{
			case UIAnchor.Side.TopLeft:     return new Vector3(1f, -1f, 0f);
			case UIAnchor.Side.Top:         return new Vector3(0f, -1f, 0f);
			case UIAnchor.Side.TopRight:    return new Vector3(-1f, -1f, 0f);
			case UIAnchor.Side.Left:        return new Vector3(1f, 0f, 0f);
			case UIAnchor.Side.Right:       return new Vector3(-1f, 0f, 0f);
			case UIAnchor.Side.BottomLeft:  return new Vector3(1f, 1f, 0f);
			case UIAnchor.Side.Bottom:      return new Vector3(0f, 1f, 0f);
			case UIAnchor.Side.BottomRight: return new Vector3(-1f, 1f, 0f);
			default:                        return Vector3.zero;
		}
	}

	// The height of the UI in the units of its widgets: the UIRoot's manualHeight, else the screen's.
	private static float VirtualHeight(Transform t)
	{
		for (; t != null; t = t.parent)
		{
			UIRoot root = t.GetComponent<UIRoot>();
			if (root != null)
			{
				return root.manualHeight;
			}
		}
		return Screen.height;
	}
}
