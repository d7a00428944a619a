/*
 * Initialize reparents one category's item Transforms under m_content, stacks them downward
 * m_itemHeight apart and renames them "ListItem i", the names ScrollTo searches for. Scrolling is
 * only a vertical offset of m_content from the position Awake recorded, so Awake must run before
 * any Initialize or Clear.
 */
using UnityEngine;
using System.Collections.Generic;

// A vertical list of ScrollableListItems under m_content. A pressed item is handed to m_target
// ("ScrollableListManagerListItemPressed"); a focused item is scrolled into view.
public sealed class ScrollableListManager : MonoBehaviour
{
	public ScrollableListData m_scrollableListData = null;
	public Transform m_content = null;
	public GameObject m_target = null;
	public float m_itemHeight = 80f;
	public float m_visibleHeight = 400f;

	private List<object> m_items = new List<object>();
	private Vector3 m_contentStart;
	private float m_scroll = 0f;

	void Awake()
	{
		m_contentStart = m_content.localPosition;
	}

	// shows category 'index' of the data
	public void Initialize(ScrollableListData data, int index)
	{
		Clear();
		m_scrollableListData = data;
		m_items = data.m_categories[index];

		for (int i = 0; i < m_items.Count; i++)
		{
			Transform itemT = (Transform)m_items[i];
			Vector3 scale = itemT.localScale;
			// Setting parent keeps the world scale, so the saved local scale is put back to keep
			// the item's own size.
			itemT.parent = m_content;
			itemT.localScale = scale;
			itemT.localPosition = new Vector3(0f, -i * m_itemHeight, 0f);
			itemT.name = "ListItem " + i;
			itemT.GetComponent<ScrollableListItem>().m_scrollableListManager = transform;
			NGUITools.SetActive(itemT.gameObject, true);
		}
		SetScroll(0f);
	}

	public void Clear()
	{
		foreach (object item in m_items)
		{
			Destroy(((Transform)item).gameObject);
		}
		m_items.Clear();
		m_scrollableListData = null;
		SetScroll(0f);
	}

	public void ListItemPressed(ScrollableListItem item)
	{
		m_target.SendMessage("ScrollableListManagerListItemPressed", item, SendMessageOptions.DontRequireReceiver);
	}

	public void ScrollTo(string itemName)
	{
		for (int i = 0; i < m_items.Count; i++)
		{
			if (((Transform)m_items[i]).name == itemName)
			{
				// With 80-high items, a 400-high view and scroll 0, item 6 has top 480; its
				// bottom, 560, is past 400, so scroll becomes 160 and the item sits at the view's
				// bottom.
				float top = i * m_itemHeight;
				if (top < m_scroll)
				{
					SetScroll(top);
				}
				else if (top + m_itemHeight > m_scroll + m_visibleHeight)
				{
					SetScroll(top + m_itemHeight - m_visibleHeight);
				}
				return;
			}
		}
	}

	private void SetScroll(float scroll)
	{
		m_scroll = scroll;
		m_content.localPosition = m_contentStart + new Vector3(0f, scroll, 0f);
	}
}
