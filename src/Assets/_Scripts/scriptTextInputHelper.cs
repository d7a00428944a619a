using UnityEngine;


//
// This script activates the UIInput field. Once the text is submitted, entered, it will send a message		
// to the given handler function
//
public sealed class scriptTextInputHelper : MonoBehaviour
{

	/// <summary>
	/// Receives the final text through SendMessage; a handler without that function is silently
	/// ignored.
	/// </summary>
	public GameObject	Handler;
	public string		HandlerFunction;
	public bool			ResetIfNotAccepted;

	UIInput				m_input;
	string				m_nameBeforeEditing;
	bool				m_gettingInput;

	//------------------------------------------------------------------------
	void Start()
	{
		m_input = GetComponent<UIInput>();
		// Snapshot of the label text, sent back instead of the typed text when ResetIfNotAccepted
		// is set.
		m_nameBeforeEditing = m_input.label.text;
		m_gettingInput = false;
	}

	//------------------------------------------------------------------------

	//
	// If we are currently not handling text input and the UIInput is not selected
	// do nothing. Just update the original name (the name before we started any edit session)
	//
	// When we are handling text input and the UIInput gets deselected, we know that the edit
	// session is completed. We can then activate the handler function
	//
	// If we arent handling text input at the moment and we detect a UIInput selected, make note
	// of that so that when the edit session is completed (ie UIInput gets deselected), we can
	// take action.
	//
	void Update()
	{

		if (!m_gettingInput && !m_input.selected)
		{

			// not handling text input, UIInput is not even selected
			// just update the original name (the name before we started any edit session)
			m_nameBeforeEditing = m_input.label.text;

		}
		else if (m_gettingInput && m_input.selected)
		{

			// Already handling text input, UIInput is still selected
			// NOP

		}
		else if (m_gettingInput && !m_input.selected)
		{

			// handling text input, but UIInput is no longer currently selected
			// That means the edit session is over - so send message to respective handler
			// function
			// NOTE: Not all handlers will necessarily accept the message
			Handler.SendMessage(HandlerFunction, (ResetIfNotAccepted) ? m_nameBeforeEditing : m_input.text, SendMessageOptions.DontRequireReceiver);

			// Done with handling text input
			m_gettingInput = false;

		}
		else if (!m_gettingInput && m_input.selected)
		{

			// Not handling text input, but UIInput is currently selected
			// Just make note that an edit session has begun
			m_gettingInput = true;

		}

	}

	//------------------------------------------------------------------------
	void OnSubmit(string name)
	{
		// Clearing the flag first means the deselect that follows a submit does not send a second
		// message for the same edit.
		m_gettingInput = false;
		if (Handler != null)
		{
			Handler.SendMessage(HandlerFunction, name, SendMessageOptions.DontRequireReceiver);
		}
	}

}
