using UnityEngine;
using FixMath.NET;

/// <summary>
/// Causes damage per second in an area
/// </summary>
[AddComponentMenu("Game Components/Area Damage Per Second")]

[RequireComponent(typeof(FixedBoxCollider))]
[RequireComponent(typeof(CardDetailsComponent))]
public class AreaDamagePerSecond : MonoBehaviour, ISimulatedObject
{
    /// <summary>
    /// Type of damage that is caused
    /// </summary>
    [Tooltip("Type of damage that is caused")]
    public DamageUtils.Type m_DamageType;

    /// <summary>
    /// Damage applied per second of simulated time; SimOnAdded overwrites it with the card's
    /// Attack, so the inspector value only lasts until the object joins the simulation.
    /// </summary>
    public Fix64 m_DamagePerSecond;

    /// <summary>
    /// Will Blocks be damaged by this area?
    /// </summary>
    [Tooltip("Will Blocks be damaged by this area?")]
    [Header("Damage Settings")]
    public bool m_DamageBlocks = true;

    /// <summary>
    /// Will Units by damaged by this area?
    /// </summary>
    [Tooltip("Will Units by damaged by this area?")]
    public bool m_DamageUnits = true;

    /// <summary>
    /// -1 marks "no owner" when there is no Unit on this object; Block.Damage receives it as the
    /// attacker.
    /// </summary>
    int m_Owner = -1;

    protected FixedTransform m_FixedTransform;

    protected FixedTransform FixedTransform
    {
        get
        {
            if (m_FixedTransform == null)
            {
                m_FixedTransform = GetComponent<FixedTransform>();
            }
            return m_FixedTransform;
        }
    }

    string ISimulatedObject.Name()
    {
        return gameObject.name + "|AreaDamagePerSecond";
    }

    void ISimulatedObject.SimOnAdded()
    {
        // get the owner, if there is one
        Unit unit = GetComponent<Unit>();
        if (unit != null)
        {
            m_Owner = unit.m_Owner;
        }

        // get the per-second damage
        CardDetailsComponent cardDetails = GetComponent<CardDetailsComponent>();
        // Scaled by the tick's fixed delta each update, so with Attack 10 and a delta of 0.1 a
        // block loses 1 per tick.
        m_DamagePerSecond = cardDetails.m_Card.Attack;
    }

    void ISimulatedObject.SimOnRemoved()
    {
    }

    void ISimulatedObject.SimUpdate(SimulationTick tick)
    {
        // damage blocks
        if (m_DamageBlocks)
        {
            // Only the single cell under the area's centre is checked, and only its block is
            // damaged; units are not touched here even when m_DamageUnits is set.
            BoardCell cell = GameBoard.s_Instance.GetCellForPosition(FixedTransform.m_Position);
            if (cell && cell.m_Block)
            {
                cell.m_Block.Damage(m_Owner, m_DamagePerSecond * tick.m_FixedDeltaTime);
            }
        }
    }

    void ISimulatedObject.SimLateUpdate(SimulationTick tick)
    {
    }

    void ISimulatedObject.SerialiseState(IBinarySerialiser serialiser)
    {
        // Only x and z are serialised; height is left out of the state.
        serialiser.Serialise(FixedTransform.m_Position.x);
        serialiser.Serialise(FixedTransform.m_Position.z);
        serialiser.Serialise(m_DamagePerSecond);
    }

    void OnValidate()
    {
        // Clamps negative values to zero so the area can never heal blocks.
        m_DamagePerSecond = MathFixed.Max(Fix64.Zero, m_DamagePerSecond);
    }
}
