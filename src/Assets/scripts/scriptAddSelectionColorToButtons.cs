using UnityEngine;
using System.Collections.Generic;

// Shows the keyboard / gamepad focus: the widgets of the selected button (among the buttons
// below this object) are tinted with m_selectedColor.
public sealed class scriptAddSelectionColorToButtons : MonoBehaviour
{
	public Color m_selectedColor = new Color(1f, 0.8f, 0f, 1f);

	private Dictionary<GameObject, UIWidget[]> m_buttons = new Dictionary<GameObject, UIWidget[]>();
	private Dictionary<UIWidget, Color> m_normalColors = new Dictionary<UIWidget, Color>();
	private GameObject m_tinted = null;

	void Start()
	{
		AddColorsToButtons();
	}

	void Update()
	{
		GameObject selected = UICamera.selectedObject;
		// Colours change only when the selection changes, not on every frame.
		if (selected == m_tinted)
		{
			return;
		}

		ResetColors();
		UIWidget[] widgets;
		// A selection that isn't a registered button leaves all buttons untinted and m_tinted
		// null.
		if (selected != null && m_buttons.TryGetValue(selected, out widgets))
		{
			foreach (UIWidget w in widgets)
			{
				w.color = m_selectedColor;
			}
			m_tinted = selected;
		}
	}

	// takes in the buttons that are active now
	public void AddColorsToButtons()
	{
		foreach (UIButton button in transform.GetComponentsInChildren<UIButton>())
		{
			UIWidget[] widgets = button.transform.GetComponentsInChildren<UIWidget>();
			foreach (UIWidget w in widgets)
			{
				// The first colour seen is kept, so calling this again while a button is tinted
				// doesn't record the tint as its normal colour.
				if (!m_normalColors.ContainsKey(w))
				{
					m_normalColors[w] = w.color;
				}
			}
			m_buttons[button.gameObject] = widgets;
		}
	}

	public void ResetColors()
	{
		if (m_tinted != null)
		{
			// m_tinted is always a key of m_buttons, because Update sets it only after a
			// successful lookup.
			foreach (UIWidget w in m_buttons[m_tinted])
			{
				w.color = m_normalColors[w];
			}
		}
		m_tinted = null;
	}
}
