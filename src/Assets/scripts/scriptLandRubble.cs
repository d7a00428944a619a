using UnityEngine;

public sealed class scriptLandRubble : MonoBehaviour 
{
    public float m_lifeTimeS = 10f;

    // Use this for initialization
	void Start () 
    {
        // Varies the lifetime by up to ±10% (10 s becomes 9 to 11 s) so rubble doesn't all vanish
        // in the same frame.
        m_lifeTimeS += Random.Range( -0.1f, 0.1f ) * m_lifeTimeS;
	}
	
	// Update is called once per frame
	void Update () 
    {
        m_lifeTimeS -= Time.deltaTime;

        if ( m_lifeTimeS <= 0f )
        {
            Destroy( gameObject );
        }
	}
}
