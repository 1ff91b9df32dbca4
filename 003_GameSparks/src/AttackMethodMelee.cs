/*
 * Applies a single-target melee hit, choosing the path by the target's tag. Units are damaged
 * through their UnitBehaviour with m_DamageType, and blocks through Block.Damage using the
 * attacker's owner and attack. It returns true only when a hit was applied, so a null target
 * returns false.
 */
using System;
using UnityEngine;

[AddComponentMenu("Unit Behaviour/Attack Methods/Melee Attack")]
[RequireComponent(typeof(UnitBehaviour))]
public class AttackMethodMelee : IUnitAttackMethod
{
    [Tooltip("The type of damage inflicted")]
    public DamageUtils.Type m_DamageType;

    public override bool PerformAttack(GameObject attackingTarget, SimulationTick simTick)
    {
        bool performedAttack = false;
        if(attackingTarget == null)
        {
            return performedAttack;
        }

        if (attackingTarget.tag == "Unit")
        {
            Unit targetUnit = attackingTarget.GetComponent<Unit>();
            // A unit without a UnitBehaviour is not hit and does not count as an attack.
            if (targetUnit.GetUnitBehaviour())
            {
                // Deals the configured m_DamageType.
                targetUnit.GetUnitBehaviour().Damage(gameObject, ParentBehaviour.GetUnit().m_Attack, m_DamageType);
                performedAttack = true;
            }
        }
        if (attackingTarget.tag == "Block")
        {
            Block targetBlock = attackingTarget.GetComponent<Block>();
            // Block damage is credited to the attacking unit's owner rather than to this
            // GameObject.
            targetBlock.Damage(ParentBehaviour.GetUnit().m_Owner, ParentBehaviour.GetUnit().m_Attack);
            performedAttack = true;
        }
        return performedAttack;
    }
}
