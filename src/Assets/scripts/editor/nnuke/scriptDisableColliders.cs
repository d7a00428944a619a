/*
 * While Active, enabling this component disables every collider collected in Awake except those in
 * CollidersToSkip, and disabling it enables them again. ActivateColliderDisablers sets Active on
 * the instances FindObjectsOfType returns. ReInitialize flags every instance, including inactive
 * ones, to re-collect colliders before the next switch.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class scriptDisableColliders : MonoBehaviour
{
    public Collider[] CollidersToSkip;
    public bool Active = false;
    private bool m_reInitialize = false;
    private List<Collider> m_colliders = new List<Collider>();
    /// <summary>
    /// Lookup set for CollidersToSkip, filled in Awake before the first collection.
    /// </summary>
    private HashSet<Collider> m_notToOperate = new HashSet<Collider>();

    public static void ActivateColliderDisablers()
    {
        scriptDisableColliders[] disablers = (scriptDisableColliders[])FindObjectsOfType(typeof(scriptDisableColliders));
        foreach (scriptDisableColliders disabler in disablers)
        {
            disabler.Active = true;
        }
    }

    public static void ReInitialize()
    {
        scriptDisableColliders[]    disablers = (scriptDisableColliders[])Resources.FindObjectsOfTypeAll(typeof(scriptDisableColliders));
        foreach (scriptDisableColliders disabler in disablers)
        {
            disabler.m_reInitialize = true;
        }
    }

    private void Awake()
    {
        foreach (Collider c in CollidersToSkip)
        {
            m_notToOperate.Add(c);
        }
        FindColliders();
    }

    private void OnEnable()
    {
        if (Active)
        {
            if (m_reInitialize)
            {
                FindColliders();
            }
            SetCollisionState(false);
        }
    }

    private void OnDisable()
    {
        if (Active)
        {
            if (m_reInitialize)
            {
                FindColliders();
            }
            SetCollisionState(true);
        }
    }

    private void FindColliders()
    {
        m_colliders.Clear();
        // Gathers the colliders found at this moment, so colliders created later are only included
        // after ReInitialize.
        Collider[] colliders = (Collider[])FindObjectsOfType(typeof(Collider));
        foreach (Collider collider in colliders)
        {
            if (!m_notToOperate.Contains(collider))
            {
                m_colliders.Add(collider);
            }
        }
        m_reInitialize = false;
    }

    private void SetCollisionState(bool collidersEnabled)
    {
        foreach (Collider collider in m_colliders)
        {
            // Destroyed colliders left in the list are skipped.
            if (collider != null)
            {
                collider.enabled = collidersEnabled;
            }
        }
    }
}
