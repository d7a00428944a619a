/*
 * A UI button that, when clicked, reports its configured ID to the
 * scriptServerScreenHostAGameManager on m_manager, which handles the action.
 */
using UnityEngine;

public sealed class scriptServerScreenHostAGameButtons : MonoBehaviour
{
	public Transform m_manager;
	/// <summary>
	/// One of the BUTTON_ constants below; BUTTON_NONE (-1) means no ID is assigned.
	/// </summary>
	public int m_iD = BUTTON_NONE;
	public const int			BUTTON_NONE					= -1;
	public const int			BUTTON_BACK					= 0;
	public const int			BUTTON_HOST					= 1;
	public const int			BUTTON_LEVEL_1				= 2;
	public const int			BUTTON_LEVEL_2				= 3;
	public const int			BUTTON_LEVEL_3				= 4;

	void OnClick()
	{
        var manager = m_manager.GetComponent<scriptServerScreenHostAGameManager>();
        manager.ButtonPressed(m_iD);
	}
}
