/*
 * On each tick, walks every collider listed in the cells this object's collider covers and
 * confuses each object tagged "Unit" the first time it is met. It can also play a sound at that
 * unit. The collider is fetched in SimOnAdded, which must run before the first SimUpdate.
 */
using FixMath.NET;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Causes the Unit to become confused when colliding with a Unit
/// </summary>
[AddComponentMenu("Game Components/Confuse On Contact")]
[RequireComponent(typeof(IFixedCollider))]
public class ConfuseOnContact : MonoBehaviour, ISimulatedObject
{
    public ISound m_sound;

    protected IFixedCollider m_Collider;
    /// <summary>
    /// Grows by one entry per distinct unit and is never cleared, so a unit that leaves and returns
    /// is not confused again.
    /// </summary>
    private List<GameObject> m_HasConfused = new List<GameObject>();

    void ISimulatedObject.SimOnAdded()
    {
        m_Collider = GetComponent<IFixedCollider>();
    }

    void ISimulatedObject.SimUpdate(SimulationTick tick)
    {
        List<BoardCell> cells = m_Collider.CurrentCells;
        foreach (BoardCell cell in cells)
        {
            // Sharing a cell counts as contact here, with no overlap test. A unit met in several
            // cells is absorbed by the list.
            foreach (IFixedCollider other in cell.m_Objects)
            {
                OnContact(other.gameObject, tick);
            }
        }
    }

    string ISimulatedObject.Name()
    {
        return gameObject.name + "|ConfuseOnContact";
    }

    void ISimulatedObject.SimLateUpdate(SimulationTick tick)
    {
    }

    void ISimulatedObject.SimOnRemoved()
    {
    }

    void ISimulatedObject.SerialiseState(IBinarySerialiser serialiser)
    {
    }

    private void OnContact(GameObject other, SimulationTick simTick)
    {
        if (other.tag == "Unit")
        {
            UnitBehaviour unit = other.GetComponent<UnitBehaviour>();

            // only confuse each unit once
            if (!m_HasConfused.Contains(unit.gameObject))
            {
                unit.ApplyConfusion(simTick);
                m_HasConfused.Add(unit.gameObject);
                if (m_sound != null)
                    m_sound.Play(AudioManager.Instance, unit.transform.position);
            }
        }
    }
}
