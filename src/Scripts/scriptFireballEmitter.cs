/*
 * On the server only, fires a fireball after each fixed delay by sending a bullet-creation
 * request. The direction comes from the emitter's z rotation plus 90 degrees, and the speed scales
 * with its z scale.
 */
using UnityEngine;

public sealed class scriptFireballEmitter : MonoBehaviour
{
	public float m_emitTimer;

	public float m_emitDelay = 5.0f;  // in seconds

	void Start()
	{
		// A random starting phase staggers emitters so they do not fire together.
		m_emitTimer = Random.Range(0.0f, m_emitDelay);
	}

	void FixedUpdate()
	{
		if (!Network.isServer)
		{
			return;
		}

		m_emitTimer += Time.deltaTime;

		if (m_emitTimer > m_emitDelay)
		{
			// Keeps the overshoot, e.g. with a 5 s delay a timer of 5.02 restarts at 0.02.
			m_emitTimer -= m_emitDelay;		// more consistent
			Emit();
		}
	}

	[Obfuscar.Obfuscate]
	public void Emit()
	{
		float ang = (transform.rotation.eulerAngles.z + 90.0f) * Mathf.PI / 180.0f;
		var force = new Vector3(Mathf.Cos(ang), Mathf.Sin(ang), 0.0f);
		force *= 57.295776f;

		var speed = force * transform.localScale.z * 0.1f;

		scriptGameController.SendCreateObject(scriptNetworkID.TYPE_BULLET, scriptGameController.GUN_FIREBALL, transform.position, 1.0f, Quaternion.Euler(0.0f, 0.0f, ang * Mathf.Rad2Deg), speed, 0, true, Network.player.ToString(), -100);
	}
}
