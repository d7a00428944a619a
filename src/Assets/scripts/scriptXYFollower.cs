/*
 * Each frame moves this object to the average X and Y of its active, non-null masters. Z is held
 * at m_z.
 */
using UnityEngine;

public sealed class scriptXYFollower : MonoBehaviour
{
    public Transform[] m_masters;
    public float m_z = 0; 

    void Update()
    {
        float sumX = 0;
        float sumY = 0;
        int count = 0; 
        for(int ii = 0; ii < m_masters.Length; ii++)
        {
            Transform master = m_masters[ii];

            if(master == null)
            {
                continue; 
            }

            if(!master.gameObject.activeSelf)
            {
                continue; 
            }

            Vector3 pos = master.position;
            sumX += pos.x;
            sumY += pos.y;

            count++; 
        }

        // With no usable master the position stays unchanged. For example, masters at x 0 and x 4
        // place it at x 2.
        if (count > 0)
        {
            transform.position = new Vector3(sumX / count, sumY / count, m_z); 
        }
    }
}
