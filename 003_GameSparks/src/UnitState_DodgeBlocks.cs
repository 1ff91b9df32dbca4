/*
 * Lets a unit step sideways into a neighbouring lane when a block of another owner sits directly
 * ahead of it. Unless the unit is attacking a block, ShouldBegin looks one row forward in the
 * facing direction and, if such a block is there, checks both side lanes. A side lane is usable
 * when the side cell and the cell diagonally ahead both exist and hold no block, and the side cell
 * holds no units. The chosen lane becomes the unit's target; this state allows movement but does
 * not move the unit itself. StateUpdate only detects arrival, snaps the unit into place and marks
 * the state done.
 */
using FixMath.NET;
using UnityEngine;


[AddComponentMenu("Unit Behaviour/Custom States/Dodge Blocks")]
public class UnitState_DodgeBlocks : IUnitState
{
    /// <summary>
    /// Reset to false whenever a dodge is chosen and set to true on arrival; IsComplete reports it.
    /// </summary>
    bool m_Done = false;

    public override string GetDebugName()
    {
        return "DodgeBlocks";
    }

    public override bool IsComplete()
    {
        return m_Done;
    }

    public override bool AllowMovement()
    {
        return true;
    }

    public override void StateUpdate(UnitBehaviour behaviour, SimulationTick simTick)
    {
        Unit unit = behaviour.GetUnit();

        // A unit with zero move speed never arrives, so the state stays incomplete.
        if (unit.m_MoveSpeed == Fix64.Zero)
        {
            return;
        }

        Fix64 dist = FixVector3.Distance(unit.m_FixedTransform.m_Position, unit.m_TargetPosition);

        // Within 0.01 of the target, the position snaps exactly onto it and the block list is
        // cleared before the state completes.
        if (dist < (Fix64)0.01f)
        {
            unit.m_FixedTransform.m_Position = unit.m_TargetPosition;

            behaviour.m_Blocks.Clear();
            m_Done = true;
            return;
        }
    }
    public override bool ShouldBegin(UnitBehaviour behaviour, SimulationTick simTick)
    {
        Unit unit = behaviour.GetUnit();

        if (behaviour.State != UnitBehaviour.UnitState.AttackBlock)
        {

            GameBoard.CellCoord cellCoord = GameBoard.s_Instance.GetCellCoordForPosition(unit.m_FixedTransform.m_Position);
            BoardCell currentCell = GameBoard.s_Instance.GetCell(cellCoord.m_CellX, cellCoord.m_CellZ);

            // check not null current cell
            if (currentCell == null)
            {
                return false;
            }

            int currentRow = currentCell.m_CellZ;
            // GetDirection gives the row step ahead, e.g. a unit in row 4 with a direction of -1
            // checks row 3.
            int frontRow = currentCell.m_CellZ + unit.GetDirection();

            Block frontBlock = GameBoard.s_Instance.GetCellOccupancy(currentCell.m_CellX, frontRow).m_Block;

            // Only blocks owned by someone else cause a dodge; the unit's own blocks are ignored.
            bool blockInFront = frontBlock != null && frontBlock.m_Owner != unit.m_Owner;

            if(!blockInFront)
            {
                return false;
            }

            // possible cells to dodge into
            BoardCell dodgeCellFrontLeft = GameBoard.s_Instance.GetCell(currentCell.m_CellX - 1, frontRow);
            BoardCell dodgeCellFrontRight = GameBoard.s_Instance.GetCell(currentCell.m_CellX + 1, frontRow);

            BoardCell dodgeCellLeft = GameBoard.s_Instance.GetCell(currentCell.m_CellX - 1, currentRow);
            BoardCell dodgeCellRight = GameBoard.s_Instance.GetCell(currentCell.m_CellX + 1, currentRow);

            bool dodgeLeftOccupied = GameBoard.s_Instance.GetCellOccupancy(currentCell.m_CellX - 1, currentRow).m_Units.Count > 0;
            bool dodgeRightOccupied = GameBoard.s_Instance.GetCellOccupancy(currentCell.m_CellX + 1, currentRow).m_Units.Count > 0;

            // A side is open only if the side cell and the cell ahead of it both exist, neither
            // holds a block, and the side cell has no units on it.
            bool canDodgeLeft = dodgeCellLeft != null && dodgeCellLeft.m_Block == null && 
                                dodgeCellFrontLeft != null && dodgeCellFrontLeft.m_Block == null && !dodgeLeftOccupied;
            bool canDodgeRight = dodgeCellRight != null && dodgeCellRight.m_Block == null &&
                                 dodgeCellFrontRight != null && dodgeCellFrontRight.m_Block == null && !dodgeRightOccupied;

            int doDodgeDir = 0;

            if (canDodgeLeft && !canDodgeRight)
            {
                doDodgeDir = -1;
            }
            if (canDodgeRight && !canDodgeLeft)
            {
                doDodgeDir = 1;
            }
            if(canDodgeLeft && canDodgeRight)
            {
                // When both sides are open, a draw from the simulation's random source decides:
                // values up to and including 50 pick right, higher values pick left.
                int rand = simTick.m_Simulation.RandomRange(0, 100);

                doDodgeDir = rand <= 50 ? 1 : -1;
            }

            if (doDodgeDir != 0)
            {                
                m_Done = false;

                // Only the lane changes, by exactly one; the target row stays the current row.
                unit.m_TargetLane = unit.m_CurrentLane + doDodgeDir;
                unit.m_TargetRow = currentCell.m_CellZ;
                unit.m_TargetPosition = unit.GetTargetCell().m_FixedTransform.m_Position;

                behaviour.m_Blocks.Clear();

                behaviour.TriggerAnimation("Idle");                

                return true;
            }
            
        }
        return false;

    }
}
