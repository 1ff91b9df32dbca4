/// <summary>
/// An object driven by the deterministic simulation. Simulation collects these from a spawned
/// object's components, calls SimOnAdded when it joins, SimUpdate then (after collisions)
/// SimLateUpdate on every simulation frame, and SimOnRemoved when it is destroyed; SerialiseState
/// writes the state that goes into the per-frame CRC compared between peers, so it must write only
/// simulation (Fix64/int) state.
/// </summary>
public interface ISimulatedObject
{
	// A name for debug output.
	string Name();

	void SimOnAdded();
	void SimOnRemoved();
	void SimUpdate(SimulationTick tick);
	void SimLateUpdate(SimulationTick tick);

	void SerialiseState(IBinarySerialiser serialiser);
}
