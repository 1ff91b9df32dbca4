/*
 * Holds the registered colliders and calls ColliderUpdate on each one, in the order added, every
 * Update; RemoveCollider calls OnRemoved before dropping it.
 */
using System.Collections.Generic;
using UnityEngine;

public class FixedCollisionManager
{
    protected List<IFixedCollider> m_Colliders = new List<IFixedCollider>();

    public void AddCollider(IFixedCollider collider)
    {
        m_Colliders.Add(collider);
    }

    public void RemoveCollider(IFixedCollider collider)
    {
        collider.OnRemoved();
        m_Colliders.Remove(collider);
    }

    public void Update()
    {
        foreach (IFixedCollider collider in m_Colliders)
        {
            collider.ColliderUpdate();
        }
    }
}
