using UnityEngine;
using System.Collections.Generic;

// Links the active buttons of the scene for keyboard / gamepad navigation: each direction
// goes to the nearest clickable button that way.
public sealed class scriptAssignGamepadButtons : MonoBehaviour
{
	public static scriptAssignGamepadButtons Instance = null;

	private List<UIButtonKeys> m_buttons = new List<UIButtonKeys>();

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	// selectDefault: when nothing active has the focus, give it to the top left button
	public void AssignButtons(bool selectDefault = true)
	{
		m_buttons.Clear();
		UIButtonKeys[] keys = (UIButtonKeys[])FindObjectsOfType(typeof(UIButtonKeys));
		foreach (UIButtonKeys k in keys)
		{
			Collider c = k.GetComponent<Collider>();
			if (c == null || c.enabled)
			{
				m_buttons.Add(k);
			}
		}

		UIButtonKeys topLeft = null;
		foreach (UIButtonKeys k in m_buttons)
		{
			k.selectOnUp = FindNearest(k, new Vector3(0f, 1f, 0f));
			k.selectOnDown = FindNearest(k, new Vector3(0f, -1f, 0f));
			k.selectOnLeft = FindNearest(k, new Vector3(-1f, 0f, 0f));
			k.selectOnRight = FindNearest(k, new Vector3(1f, 0f, 0f));

			Vector3 p = k.transform.position;
			if (topLeft == null || p.y > topLeft.transform.position.y ||
				(p.y == topLeft.transform.position.y && p.x < topLeft.transform.position.x))
			{
				topLeft = k;
			}
		}

		GameObject selected = UICamera.selectedObject;
		if (selectDefault && topLeft != null && (selected == null || !selected.active))
		{
			UICamera.selectedObject = topLeft.gameObject;
		}
	}

	// nearest button within 45 degrees of 'dir', the sideways distance counting double
	private UIButtonKeys FindNearest(UIButtonKeys from, Vector3 dir)
	{
		Vector3 pos = from.transform.position;
		UIButtonKeys best = null;
		float bestDist = float.MaxValue;
		foreach (UIButtonKeys k in m_buttons)
		{
			Vector3 d = k.transform.position - pos;
			d.z = 0f;
			if (dir.x == 0f) d.x *= 2f;
			else d.y *= 2f;

			float dist = d.sqrMagnitude;
			if (k != from && dist > 0f && Vector3.Dot(dir, d) >= 0.707f * Mathf.Sqrt(dist) && dist < bestDist)
			{
				best = k;
				bestDist = dist;
			}
		}
		return best;
	}
}
