/*
 * Spins m_RollTransform about the x axis on each simulation tick so a unit looks as if it rolls.
 * Speed and direction come from the UnitBehaviour on m_UnitBehaviourHolder, which SimOnAdded
 * caches.
 */
using UnityEngine;
using FixMath.NET;

[AddComponentMenu("Game Components/Roll Animation")]
public class RollAnimation : MonoBehaviour, ISimulatedObject
{
	[Tooltip("Radius of the object, used to calculate roll speed")]
	public float m_Radius;
	[Tooltip("GameObject which holds the UnitBehaviour component")]
	public GameObject m_UnitBehaviourHolder;
	[Tooltip("The transform to animate")]
	public Transform m_RollTransform;

	// Component
	private UnitBehaviour m_UnitBehaviour;

	// Interface
	string ISimulatedObject.Name()
	{
		return gameObject.name + "|RollAnimation";
	}

	void ISimulatedObject.SimOnAdded()
	{
		m_UnitBehaviour = m_UnitBehaviourHolder.GetComponent<UnitBehaviour>();
	}

	void ISimulatedObject.SimOnRemoved()
	{
	}

	void ISimulatedObject.SimUpdate(SimulationTick tick)
	{
		// Figure out how much to spin for the current speed and direction of travel
		int heading = m_UnitBehaviour.GetUnit().GetDirection();
		// Converts linear speed into degrees per second: a full 360-degree turn covers a
		// circumference of 2πr, so speed 2 with radius 0.5 gives about 229 degrees per second.
		float adjustedMoveSpeed = 180f * (float)m_UnitBehaviour.CurrentMoveSpeed / (Mathf.PI * m_Radius);
		// The direction value sets the sign of the spin.
		float rotateAmount = adjustedMoveSpeed * heading;
		m_RollTransform.Rotate(Vector3.right, rotateAmount * tick.m_DeltaTime);
	}

	void ISimulatedObject.SimLateUpdate(SimulationTick tick)
	{
	}

	void ISimulatedObject.SerialiseState(IBinarySerialiser serialiser)
	{
	}
}
