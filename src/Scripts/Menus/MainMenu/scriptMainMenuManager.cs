/*
 * Runs the main menu: the feedback window, the network status label and the two rotating rocket
 * images. Input callbacks store the feedback fields in statics, and Send hides the window and
 * posts them as a form. A coroutine waits for the reply and shows the result in a quick result
 * box.
 */
using System.Net.NetworkInformation;
using System.Net.Sockets;
using UnityEngine;
using System.Collections;
using System.Globalization;
using Obfuscar;

////////////////////////////////////////////////////////////////////////////////////////////////////////////////
public sealed class scriptMainMenuManager : MonoBehaviour 
{
	public Transform m_labelNetworkInfo;
	public scriptAddSelectionColorToButtons m_buttonColorAdder;
	public Transform m_centerButtons;
	public Transform m_quitButton;
	public Transform m_buttonInstructions;
	public Transform m_sendFeedbackPanel;
	public Transform m_rocketShipLeft;
	public Transform m_rocketShipRight;
	public Transform m_quickResultBox;
	public Transform m_labelLite;
	
	private GameObject m_previousFocus;
	
	////////////////////////////////////////////
	// send feedback

	private static string sm_feedbackName = string.Empty;
	private static string sm_feedbackEMail = string.Empty;
	private static string sm_feedbackMessage = string.Empty;
	
	public void OnSendFeedbackName(string s) {sm_feedbackName = s;}
	public void OnSendFeedbackEMail(string s) {sm_feedbackEMail = s; }
	public void OnSendFeedbackMessage(string s) {sm_feedbackMessage = s;}
	public void OnButtonSendFeedbackCancel() {ShowFeedbackWindow(false);}
	public void OnButtonSendFeedbackSend() {ShowFeedbackWindow(false); SendFeedback();}
	public void OnButtonSendFeedback() {ShowFeedbackWindow(true);}

	[Obfuscate]
	private void ShowFeedbackWindow(bool show)
	{
		if (show == true)
		{ // show, remember selection
			// The focus saved here is restored when the window closes.
			m_previousFocus = UICamera.selectedObject;
		}	
	
		NGUITools.SetActive(m_sendFeedbackPanel.gameObject, show);
		NGUITools.SetActiveChildren(m_sendFeedbackPanel.gameObject, show);
		
		// controllers - reassign
		if (scriptAssignGamepadButtons.Instance != null)
		{scriptAssignGamepadButtons.Instance.AssignButtons();}		
	
		if (show == true)
		{
			m_buttonColorAdder.AddColorsToButtons();
			UICamera.selectedObject = scriptMisc.FindChildRecursive(m_sendFeedbackPanel.gameObject, "buttonCancel", true);
		}
		else UICamera.selectedObject = m_previousFocus;
	}	

	[Obfuscate]
	private void SendFeedback()
	{
		string message = sm_feedbackMessage;
		// An empty message is reported at once and nothing is sent; an empty name or e-mail is
		// sent as "?".
		if (message == null || message.Length < 1) 
		{SendFeedbackResult(false, "RESULT - EMPTY FEEDBACK"); return;}
		
		string name = sm_feedbackName;
		if (name == null || name.Length < 1) {name = "?";}
		
		string eMail = sm_feedbackEMail;
		if (eMail == null || eMail.Length < 1) {eMail = "?";}
		
		WWWForm form = new WWWForm();
        form.AddField("name", 		name);
        form.AddField("eMail", 		eMail);
        form.AddField("message", 	message);    
        
		WWW www = new WWW("http://feedback.example/Feedback.php", form);
		StartCoroutine(WaitForRequestSendFeedback(www));
	}

	[Obfuscate]
	private IEnumerator WaitForRequestSendFeedback(WWW www)
	{
		// Wait for download to complete
		yield return www;
		
		if (www.error == null)
		{
			// Only a reply body of exactly "OK" counts as success.
			if (www.text == "OK")
			{ SendFeedbackResult(true, "RESULT - SUCCESS");}
			else
			{ SendFeedbackResult(false, "RESULT - FAILED");}
		}
		else
		{
			SendFeedbackResult(false, "RESULT - FAILED");
		}
	}
	
	[Obfuscate]
	private void SendFeedbackResult(bool success, string message)
	{
		scriptQuickResultBox resultBox = m_quickResultBox.GetComponent<scriptQuickResultBox>();
		resultBox.Show("FEEDBACK", // title
			message, // message
			-1.0f); // shown for endless time
	}

	////////////////////////////////////////////	
	// base methods

	void Start()
	{
		// lite
		NGUITools.SetActive(m_labelLite.gameObject, false);
		
		// game center - remove if found
		GameObject gameCenter = GameObject.Find("ButtonGameCenter");
		// Removing the button also clears the play button's left navigation link, so focus cannot
		// move onto a button that no longer exists.
		if (gameCenter)
		{
			gameCenter.SetActiveRecursively(false);
			UIButtonKeys buttonPlay = GameObject.Find("ButtonPlay").GetComponent<UIButtonKeys>();
			buttonPlay.selectOnLeft = null;
		}

		// GFX quality
		scriptSaveGameManager.SetGFXQuality(scriptSaveGameManager.sm_gfxQuality);

		// Store button
		bool storeButtonActive = true;
		// storeButtonActive is true, so this condition always holds and the store button is hidden
		// whenever it is found.
		if (System.Globalization.CultureInfo.CurrentCulture.ThreeLetterISOLanguageName == "zho" || 
			System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "zh" || 
			Application.systemLanguage == SystemLanguage.Chinese ||
			scriptNetworkManager.NNUKE_sm_countryCode == "CN" ||
			storeButtonActive)
		{
			GameObject storeButton = GameObject.Find("StoreButton");
			if (storeButton != null)
			{
				storeButton.SetActiveRecursively(false);
				UIButtonKeys buttonPlay = GameObject.Find("ButtonPlay").GetComponent<UIButtonKeys>();
				buttonPlay.selectOnRight = null;
			}	
		}	
		
		// sniffer off
		scriptLANSniffer.sm_this.gameObject.SendMessage("OnApplicationQuit", SendMessageOptions.DontRequireReceiver); 

		// controllers - reassign
		if (scriptAssignGamepadButtons.Instance != null)
		{scriptAssignGamepadButtons.Instance.AssignButtons();}		
	}

	void Update()
	{
		UILabel labelNetwork = m_labelNetworkInfo.gameObject.GetComponent<UILabel>();
		string desiredNetLabel = string.Empty;
		if (scriptSaveGameManager.sm_showNetStatus)
		{desiredNetLabel = "NETWORK: " + scriptNetworkManager.sm_testMessage;}
		
		// The label text is assigned only when it differs from the wanted text.
		if (labelNetwork.text != desiredNetLabel)
		{labelNetwork.text = desiredNetLabel;}
		
		// rockets fly
		float seconds = Time.deltaTime;
		// Both rockets turn at 10 degrees per second around z, in opposite directions.
		const float rocketRotationSpeed = 10.0f;
		
		Vector3 rotation = m_rocketShipLeft.localRotation.eulerAngles;
		m_rocketShipLeft.localRotation = Quaternion.Euler(rotation.x, rotation.y, rotation.z + rocketRotationSpeed * seconds);
		rotation = m_rocketShipRight.localRotation.eulerAngles;
		m_rocketShipRight.localRotation = Quaternion.Euler(rotation.x, rotation.y, rotation.z - rocketRotationSpeed * seconds);
	}	
}
