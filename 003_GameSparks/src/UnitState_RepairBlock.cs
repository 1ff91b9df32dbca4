/*
 * Restores a damaged friendly block directly ahead of the unit to full health. ShouldBegin checks
 * the cell one row forward and accepts only a cell whose block is below maximum health and whose
 * cell owner matches the unit; it remembers that block. OnBegin plays the Attack animation and
 * loads the wait from m_TimeToRepair. StateUpdate counts the wait down and, when it expires, sets
 * the block to maximum health and spawns a repair effect that is destroyed three seconds later.
 */
using FixMath.NET;
using UnityEngine;

[AddComponentMenu("Unit Behaviour/Custom States/Repair Block")]
public class UnitState_RepairBlock : IUnitState
{
    public Fix64 m_TimeToRepair = (Fix64)1;
    public GameObject m_RepairEffect;

    bool m_IsComplete;

    Block m_RepairBlock;

    /// <summary>
    /// The initial 2 is replaced by m_TimeToRepair in OnBegin before any update.
    /// </summary>
    Fix64 m_Wait = (Fix64)2;

    public override string GetDebugName()
    {
        return "RepairBlock";
    }
    public override bool IsComplete()
    {
        return m_IsComplete;
    }

    public override bool ShouldBegin(UnitBehaviour behaviour, SimulationTick simTick)
    {
        Unit unit = behaviour.GetUnit();

        GameBoard.CellCoord cellCoord = GameBoard.s_Instance.GetCellCoordForPosition(unit.m_FixedTransform.m_Position);
        BoardCell frontCell = GameBoard.s_Instance.GetCell(cellCoord.m_CellX, cellCoord.m_CellZ + unit.GetDirection());

        if (frontCell == null)
        {
            return false;
        }

        if (frontCell.m_Block == null)
        {
            return false;
        }

        if (frontCell.m_Block.m_Health >= frontCell.m_Block.m_MaxHealth)
        {
            return false;
        }

        // only repair my blocks
        if (frontCell.m_Owner != unit.m_Owner)
        {
            return false;
        }

        m_RepairBlock = frontCell.m_Block;

        return true;
    }

    public override void OnBegin(UnitBehaviour behaviour)
    {
        behaviour.TriggerAnimation("Attack");
        m_Wait = m_TimeToRepair;

        m_IsComplete = false;
    }

    

    public override void StateUpdate(UnitBehaviour behaviour, SimulationTick simTick)
    {
        m_Wait -= simTick.m_FixedDeltaTime;
        // If the block has been destroyed, the state ends at once and the null check below skips
        // the repair.
        if(m_Wait <= Fix64.Zero || m_RepairBlock == null)
        {
            m_IsComplete = true;

            if (m_RepairBlock != null)
            {
                m_RepairBlock.SetHealth(behaviour.GetUnit().m_Owner, m_RepairBlock.m_MaxHealth);

                if (m_RepairEffect)
                {
                    // The effect is placed 0.1 above the block's fixed position.
                    FixVector3 effectSpawnPos = m_RepairBlock.FixedTransform.m_Position + new FixVector3(
                        Fix64.Zero, (Fix64)0.1f, Fix64.Zero);
                    GameObject repairEffect = simTick.m_Simulation.Spawn(m_RepairEffect, effectSpawnPos, Quaternion.identity);

                    simTick.m_Simulation.Destroy(repairEffect, (Fix64)3f);
                }
            }
        }
    }
}
