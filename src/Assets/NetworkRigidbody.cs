using UnityEngine;

// The ship's state for the other peers: its owner writes the effect bits each FixedUpdate
// (scriptNetworkManager's PARTICLE_MASK_* and NETWORK_RIGIDBODY_*_MASK), the copies read them.
// With one peer per process nothing is streamed, so the bits are all it holds.
public sealed class NetworkRigidbody : MonoBehaviour
{
	public int m_flags;
}
