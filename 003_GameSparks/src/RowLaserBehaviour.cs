/*
 * Timed effect that damages everything in one board row. When added to the simulation, it reads
 * its lifetime and damage-per-second from the card details for the unit's card and level, records
 * its owner and its cell, and starts its sound. On each update it counts down its lifetime; until
 * that reaches zero, it walks every lane of the recorded row and damages units and any block there
 * by the per-second rate scaled to the tick. Removal stops the sound, and SerialiseState writes
 * the timer, owner and cell coordinates.
 */
using FixMath.NET;
using UnityEngine;

[RequireComponent(typeof(Unit))]
[RequireComponent(typeof(FixedTransform))]
public class RowLaserBehaviour : MonoBehaviour, ISimulatedObject
{
    public ISound m_Sound;

    string ISimulatedObject.Name()
    {
        return gameObject.name + "|RowLaserBehaviour";
    }

    Fix64 m_Timer;
    BoardCell m_Cell;
    /// <summary>
    /// Stays -1 until SimOnAdded copies the unit's owner. It is passed to Block.Damage.
    /// </summary>
    int m_Owner = -1;

    Fix64 m_DamagePerSecond;

    SoundPlaybackContext m_SoundContext;

    void ISimulatedObject.SimOnAdded()
    {
        Unit unit = GetComponent<Unit>();
        FixedTransform tx = GetComponent<FixedTransform>();

        CardDetails details = GlobalConfig.Instance.GetCardDetails(unit.m_CardId);
        m_Timer = details.GetDuration_1(unit.m_CardLevel);

        m_Cell = GameBoard.s_Instance.GetCellForPosition(tx.m_Position);
        m_Owner = unit.m_Owner;
        m_DamagePerSecond = details.GetAttack(unit.m_CardLevel);

        m_SoundContext = m_Sound.Play(AudioManager.Instance, transform.position);
    }

    void ISimulatedObject.SimUpdate(SimulationTick tick)
    {
        m_Timer -= tick.m_FixedDeltaTime;

        // Destruction is checked before any damage, so the tick on which the timer expires deals
        // none.
        if(m_Timer <= Fix64.Zero)
        {
            tick.m_Simulation.Destroy(gameObject);
            return;
        }

        // cellX runs over every lane while the row stays fixed at m_Cell.m_CellZ. Lanes with no
        // cell are skipped.
        for(int cellX = 0; cellX < GameBoard.s_Instance.NumLanes; cellX++)
        {
            BoardCell cell = GameBoard.s_Instance.GetCell(cellX, m_Cell.m_CellZ);
            if(cell == null)
            {
                continue;
            }

            // Damage per tick, e.g. 10 per second with a 0.1 s step gives about 1 per tick for
            // each target hit.
            Fix64 damage = m_DamagePerSecond * tick.m_FixedDeltaTime;

            foreach(IFixedCollider other in cell.m_Objects)
            {
                // A unit needs both the Unit tag and a Unit component to be hit. Ownership is not
                // checked here.
                if(other.tag == "Unit")
                {
                    Unit unit = other.GetComponent<Unit>();
                    if(unit != null)
                    {
                        unit.GetUnitBehaviour().Damage(gameObject, damage, DamageUtils.Type.Generic, true);
                    }
                }
            }

            if(cell.m_Block)
            {
                cell.m_Block.Damage(m_Owner, damage);
            }

        }
    }

    void ISimulatedObject.SimLateUpdate(SimulationTick tick)
    {
    }

    void ISimulatedObject.SimOnRemoved()
    {
        m_SoundContext.StopPlayback();
    }

    void ISimulatedObject.SerialiseState(IBinarySerialiser serialiser)
    {
        serialiser.Serialise(m_Timer);
        serialiser.Serialise(m_Owner);
        serialiser.Serialise(m_Cell.m_CellX);
        serialiser.Serialise(m_Cell.m_CellZ);
    }

}
