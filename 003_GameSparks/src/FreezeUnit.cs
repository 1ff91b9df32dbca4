/*
 * Freezes a unit whose collider truly overlaps this one, for the card's second duration, and asks
 * the simulation to destroy this object in the same step. Candidates come from the colliders in
 * the cells this collider covers, checked with IsColliding. A list of frozen objects, whose count
 * is serialised, stops the same unit from being frozen twice.
 */
using FixMath.NET;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Temporarily freezes the Unit colliding with this GameObject
/// </summary>
[AddComponentMenu("Game Components/Freeze Unit")]
[RequireComponent(typeof(IFixedCollider))]
[RequireComponent(typeof(CardDetailsComponent))]
public class FreezeUnit : MonoBehaviour, ISimulatedObject
{
    protected Fix64 m_FreezeTime;
    private IFixedCollider m_Collider;
    private List<GameObject> m_HasFrozen = new List<GameObject>();

    string ISimulatedObject.Name()
    {
        return gameObject.name + "|FreezeUnit";
    }

    void ISimulatedObject.SimOnAdded()
    {
        var card = GetComponent<CardDetailsComponent>();
        m_FreezeTime = card.m_Card.Duration_2;
        m_Collider = GetComponent<IFixedCollider>();
    }

    void ISimulatedObject.SimOnRemoved()
    {
    }

    void ISimulatedObject.SimUpdate(SimulationTick tick)
    {
        List<BoardCell> cells = m_Collider.CurrentCells;
        foreach (BoardCell cell in cells)
        {
            foreach (IFixedCollider other in cell.m_Objects)
            {
                // Sharing a cell is not enough here: a real overlap must be reported before a
                // touch counts.
                if (!other.IsColliding(m_Collider))
                    continue;
                OnTouch(other.gameObject, tick);
            }
        }
    }

    void ISimulatedObject.SimLateUpdate(SimulationTick tick)
    {
    }

    void ISimulatedObject.SerialiseState(IBinarySerialiser serialiser)
    {
        serialiser.Serialise(m_HasFrozen.Count);
    }

    private void OnTouch(GameObject other, SimulationTick tick)
    {
        if (other.tag == "Unit")
        {
            UnitBehaviour unit = other.GetComponent<UnitBehaviour>();

            // only damage the first unit we touch
            if (unit &&
                !m_HasFrozen.Contains(unit.gameObject))
            {
                // Destruction is requested before the freeze is applied. The unit is passed both
                // as the target and as the argument of Freeze.
                tick.m_Simulation.Destroy(gameObject);

                unit.Freeze(unit, m_FreezeTime);

                m_HasFrozen.Add(unit.gameObject);
            }
        }
    }
}
