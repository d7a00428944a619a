/*
 * A list entry that passes its events on to the ScrollableListManager component on the
 * m_scrollableListManager transform: a click hands over the item itself, and selection scrolls the
 * list to this object's name.
 */
using UnityEngine;

public sealed class ScrollableListItem : MonoBehaviour
{
    public int              m_iD;
    public object           m_payloadObject;
    public Transform        m_scrollableListManager;

    void OnClick()
    {
        ScrollableListManager listManager = m_scrollableListManager.GetComponent<ScrollableListManager>();
        listManager.ListItemPressed(this);
    }

    void OnSelect()
    {
        Debug.Log("ScrollableListItem::OnSelect(): name = " + name);
        ScrollableListManager listManager = m_scrollableListManager.GetComponent<ScrollableListManager>();
        listManager.ScrollTo(name);
    }
}
