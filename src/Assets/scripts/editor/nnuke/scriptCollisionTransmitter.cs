/*
 * Forwards trigger and collision events from a child collider to the scriptEditorPhysicsObject on
 * its parent.
 */
using UnityEngine;

public class scriptCollisionTransmitter : MonoBehaviour
{
	public scriptEditorPhysicsObject m_parent;
	public bool m_detachFromParent = false;
	
	private void Start()
	{
		bool isEditorScene = Application.loadedLevelName == "sceneEditor";
		if (transform.parent != null)
		{
			// The parent script is looked up before optional detaching, so events still reach it
			// afterwards.
			m_parent = transform.parent.GetComponent<scriptEditorPhysicsObject>();
		}
		if (m_detachFromParent)
		{
			transform.parent = null;
		}
	}
	
	private void OnTriggerStay(Collider other)
	{
		m_parent.OnTriggerStay(other);
	}

	private void OnTriggerEnter(Collider other)
	{
		m_parent.OnTriggerEnter(other);
	}

	private void OnCollisionEnter(Collision collision)
	{
		m_parent.OnCollisionEnter(collision);
	}
}
