using UnityEngine;

// "< item >" selector: the label shows the current item, its two buttons send
// OnButtonPrevious / OnButtonNext (UIButtonMessage) to this object. Both ends wrap around.
public sealed class TwoButtonSelectorManager : MonoBehaviour
{
	public string[] m_items = new string[0];
	public UILabel m_label = null;

	private int m_selection = 0;

	void Awake()
	{
		UpdateLabel();
	}

	void OnButtonPrevious()
	{
		if (m_items.Length > 0)
		{
			m_selection = (m_selection + m_items.Length - 1) % m_items.Length;
			UpdateLabel();
		}
	}

	void OnButtonNext()
	{
		if (m_items.Length > 0)
		{
			m_selection = (m_selection + 1) % m_items.Length;
			UpdateLabel();
		}
	}

	public int GetSelection()
	{
		return m_selection;
	}

	public string GetSelectionString()
	{
		return m_items[m_selection];
	}

	// out-of-range indices are ignored
	public void SetSelection(int index)
	{
		if (index >= 0 && index < m_items.Length)
		{
			m_selection = index;
			UpdateLabel();
		}
	}

	// items not in the list are ignored
	public void SetSelection(string item)
	{
		SetSelection(System.Array.IndexOf(m_items, item));
	}

	public void SetSelectionItems(string[] items, int index)
	{
		m_items = items;
		m_selection = Mathf.Clamp(index, 0, items.Length - 1);
		UpdateLabel();
	}

	private void UpdateLabel()
	{
		m_label.text = m_items.Length > 0 ? m_items[m_selection] : string.Empty;
	}
}
