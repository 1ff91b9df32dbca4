/*
 * Simulation object that flies a launched projectile in a straight line from a per-owner start
 * marker to the centre of the board cell it was spawned over. SimOnAdded must run first: it caches
 * the FixedTransform, picks the target and start points, and computes the landing time that
 * SimUpdate interpolates against. On landing it can spawn m_SpawnOnLand at the landing point,
 * copying owner, card id, level and card details onto it and shaking the screen, and then it
 * destroys itself.
 */
#pragma warning disable 618
using FixMath.NET;
using UnityEngine;
using UnityEngine.Networking;

[RequireComponent(typeof(Unit))]
[RequireComponent(typeof(FixedTransform))]
[AddComponentMenu("Game Components/Player Launched Projectile")]
public class PlayerLaunchedProjectile : MonoBehaviour, ISimulatedObject
{
	[Tooltip("GameObject to spawn when this projectile lands")]
	public GameObject m_SpawnOnLand;
	[Tooltip("How fast this projectile moves")]
	public Fix64 m_Speed;

	[Tooltip("Use these to specify starting position for projectiles")]
	public FixVector3[] m_StartingPositionMarkers = new FixVector3[2];

	// components
	protected FixedTransform m_FixedTransform;

	// internal state
	private FixVector3 m_StartPosition;
	private FixVector3 m_TargetPosition;
	private Fix64 m_LandingTime;
	private Fix64 m_Time;
	/// <summary>
	/// Stays -1 when no Unit is found, and that value is then copied to the spawned unit.
	/// </summary>
	private int m_Owner = -1;

	[Header("Audio")]
	public ISound m_LaunchedSound;

	// Interfaces

	string ISimulatedObject.Name()
	{
		return gameObject.name + "|PlayerLaunchedProjectile";
	}

	void ISimulatedObject.SimOnAdded()
	{
		if (m_LaunchedSound != null)
		{
			m_LaunchedSound.Play(AudioManager.Instance, transform.position);
		}

		m_FixedTransform = GetComponent<FixedTransform>();
		m_Time = Fix64.Zero;

		BoardCell targetCell = GameBoard.s_Instance.GetCellForPosition(m_FixedTransform.m_Position);
		if (targetCell == null)
		{
			Debug.LogError("PlayerLaunchedProjectile spawned off the board!");
			// With no cell, the spawn point becomes the target.
			m_TargetPosition = m_FixedTransform.m_Position;
		}
		else
		{
			m_TargetPosition = targetCell.m_FixedTransform.m_Position;
		}

		Unit unit = GetComponent<Unit>();
		if (unit != null)
		{
			m_StartPosition = m_StartingPositionMarkers[unit.m_Owner];
			m_Owner = unit.m_Owner;
		}

		// Moves the object from its spawn point onto the start marker, which is why the target was
		// read first.
		m_FixedTransform.m_Position = m_StartPosition;
		Fix64 distance = FixVector3.Distance(m_FixedTransform.m_Position, m_TargetPosition);
		// A distance of 10 at speed 5 gives a landing time of 2 simulated seconds.
		m_LandingTime = distance / m_Speed;
	}

	void ISimulatedObject.SimOnRemoved()
	{
	}

	void ISimulatedObject.SimUpdate(SimulationTick tick)
	{
		m_Time += tick.m_FixedDeltaTime;
		m_FixedTransform.m_Position = FixVector3.Lerp(m_StartPosition, m_TargetPosition, m_Time / m_LandingTime);

		if (m_Time >= m_LandingTime)
		{
			if (m_SpawnOnLand != null)
			{
				Unit unit = GetComponent<Unit>();
				GameObject spawnedProjectile = tick.m_Simulation.Spawn(m_SpawnOnLand, m_FixedTransform.m_Position, Quaternion.identity);

				Unit spawnedUnit = spawnedProjectile.GetComponent<Unit>();
				if (spawnedUnit)
				{
					spawnedUnit.m_Owner = m_Owner;
					spawnedUnit.m_CardId = unit.m_CardId;
					spawnedUnit.m_CardLevel = unit.m_CardLevel;
				}
				
				CardDetailsComponent spawnedDetails = spawnedProjectile.GetComponent<CardDetailsComponent>();
				CardDetailsComponent launchedDetails = GetComponent<CardDetailsComponent>();

				if (spawnedDetails != null && launchedDetails != null)
				{
					spawnedDetails.m_Card = launchedDetails.m_Card;
					spawnedDetails.m_PlayerId = launchedDetails.m_PlayerId;
				}

				tick.m_GameManager.ScreenShake();
			}
			tick.m_Simulation.Destroy(gameObject);
		}
	}

	void ISimulatedObject.SimLateUpdate(SimulationTick tick)
	{
	}

	void ISimulatedObject.SerialiseState(IBinarySerialiser serialiser)
	{
		serialiser.Serialise(m_Time);
		serialiser.Serialise(m_LandingTime);
		serialiser.Serialise(m_StartPosition);
		serialiser.Serialise(m_TargetPosition);
		serialiser.Serialise(m_FixedTransform.m_Position);
	}
}
