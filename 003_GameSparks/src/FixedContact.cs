/*
 * Wraps the single collider involved in a contact.
 */
using UnityEngine;

public struct FixedContact
{
    public IFixedCollider m_Collider;

    public FixedContact(IFixedCollider collider)
    {
        m_Collider = collider;
    }
}
