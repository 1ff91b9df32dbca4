/*
 * Lets a unit jump a fixed number of rows forward when its block list is non-empty and it is not
 * attacking a block. ShouldBegin probes the cell 0.7 units ahead, then the cell m_JumpDistance
 * rows further on in the same lane. The jump starts only if that landing cell exists and holds
 * neither a block nor units. StateUpdate advances a fraction by the tick length, interpolating
 * horizontal position and taking height from a curve. When the fraction reaches one, it clears the
 * blocks, targets the landing cell, plays the land sound and spawns the land effect.
 */
using FixMath.NET;
using UnityEngine;

[AddComponentMenu("Unit Behaviour/Custom States/Jump Blocks")]
public class UnitState_JumpBlocks : IUnitState
{    
    public GameObject m_LandEffect;

    public int m_JumpDistance = 1;

    bool m_Done = false;

    FixVector3 m_JumpTarget;
    FixVector3 m_JumpStartPosition;
    public AnimationCurve m_JumpHeightCurve;
    /// <summary>
    /// Progress from 0 to 1. It grows by the tick length, so a jump takes one simulated second
    /// regardless of m_JumpDistance.
    /// </summary>
    Fix64 m_JumpFraction;

    FixedTransform m_FixedTransform;

    [Header("Audio")]
    public ISound m_JumpSound;
    public ISound m_LandSound;

    public override string GetDebugName()
    {
        return "JumpBlocks";
    }

    public override bool IsComplete()
    {
        return m_Done;
    }

    public override bool AllowMovement()
    {
        return false;
    }

    public override void StateUpdate(UnitBehaviour behaviour, SimulationTick simTick)
    {
        m_JumpFraction += simTick.m_FixedDeltaTime;

        // Clamping the fraction to 1 makes the interpolation below end exactly on the target
        // cell's horizontal position.
        if(m_JumpFraction >= Fix64.One)
        {
            m_JumpFraction = Fix64.One;

            behaviour.m_Blocks.Clear();
            m_Done = true;

            if (m_LandSound != null)
            {
                m_LandSound.Play(AudioManager.Instance, transform.position);
            }

            BoardCell landCell = GameBoard.s_Instance.GetCellForPosition(m_FixedTransform.m_Position);
            if (landCell != null)
            {
                behaviour.TargetCell(landCell);
            }
            if(m_LandEffect != null)
            {
                GameObject effectGO = simTick.m_Simulation.Spawn(m_LandEffect, FixVector3.Zero, Quaternion.identity);
                // The effect is spawned at the origin and then moved in Unity space to 0.1 above
                // the unit and scaled to half size, so only its rendered transform is placed.
                effectGO.transform.position = m_FixedTransform.m_Position.ToVector3() + new Vector3(0f, 0.1f, 0f);
                effectGO.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            }
        }

        FixVector3 target = FixVector3.Lerp(m_JumpStartPosition, m_JumpTarget, m_JumpFraction);        
        // The curve value replaces the interpolated y entirely, and the curve is sampled in float
        // rather than in fixed point.
        target.y = (Fix64)m_JumpHeightCurve.Evaluate((float)m_JumpFraction);
        m_FixedTransform.m_Position = target;        
    }


    public override bool ShouldBegin(UnitBehaviour behaviour, SimulationTick simTick)
    {
        Unit unit = behaviour.GetUnit();

        // StateUpdate relies on this cached reference, so ShouldBegin must run at least once
        // before it.
        if(m_FixedTransform == null)
        {
            m_FixedTransform = GetComponent<FixedTransform>();
        }


        if (behaviour.State != UnitBehaviour.UnitState.AttackBlock && behaviour.m_Blocks.Count > 0)
        {
            FixVector3 offset = m_FixedTransform.m_Position;
            // The probe point sits 0.7 units ahead along Z, so the base cell can be the one in
            // front of the unit rather than the one it stands in.
            offset.z += (Fix64)0.7f * (Fix64)unit.GetDirection();

            GameBoard.CellCoord cellCoord = GameBoard.s_Instance.GetCellCoordForPosition(offset);
            BoardCell currentCell = GameBoard.s_Instance.GetCell(cellCoord.m_CellX, cellCoord.m_CellZ);

            // check not null current cell
            if (currentCell != null)
            {
                // For example, base row 5 with direction 1 and a distance of 1 gives landing row
                // 6.
                int frontRow = currentCell.m_CellZ + unit.GetDirection() * m_JumpDistance;

                BoardCell jumpCell = GameBoard.s_Instance.GetCell(currentCell.m_CellX, frontRow);
                if (jumpCell == null)
                {
                    return false;
                }

                GameBoard.CellOccupancy cellOccupancy = GameBoard.s_Instance.GetCellOccupancy(jumpCell.m_CellX, jumpCell.m_CellZ);

                // A null occupancy counts as empty.
                bool jumpCellHasUnitsOnIt = cellOccupancy != null && cellOccupancy.m_Units.Count > 0;

                bool canJump = jumpCell != null && jumpCell.m_Block == null && !jumpCellHasUnitsOnIt;

                if (canJump)
                {
                    m_Done = false;

                    m_JumpStartPosition = m_FixedTransform.m_Position;
                    m_JumpTarget = jumpCell.m_FixedTransform.m_Position;
                    m_JumpFraction = Fix64.Zero;
                    

                    behaviour.m_Blocks.Clear();

                    behaviour.TriggerAnimation("Jump");

                    if (m_JumpSound != null)
                    {
                        m_JumpSound.Play(AudioManager.Instance, transform.position);
                    }

                    return true;
                }
            }

        }

        return false;
    }
}
