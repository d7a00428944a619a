/*
 * Shows the player's country code and operating system beside two connection-filter checkboxes.
 * Whenever the window is enabled it loads the two saved filter flags into the boxes, and when it
 * is disabled it writes the box states back.
 */
using UnityEngine;

public class scriptFilterWindow : MonoBehaviour
{
	public Transform m_checkBoxCountry = null;

	public Transform m_checkBoxOS = null;

	public Transform m_labelCountry = null;

	public Transform m_labelOS = null;

	void Start()
	{
		var label = m_labelCountry.GetComponent<UILabel>();
		// Start runs once per object, so this suffix is added to the label's existing text only
		// once.
		label.text += "(" + scriptNetworkManager.NNUKE_sm_countryCode + ")";

		label = m_labelOS.GetComponent<UILabel>();
		label.text += "\n(" + scriptNetworkManager.NNUKE_sm_operatingSystem + ")";
	}

	void OnEnable()
	{
		scriptMisc.WriteCheckBox(m_checkBoxCountry, scriptSaveGameManager.sm_acceptConnectionsOnlyFromMyCountry);
		scriptMisc.WriteCheckBox(m_checkBoxOS, scriptSaveGameManager.sm_acceptConnectionsOnlyFromMyOS);
	}

	void OnDisable()
	{
		scriptSaveGameManager.sm_acceptConnectionsOnlyFromMyCountry = scriptMisc.ReadCheckBox(m_checkBoxCountry);
		scriptSaveGameManager.sm_acceptConnectionsOnlyFromMyOS = scriptMisc.ReadCheckBox(m_checkBoxOS);
	}
}
