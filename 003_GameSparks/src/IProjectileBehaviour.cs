/*
 * Base for projectiles. Fire caches the fixed transform, keeps the target, copies the owning
 * unit's attack and owner, and moves the projectile onto a per-player layer named from the owner
 * id. For example, owner 1 gives "Player1_Projectiles".
 */
using UnityEngine;

[RequireComponent(typeof(FixedTransform))]
public class IProjectileBehaviour : MonoBehaviour
{
    protected GameObject m_Enemy;
    protected FixMath.NET.Fix64 m_Attack;
    protected UnitBehaviour m_OwnerBehaviour;
    protected FixedTransform m_FixedTransform;
    protected int m_Owner;

    /// <summary>
    /// Initializes the projectile behaviour
    /// </summary>
    public virtual void Fire(UnitBehaviour ownerUnit, FixVector3 spawnPosition, GameObject enemy)
    {
        m_FixedTransform = GetComponent<FixedTransform>();
        m_OwnerBehaviour = ownerUnit;
        m_Enemy = enemy;
        m_Attack = m_OwnerBehaviour.GetUnit().m_Attack;
        m_Owner = m_OwnerBehaviour.GetUnit().m_Owner;

        // Add owner's projectile-only layer
        int owner = m_OwnerBehaviour.GetComponent<Unit>().m_Owner;
        gameObject.layer = LayerMask.NameToLayer("Player" + owner + "_Projectiles");
    }
}
