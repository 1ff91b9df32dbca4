/*
 * Deals the card's Attack to each enemy unit and enemy block among the colliders in the cells this
 * object's collider covers. Anything not owned by the card's player id counts as an enemy. Each
 * target is damaged at most once per instance, tracked in a list, and only that list's count is
 * serialised. Components are fetched in SimOnAdded, which must come before SimUpdate.
 */
using FixMath.NET;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Causes the damage specified on the CardDetatilsComponent to units that come into contact with it
/// </summary>
[AddComponentMenu("Game Components/Damage On Contact")]
[RequireComponent(typeof(IFixedCollider))]
[RequireComponent(typeof(CardDetailsComponent))]
public class DamageOnContact : MonoBehaviour, ISimulatedObject
{
    /// <summary>
    /// Type of damage that is caused
    /// </summary>
    [Tooltip("Type of damage that is caused")]
    public DamageUtils.Type m_DamageType;

    private CardDetailsComponent m_CardDetails;
    private IFixedCollider m_Collider;
    /// <summary>
    /// Holds both units and blocks, and entries are never removed.
    /// </summary>
    private List<GameObject> m_HasDamaged = new List<GameObject>();

    void ISimulatedObject.SimOnAdded()
    {
        m_CardDetails = GetComponent<CardDetailsComponent>();
        m_Collider = GetComponent<IFixedCollider>();
    }

    void ISimulatedObject.SimUpdate(SimulationTick tick)
    {
        List<BoardCell> cells = m_Collider.CurrentCells;
        foreach (BoardCell cell in cells)
        {
            foreach (IFixedCollider other in cell.m_Objects)
            {
                OnContact(other.gameObject);
            }
        }
    }

    void ISimulatedObject.SerialiseState(IBinarySerialiser serialiser)
    {
        serialiser.Serialise(m_HasDamaged.Count);
    }

    string ISimulatedObject.Name()
    {
        return gameObject.name + "|DamageOnContact";
    }

    void ISimulatedObject.SimOnRemoved()
    {
    }

    void ISimulatedObject.SimLateUpdate(SimulationTick tick)
    {
    }

    private void OnContact(GameObject other)
    {
        if (other.tag == "Unit")
        {
            UnitBehaviour unit = other.GetComponent<UnitBehaviour>();
            // Units owned by the casting player are ignored. The damage is read from the card on
            // every hit, and m_DamageType applies only to units.
            if (unit &&
                unit.GetUnit().m_Owner != m_CardDetails.m_PlayerId &&
                !m_HasDamaged.Contains(unit.gameObject))
            {
                unit.Damage(gameObject, m_CardDetails.m_Card.Attack, m_DamageType, false);
                m_HasDamaged.Add(unit.gameObject);
            }
        }

        if (other.tag == "Block")
        {
            Block block = other.GetComponent<Block>();
            if (block &&
                block.m_Owner != m_CardDetails.m_PlayerId &&
                !m_HasDamaged.Contains(block.gameObject))
            {
                // Block damage credits the card's player id as the attacker and takes no damage
                // type.
                block.Damage(m_CardDetails.m_PlayerId, m_CardDetails.m_Card.Attack);
                m_HasDamaged.Add(block.gameObject);
            }
        }
    }
}
