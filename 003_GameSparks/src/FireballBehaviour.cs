/*
 * Flies a projectile along the z axis in its owner's direction. On contact with an enemy block or
 * unit it damages it, spawns an optional hit effect and destroys itself. A fixed eight seconds of
 * simulated lifetime caps the flight. Fire must be called after spawning to set position,
 * velocity, attack and owner before ticks move it. Position, velocity and remaining lifetime are
 * serialised.
 */
using UnityEngine;
using FixMath.NET;
using System.Collections.Generic;

[RequireComponent(typeof(IFixedCollider))]
public class FireballBehaviour : IProjectileBehaviour, ISimulatedObject
{
    [Header("Configuration")]
    [Tooltip("Object to spawn when this fireball hits something")]
    public GameObject m_HitEffect;
    [Tooltip("The type of damage that is applied")]
    public DamageUtils.Type m_DamageType;

    private FixVector3 m_Velocity;
    private Fix64 m_LifetimeRemaining;
    protected IFixedCollider m_Collider;

    public override void Fire(UnitBehaviour ownerUnit, FixVector3 spawnPosition, GameObject enemy)
    {
        base.Fire(ownerUnit, spawnPosition, enemy);

        m_FixedTransform.m_Position = spawnPosition;
        // The owner's direction times 6 becomes the z speed, with no x or y motion. A direction of
        // -1 gives (0, 0, -6), moving 3 units in a 0.5 second tick.
        m_Velocity = new FixVector3(Fix64.Zero, Fix64.Zero, (Fix64)(m_OwnerBehaviour.GetUnit().GetDirection() * 6));
        // Sets the same owner value the base Fire has already stored.
        m_Owner = ownerUnit.GetUnit().m_Owner;
    }

    private void OnHit(SimulationTick tick)
    {
        if (m_HitEffect)
        {
            tick.m_Simulation.Spawn(m_HitEffect, m_FixedTransform.m_Position, Quaternion.identity);
        }

        tick.m_Simulation.Destroy(gameObject);
    }

    string ISimulatedObject.Name()
    {
        return gameObject.name + "|FireballBehaviour";
    }

    void ISimulatedObject.SimOnAdded()
    {
        m_Collider = GetComponent<IFixedCollider>();
        m_LifetimeRemaining = (Fix64)8;
    }

    void ISimulatedObject.SimOnRemoved()
    {
    }

    void ISimulatedObject.SimUpdate(SimulationTick tick)
    {
        // make sure we don't hang around forever!
        m_LifetimeRemaining -= tick.m_FixedDeltaTime;
        // Once the lifetime is used up, destruction is requested and the tick returns before any
        // move or contact check.
        if (m_LifetimeRemaining <= Fix64.Zero)
        {
            tick.m_Simulation.Destroy(gameObject);
            return;
        }

        // move forward in fixed-updates
        m_FixedTransform.m_Position += m_Velocity * tick.m_FixedDeltaTime;

        // see if we hit anything
        List<FixedContact> contacts = m_Collider.Contacts();
        foreach (FixedContact contact in contacts)
        {
            // check for ally/enemy
            if (contact.m_Collider.gameObject.tag == "Block")
            {
                Block block = contact.m_Collider.gameObject.GetComponent<Block>();
                if (block != null)
                {
                    // only hit enemy blocks
                    if (tick.m_GameManager.m_AttackOwnBlocks ||
                        block.m_Owner != m_Owner)
                    {
                        block.Damage(m_Owner, m_Attack);
                        OnHit(tick);
                    }
                }
            }
            else if (contact.m_Collider.gameObject.tag == "Unit")
            {
                Unit unit = contact.m_Collider.gameObject.GetComponent<Unit>();
                if (unit != null)
                {
                    // only hit enemy units
                    if (unit.m_Owner != m_Owner)
                    {
                        if (unit.GetUnitBehaviour())
                        {
                            unit.GetUnitBehaviour().Damage(gameObject, m_Attack, m_DamageType, false);
                        }
                        // OnHit runs even when the unit has no behaviour, so the fireball is used
                        // up without dealing damage in that case.
                        OnHit(tick);
                    }
                }
            }
        }
    }

    void ISimulatedObject.SimLateUpdate(SimulationTick tick)
    {
    }

    void ISimulatedObject.SerialiseState(IBinarySerialiser serialiser)
    {
        serialiser.Serialise(m_FixedTransform.m_Position);
        serialiser.Serialise(m_Velocity);
        serialiser.Serialise(m_LifetimeRemaining);
    }
}
