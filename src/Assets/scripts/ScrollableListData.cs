/*
 * Holds category labels alongside, per category, a list of arbitrary payload objects.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class ScrollableListData
{
    public List<string> m_categoryLabels;
    public List<List<object>> m_categories;
}
