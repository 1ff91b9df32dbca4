/*
 * Runs an area attack that hits every hostile, targetable unit and every enemy-owned block in a
 * strip of lanes one row ahead of the attacker. GetTargetsInArea builds the target list from the
 * board's cell occupancy, reading lane and row from the parent unit. PerformAttack damages that
 * whole list, while GetBestEnemy and GetBestBlockTarget pick from it. The strip is centred on the
 * attacker's lane, and OnValidate keeps the width odd so that CanAttackLane and the scan stay
 * symmetric.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FixMath.NET;

[AddComponentMenu("Unit Behaviour/Attack Methods/Area Damage")]
[RequireComponent(typeof(UnitBehaviour))]
public class AttackAreaDamage : IUnitAttackMethod
{
    [Header("Area of Effect controls")]
    [Range(0, 9)]
    [Tooltip("How may lanes are affected")]
    public int m_WidthInCells;

    [Tooltip("The type of damage inflicted")]
    DamageUtils.Type m_DamageType = DamageUtils.Type.Generic;
    
    public override bool PerformAttack(GameObject attackingTarget, SimulationTick simTick)
    {
        Unit unit = ParentBehaviour.GetUnit();
        List<GameObject> payloadTargets = GetTargetsInArea(unit.m_CurrentLane, unit.m_CurrentRow, unit.GetDirection());
        if (payloadTargets == null)
        {
            return false;
        }

        bool didDamage = false;
        foreach (GameObject obj in payloadTargets)
        {
            if (obj.tag == "Unit")
            {
                Unit enemyUnit = obj.GetComponent<Unit>();
                if (enemyUnit.m_Owner == unit.m_Owner)
                {
                    continue;
                }
                if (enemyUnit.GetUnitBehaviour() == null)
                {
                    continue;
                }
                // Each target takes the attacker's full m_Attack as m_DamageType damage, with this
                // GameObject passed as the damage source.
                enemyUnit.GetUnitBehaviour().Damage(gameObject, unit.m_Attack, m_DamageType);
                didDamage = true;
            }
            else if (obj.tag == "Block")
            {
                Block block = obj.GetComponent<Block>();
                if (block == null)
                {
                    continue;
                }
                block.Damage(unit.m_Owner, unit.m_Attack);
                didDamage = true;
            }
        }
        // The result is true if at least one unit or block was damaged and false when the area
        // held nothing hittable.
        return didDamage;
    }

    public override bool CanAttackLane(int currentLane, int attackLane)
    {
        int offset = Mathf.Abs(attackLane - currentLane);
        // Integer division gives the reach on each side. Width 5 gives (5-1)/2 = 2, so lanes
        // within 2 of the current lane pass. Width 1 gives 0, so only the attacker's own lane
        // passes.
        int sideWayLanes = (m_WidthInCells - 1) / 2;
        return offset <= sideWayLanes;
    }

    public override GameObject GetBestEnemy(Fix64 rangeCells)
    {
        Unit parentUnit = ParentBehaviour.GetUnit();
        List<GameObject> units = GetTargetsInArea(parentUnit.m_CurrentLane, parentUnit.m_CurrentRow, parentUnit.GetDirection());

        // The first entry follows scan order: lowest lane first, and within a cell units come
        // before the block. The returned object can therefore be a block.
        if (units.Count > 0)
        {
            return units[0];
        }
        return null;
    }

    public override Block GetBestBlockTarget(Fix64 rangeCells)
    {
        Unit parentUnit = ParentBehaviour.GetUnit();
        List<GameObject> enemies = GetTargetsInArea(parentUnit.m_CurrentLane, parentUnit.m_CurrentRow, parentUnit.GetDirection());
        foreach (GameObject target in enemies)
        {
            if (target.tag == "Block")
            {
                return target.GetComponent<Block>();
            }
        }
        return null;
    }

    List<GameObject> GetTargetsInArea(int startLane,int startRow,int unitForwardDirection)
    {
        List<GameObject> result = new List<GameObject>();
        Unit unit = ParentBehaviour.GetUnit();
        // For example, lane 4 with width 3 scans lanes 3 to 5. The row is the one directly ahead
        // in the unit's direction, which is +1 for owner 0.
        int startX = unit.m_CurrentLane - (m_WidthInCells-1)/2;
        int endX = unit.m_CurrentLane + (m_WidthInCells-1)/2;        
        int startZ = unit.m_CurrentRow + unitForwardDirection;
        for (int i = startX; i <= endX; ++i)
        {
            int checkZ = startZ;

            GameBoard.CellOccupancy cell = GameBoard.s_Instance.GetCellOccupancy(i, checkZ);
            // Units are kept only if they belong to another owner and have m_CanBeTargeted set.
            foreach (Unit u in cell.m_Units)
            {
                if (u.m_Owner == unit.m_Owner) // Don't attack friendly units
                {
                    continue;
                }
                if (!u.m_CanBeTargeted)
                {
                    continue;
                }
                result.Add(u.gameObject);
            }
            if (cell.m_Block != null)
            {
                // Blocks only need a different owner and have no targetable check.
                if (cell.m_Block.m_Owner != unit.m_Owner)
                {
                    result.Add(cell.m_Block.gameObject);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Editor validation bumps an even inspector width to the next odd value, so 4 becomes 5 and 8
    /// becomes 9.
    /// </summary>
    void OnValidate()
    {
        // Make sure the lane checking is always symetric.
        if ((m_WidthInCells & 1) == 0)
            m_WidthInCells++;
    }
}
