using UnityEngine;

/// <summary>
/// Placed on the sprite on a Gravity Field object
/// </summary>
public sealed class scriptGravityField : MonoBehaviour {

	/// <summary>
	/// Raises the trigger stay event.
	/// </summary>
	/// <param name="other">Other.</param>
	void OnTriggerStay( Collider other )
	{		
		CollidedWith( other.gameObject, other.gameObject.transform.position );
	}
	
	void OnTriggerEnter( Collider other )
	{
		CollidedWith( other.gameObject, other.gameObject.transform.position );
	}

    void OnCollisionEnter( Collision collision )
    {
        CollidedWith( collision.gameObject, collision.contacts[0].point ); 
    }
	
	/// <summary>
	/// Pulls any non-kinematic rigidbody toward the field's centre, at full strength at the centre
	/// and fading linearly to zero at the sphere's edge.
	/// </summary>
	void CollidedWith( GameObject gO, Vector3 collisionPos )
	{
		if ( gO.GetComponent<Rigidbody>() == null ) return;
		
		if ( gO.GetComponent<Rigidbody>().isKinematic )	return;
		
		const float c_accelerationStanard = 40f;

		Rigidbody l_rB = gO.GetComponent<Rigidbody>();
		
		if ( l_rB != null )
		{	              
			// Add the velocity to the player with falloff
				
			Vector3 l_direction = transform.position - gO.transform.position;
			SphereCollider l_sCollider = GetComponent<SphereCollider>(); // We are assuming gravity field is a sphere
				
			// Normalised by the world radius (x scale times collider radius only), so 0 is the
			// centre and 1 the edge. The clamp stops anything outside from being pushed away.
			float l_distance = l_direction.magnitude / transform.lossyScale.x / l_sCollider.radius;
				
			if ( l_distance > 1.0f )
			{
				l_distance = 1.0f;
			}
			else if ( l_distance < 0f )
			{
				l_distance = 0f;
			}
			
			// Example: halfway out gives 40 * (1 - 0.5) = 20 per reference frame, then scaled by
			// sm_deltaTime * 50.
			l_rB.velocity += l_direction.normalized * c_accelerationStanard * ( 1f - l_distance ) * scriptGameController.sm_deltaTime * 50f; // 50f is a reference framerate for these values
		}
	}
}
