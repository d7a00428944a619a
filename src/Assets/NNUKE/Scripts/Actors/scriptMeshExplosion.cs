/*
 * Start records the starting scale and each material's alpha; each Update turns elapsed time into
 * a fraction from 0 to 1 that drives both growth and fade, and destroys the object once it reaches
 * 1.
 */
using UnityEngine;

// The popped balloon's copy: grows and fades out over LIFE_TIME_S, then removes itself.
public sealed class scriptMeshExplosion : MonoBehaviour
{
    private const float LIFE_TIME_S = 0.5f;
    private const float GROWTH = 1.5f;    // extra scale reached at the end

    private float m_timeS = 0.0f;
    private Vector3 m_startScale;
    private Material[] m_materials;
    private float[] m_startAlpha;

    void Start()
    {
        m_startScale = transform.localScale;
        Renderer r = GetComponent<Renderer>();
        // Renderer.materials gives this renderer its own material copies, so fading them leaves
        // other objects alone; OnDestroy frees them.
        m_materials = (r != null) ? r.materials : new Material[0];
        m_startAlpha = new float[m_materials.Length];
        for (int i = 0; i < m_materials.Length; i++)
        {
            m_startAlpha[i] = m_materials[i].color.a;
        }
    }

    void Update()
    {
        m_timeS += Time.deltaTime;
        // At 0.25 s, t is 0.5: scale is 1.75 times the start and alpha is halved.
        float t = Mathf.Clamp01(m_timeS / LIFE_TIME_S);
        transform.localScale = m_startScale * (1.0f + GROWTH * t);
        for (int i = 0; i < m_materials.Length; i++)
        {
            Color c = m_materials[i].color;
            c.a = m_startAlpha[i] * (1.0f - t);
            m_materials[i].color = c;
        }
        if (t >= 1.0f)
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        // m_materials is still null if the object is destroyed before Start ran.
        for (int i = 0; m_materials != null && i < m_materials.Length; i++)
        {
            Destroy(m_materials[i]);
        }
    }
}
