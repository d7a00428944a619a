using UnityEngine;

/// <summary>
/// This script is run one time in a HUD scene - it changes the positioning of the bar buttons and their scaling to suit the window size (on a mobile device, depending on the size/resolution of the screen)
/// 
/// </summary>
public class scriptHUDManager : MonoBehaviour {
	
	// Use this for initialization
	void Start () {

        //
        // Calculate the number to move the bar buttons by based on the aspect ratio

        float l_width  = (float)Screen.width;
        float l_height = (float)Screen.height;
        float l_aspectRatio = l_width * 1.0f / l_height;

        float l_idealAspectRatio = 4f / 3f; // 4:3 aspect ratio
        float l_maxAspectRatio = 2.164251f; // 1792:828 aspect ratio (iPhone XR)

        // Limit aspect ratio...

        if ( l_aspectRatio < l_idealAspectRatio )
        {
            // The clamp keeps the lerp ratio within 0..1. At 4:3 or narrower, every button keeps
            // its scene layout.
            l_aspectRatio = l_idealAspectRatio;
        }
        else if ( l_aspectRatio > l_maxAspectRatio )
        {
            l_aspectRatio = l_maxAspectRatio;
        }

        // Calculate lerp amount

        float l_lerpRatio = Mathf.InverseLerp( l_idealAspectRatio, l_maxAspectRatio, l_aspectRatio );

        // Example: 16:9 (1.778) gives a ratio of (1.778 - 1.333) / (2.164 - 1.333) ≈ 0.535, so the
        // bottom panel scale is ≈ 1.40.
        float l_scale = Mathf.Lerp( 1f, 1.75f, l_lerpRatio );

        // These Find paths must match the scene hierarchy names exactly; a renamed object makes
        // Find return null and this line throws.
        Transform l_panelTransform = transform.Find( "Camera" ).Find( "Anchor, bottom" ).Find( "Panel" );

        l_panelTransform.localScale = new Vector3( l_scale, l_scale, 1f );

        float l_pivotMovement = Mathf.Lerp( 0f, 65f, l_lerpRatio );
        l_scale = Mathf.Lerp( 1f, 1.5f, l_lerpRatio );

        Transform l_transform = transform.Find( "Camera" ).Find( "Anchor, bottom-right" ).Find( "Panel, Turning - Right" );

        // Turn left

        Transform l_childTransform = l_transform.Find( "Pivot - Turn Left" );
        // Offsets are added to the positions set in the scene, so running this again would shift
        // the buttons a second time.
        l_childTransform.localPosition += new Vector3( -l_pivotMovement, 0f, 0f );
        l_childTransform.localScale = new Vector3( l_scale, l_scale, 1f );

        // Turn right

        l_childTransform = l_transform.Find( "Pivot - Turn Right" );
        // In each turning panel the outer button moves sideways away from the corner and the inner
        // one moves up, so the two stay apart as they grow.
        l_childTransform.localPosition += new Vector3( 0f, l_pivotMovement, 0f );
        l_childTransform.localScale = new Vector3( l_scale, l_scale, 1f );

        // L

        l_transform = transform.Find( "Camera" ).Find( "Anchor, bottom-left" ).Find( "Panel, Turning - Left" );

        // Turn right

        l_childTransform = l_transform.Find( "Pivot - Turn Right" );
        l_childTransform.localPosition += new Vector3( l_pivotMovement, 0f, 0f );
        l_childTransform.localScale = new Vector3( l_scale, l_scale, 1f );

        // Turn left

        l_childTransform = l_transform.Find( "Pivot - Turn Left" );
        l_childTransform.localPosition += new Vector3( 0f, l_pivotMovement, 0f );
        l_childTransform.localScale = new Vector3( l_scale, l_scale, 1f );

        // Do right buttons

        l_pivotMovement = Mathf.Lerp( 0f, 85f, l_lerpRatio );
        l_scale = Mathf.Lerp( 1f, 1.6f, l_lerpRatio );
        float l_secondaryScale = Mathf.Lerp( 1f, 1.5f, l_lerpRatio );

        l_transform = transform.Find( "Camera" ).Find( "Anchor, bottom-right" ).Find( "Panel, Weapons - Right" );

        // Thrust

        l_childTransform = l_transform.Find( "Pivot - Thrust" );

        // Thrust only grows; it is not moved, and the weapon buttons are moved away from it.
        l_childTransform.localScale = new Vector3( l_scale, l_scale, 1f );
		
		// Weapon 1

		l_childTransform = l_transform.Find( "Pivot - Weapon 1" );

		l_childTransform.localScale = new Vector3( l_secondaryScale, l_secondaryScale, 1f );
		l_childTransform.localPosition += new Vector3( 0f, l_pivotMovement, 0f );

		// Weapon 2

		l_childTransform = l_transform.Find( "Pivot - Weapon 2" );

		l_childTransform.localScale = new Vector3( l_secondaryScale, l_secondaryScale, 1f );
		l_childTransform.localPosition += new Vector3( -l_pivotMovement, 0f, 0f );
	}
}
