/*
 * Base attack strategy attached to a unit. It finds targets and decides whether the current target
 * is still valid, while PerformAttack does nothing and reports a miss unless a subclass overrides
 * it. Both target searches go through the parent UnitBehaviour's GetNearest with a tag and a
 * filter lambda. The filter keeps only enemies, or also the unit's own blocks when the game
 * manager allows it, whose Z distance lies between the unit's minimum and maximum attack range.
 * The parent behaviour is fetched lazily from the same GameObject and then cached.
 */
using FixMath.NET;
using UnityEngine;

[RequireComponent(typeof(UnitBehaviour))]
public class IUnitAttackMethod : MonoBehaviour
{
    protected UnitBehaviour _ParentBehaviour;    

    public UnitBehaviour ParentBehaviour
    {
        get
        {
            if (_ParentBehaviour == null)
            {
                _ParentBehaviour = GetComponent<UnitBehaviour>();
            }

            return _ParentBehaviour;
        }
    }

    /// <summary>
    /// A target without a Unit component stays valid for as long as it exists. A unit target is
    /// dropped when it has the same owner as the attacker or stands in a lane CanAttackLane
    /// rejects.
    /// </summary>
    public virtual bool CheckTargetStillGood(GameObject attackingTarget)
    {
        if (attackingTarget == null)
        {
            return false;
        }

        Unit attackerUnit = ParentBehaviour.GetUnit();
        Unit targetUnit = attackingTarget.GetComponent<Unit>();

        if (targetUnit == null) return true;

        if (targetUnit.m_Owner == attackerUnit.m_Owner) return false;

        if (!CanAttackLane(attackerUnit.m_CurrentLane, targetUnit.m_CurrentLane)) return false;
        
        return true;
    }    

    /// <summary>
    /// By default attacks are allowed only within the same lane; subclasses can override this to
    /// widen it.
    /// </summary>
    public virtual bool CanAttackLane(int currentLane, int attackLane)
    {
        return currentLane == attackLane;
    }
    

    // Return true if the attack was on-target; false otherwise
    public virtual bool PerformAttack(GameObject attackingTarget, SimulationTick simTick)
    {
        return false;
    }

    /// <summary>
    /// rangeCells limits the GetNearest search. The filter then rejects units that lack a Unit or
    /// an enabled, living behaviour, that are friendly or untargetable, or that lie outside the
    /// range band. For example, with a minimum of 1 and a maximum of 3, units at Z distance 0.5 or
    /// 4 are skipped.
    /// </summary>
    public virtual GameObject GetBestEnemy(Fix64 rangeCells)
    {
        Unit selfUnit = ParentBehaviour.GetUnit();        

        Fix64 distOut;
        GameObject ret = ParentBehaviour.GetNearest(rangeCells, "Unit", out distOut, other =>
        {
            Unit otherUnit = other.GetComponent<Unit>();       
            if (otherUnit == null)
            {
                return false;
            }

            if (otherUnit.GetUnitBehaviour() == null || !otherUnit.GetUnitBehaviour().enabled)
            {
                return false;
            }

            if (!otherUnit.GetUnitBehaviour().IsAlive())
            {
                return false;
            }

            if (otherUnit.m_Owner == selfUnit.m_Owner)
            {
                return false;
            }

            if (!otherUnit.m_CanBeTargeted)
            {
                return false;
            }

            Fix64 distFromUnit = Unit.GetZDistance(selfUnit, otherUnit);

            if (distFromUnit < selfUnit.m_MinAttackRange)
            {
                return false;
            }

            if (distFromUnit > selfUnit.m_AttackRange)
            {
                return false;
            }

            return true;
        });

        if (ret == null)
        {
            return null;
        }

        return ret;
    }

    public virtual Block GetBestBlockTarget(Fix64 rangeCells)
    {
        Unit selfUnit = ParentBehaviour.GetUnit();
        // Read once per search. When it is set, the unit's own blocks count as targets too.
        bool attackOwnBlocks = GameManager.s_Instance.m_AttackOwnBlocks;

        Fix64 distOut;
        GameObject ret = ParentBehaviour.GetNearest(rangeCells, "Block", out distOut, other =>
        {
            Block otherBlock = other.GetComponent<Block>();
            if (otherBlock == null)
            {
                return false;
            }

            if (!attackOwnBlocks && otherBlock.m_Owner == selfUnit.m_Owner)
            {
                return false;
            }

            Fix64 distFromBlock = Unit.GetZDistance(selfUnit, otherBlock);

            // Uses the MinAttackRange and AttackRange properties, whereas the unit search reads
            // the m_MinAttackRange and m_AttackRange fields directly.
            if (distFromBlock < selfUnit.MinAttackRange)
            {
                return false;
            }

            if (distFromBlock > selfUnit.AttackRange)
            {
                return false;
            }

            return true;
        });

        if (ret == null)
        {
            return null;
        }

        // The filter already required a Block component, so this lookup returns the chosen block.
        return ret.GetComponent<Block>();
    }
}
