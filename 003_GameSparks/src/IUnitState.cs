using UnityEngine;

/// <summary>
/// A unit state is picked through ShouldBegin, runs StateUpdate each tick until IsComplete, and
/// blocks movement unless AllowMovement says otherwise.
/// </summary>
public abstract class IUnitState : MonoBehaviour
{
    public abstract string GetDebugName();

    // Override to check if the state should be entered
    public virtual bool ShouldBegin(UnitBehaviour behaviour, SimulationTick simTick)
    {
        return false;
    }

    // Override to check if the state is complete
    public virtual bool IsComplete()
    {
        return true;
    }

    // Override if the state can be interrupted
    public virtual bool CanInterrupt()
    {
        return false;
    }

    // Override to execute code when the state begins. Useful for starting animations and the like
    public virtual void OnBegin(UnitBehaviour behaviour)
    {

    }

    // Override to execute code when the state is updating
    public virtual void StateUpdate(UnitBehaviour behaviour, SimulationTick simTick)
    {

    }

    // Override to execute code when the state is ending. Useful for triggering idle animations and the like
    public virtual void OnEnd(UnitBehaviour behaviour)
    {

    }

    // Check whether the unit can move at the moment; may be overridden by other states
    public virtual bool AllowMovement()
    {
        return false;
    }

}
