/*
 * Counts simulated time and has the simulation destroy its GameObject once that time reaches a
 * lifetime. The lifetime is either the Inspector value or one of the two card durations, copied
 * when the object enters the simulation. The timer grows by each tick's fixed delta, and both
 * timer and lifetime are written to the state serialiser.
 */
using FixMath.NET;
using UnityEngine;

/// <summary>
/// Causes this object to self-destruct after a specific amount of time has elapsed
/// </summary>
[AddComponentMenu("Game Components/Auto Destroy")]
public class AutoDestroy : MonoBehaviour, ISimulatedObject
{
    /// <summary>
    /// How long in seconds before this object will self-destruct
    /// </summary>
    [Tooltip("How long in seconds before this object will self-destruct")]
    public float m_Lifetime = 5.0f;
    /// <summary>
    /// The two card options overwrite m_Lifetime in SimOnAdded, so the Inspector value only counts
    /// when Explicit is chosen.
    /// </summary>
    public LifetimeSource m_LifeTimeSource = LifetimeSource.Explicit;
    public enum LifetimeSource
    {
        CardDuration_1,
        CardDuration_2,
        Explicit
    }

    Fix64 m_Timer = Fix64.Zero;

    string ISimulatedObject.Name()
    {
        return gameObject.name + "|AutoDestroy";
    }

    void ISimulatedObject.SimOnAdded()
    {
        var card = GetComponent<CardDetailsComponent>();
        // The card is only dereferenced for the two card options, so an Explicit lifetime does not
        // touch the card.
        switch (m_LifeTimeSource)
        {
            case LifetimeSource.CardDuration_1:
                m_Lifetime = (float)card.m_Card.Duration_1;
                break;
            case LifetimeSource.CardDuration_2:
                m_Lifetime = (float)card.m_Card.Duration_2;
                break;
            case LifetimeSource.Explicit:
                break;
        }
    }

    void ISimulatedObject.SimOnRemoved()
    {
    }

    void ISimulatedObject.SimUpdate(SimulationTick tick)
    {
        // The outer check stops the timer once the lifetime is reached, so Destroy is requested on
        // one tick only. For example, a lifetime of 2 with a delta of 0.5 reaches 2 on the fourth
        // tick, and the object is destroyed then.
        if (m_Timer < (Fix64)m_Lifetime)
        {
            m_Timer += tick.m_FixedDeltaTime;
            if (m_Timer >= (Fix64)m_Lifetime)
            {
                tick.m_Simulation.Destroy(gameObject);
            }
        }
    }

    void ISimulatedObject.SimLateUpdate(SimulationTick tick)
    {
    }

    void ISimulatedObject.SerialiseState(IBinarySerialiser serialiser)
    {
        serialiser.Serialise(m_Timer);
        serialiser.Serialise(m_Lifetime);
    }

    void OnValidate()
    {
        m_Lifetime = Mathf.Max(0.0f, m_Lifetime);
    }
}
