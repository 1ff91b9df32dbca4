/*
 * When it enters the simulation, adds itself to the cast disabler list of the board cell under its
 * fixed position, and takes itself out again on removal. The cell is resolved once and stored, so
 * moving the object later does not change which cell is affected.
 */
using FixMath.NET;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Prevents Casting in the cell this GameObject is in
/// </summary>
[AddComponentMenu("Game Components/Disable Casting in Cell")]
[RequireComponent(typeof(FixedTransform))]
public class DisableCastInCell : MonoBehaviour, ISimulatedObject
{
    private BoardCell m_Cell;

    string ISimulatedObject.Name()
    {
        return gameObject.name + "|DisableCastInCell";
    }

    void ISimulatedObject.SimOnAdded()
    {
        FixedTransform fixedTransform = GetComponent<FixedTransform>();
        m_Cell = GameBoard.s_Instance.GetCellForPosition(fixedTransform.m_Position);
        if (m_Cell)
        {
            m_Cell.m_CastDisablers.Add(this);
        }
    }

    void ISimulatedObject.SimOnRemoved()
    {
        if (m_Cell)
        {
            m_Cell.m_CastDisablers.Remove(this);
        }
    }

    void ISimulatedObject.SimUpdate(SimulationTick tick)
    {
    }

    void ISimulatedObject.SimLateUpdate(SimulationTick tick)
    {
    }

    void ISimulatedObject.SerialiseState(IBinarySerialiser serialiser)
    {
    }
}
