using UnityEngine;

/// <summary>
/// Level record - an id and a name.
/// </summary>
public sealed class scriptLevel
{
	public int    m_iD;
	/// <summary>
	/// The name starts empty, not null; m_iD defaults to 0.
	/// </summary>
	public string m_name = string.Empty;
}
