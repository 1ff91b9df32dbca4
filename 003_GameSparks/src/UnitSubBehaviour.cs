/*
 * Base for unit sub-behaviours: Begin caches the UnitBehaviour on the same GameObject, so
 * subclasses must call it first.
 */
using UnityEngine;

[RequireComponent(typeof(UnitBehaviour))]
public class UnitSubBehaviour : MonoBehaviour
{
    [HideInInspector]
    public UnitBehaviour m_ParentBehaviour;

    public virtual void Begin()
    {
        m_ParentBehaviour = GetComponent<UnitBehaviour>();
    }
}
