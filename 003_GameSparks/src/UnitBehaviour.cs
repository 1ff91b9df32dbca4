/*
 * Runs one unit on the lane board as a fixed-point state machine, driven by the simulation's
 * SimUpdate and SimLateUpdate calls. SimOnAdded resolves the sibling components and default
 * sounds, then enters Spawning. On most ticks after that, SimUpdateInternal counts down lifetime
 * and health decay, prunes and gathers targets, and advances or re-picks the state; unless it
 * returned early, it then applies area damage and speed modifiers and moves the fixed transform
 * toward the Unit's target position. Every transition goes through ChangeState, which runs the old
 * state's End hook and then the new state's Begin hook. m_Enemies and m_Blocks are filled during
 * updates and read by PickNewState.
 */
using FixMath.NET;
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Unit Behaviour/Default Unit Behaviour"), RequireComponent(typeof(FixedTransform))]
public class UnitBehaviour : MonoBehaviour, ISimulatedObject
{
	/// <summary>
	/// Predicate that GetNearest applies to each candidate after the tag check; returning false
	/// skips that object.
	/// </summary>
	public delegate bool GetNearestFilter(GameObject other);

	/// <summary>
	/// Null is 0, so m_State reads Null until SimOnAdded switches it to Spawning.
	/// </summary>
	public enum UnitState
	{
		Null = 0,
		Spawning = 1,
		March = 2,
		Combat = 3,
		AttackBlock = 4,
		Score = 5,
		Death = 6,
		Queuing = 7,
		Frozen = 8,
		CustomState = 9
	}

	[Multiline]
	public string m_UnitAILog = string.Empty;

	/// <summary>
	/// Recomputed near the end of SimUpdateInternal. It is zero unless the unit is marching or in a
	/// custom state that allows movement.
	/// </summary>
	private Fix64 m_CurrentMoveSpeed = Fix64.Zero;

	[Header("GameObject Links"), Tooltip("A Behaviour to use when Attacking")]
	public AttackingSubBehaviour m_AttackingBehaviour;

	[Tooltip("This Units Model. This will be scaled during spawn and tilted towards the player.")]
	public GameObject m_ModelGameObject;

	/// <summary>
	/// Read in SimOnAdded before Spawning begins, because the spawn animation rescales the model
	/// from this value.
	/// </summary>
	private Vector3 m_OriginalModelScale = Vector3.one;

	/// <summary>
	/// Length of the drop-in animation in seconds. m_DropInTimer starts at this value and is
	/// divided by it to get progress.
	/// </summary>
	private Fix64 m_SpawnAnimTime = (Fix64)0.5f;

	[Tooltip("This Object will be set active when this unit is in its move state")]
	public ParticleSystem m_RunningParticle;

	/// <summary>
	/// Colour restored when a hurt flash ends. Freezing swaps it to the ice tint, so a flash during
	/// a freeze returns to that tint.
	/// </summary>
	private Color m_BaseColour = Color.white;

	/// <summary>
	/// Saved by BeginFrozenState and restored by EndFrozenState.
	/// </summary>
	private float m_AnimSpeedBeforeFrozen = 1f;

	private Fix64 m_ScoreStateTimer;

	/// <summary>
	/// Enemy units are added in SimLateUpdate. Null or dead entries are dropped at the start of the
	/// next SimUpdateInternal, and PickNewState scans the rest in list order.
	/// </summary>
	private List<Unit> m_Enemies = new List<Unit>();

	/// <summary>
	/// Set by PickNewState just before it enters Combat or AttackBlock. Other transitions leave it
	/// unchanged.
	/// </summary>
	private GameObject m_AttackingTarget;

	[HideInInspector]
	public List<Block> m_Blocks = new List<Block>();

	/// <summary>
	/// Scratch list: rebuilt each tick from the cells the collider overlaps, then cleared after the
	/// damage is applied.
	/// </summary>
	private List<AreaDamagePerSecond> m_DamageBlocks = new List<AreaDamagePerSecond>();

	private List<AreaUnitSpeedModifier> m_SpeedModifiers = new List<AreaUnitSpeedModifier>();

	/// <summary>
	/// Delay before a dead unit starts sinking, set to 1.5 seconds in BeginDeathState.
	/// </summary>
	private Fix64 m_DeathTimer = Fix64.Zero;

	/// <summary>
	/// Countdown between queue re-checks. It is set to 0.3 seconds whenever the unit idles in the
	/// queue.
	/// </summary>
	private Fix64 m_QueTimer = Fix64.Zero;

	private Fix64 m_DropInTimer = Fix64.Zero;

	/// <summary>
	/// Remaining flash time. UpdateHurtFlash counts it down and only acts while it is positive.
	/// </summary>
	private Fix64 m_HurtFlashTimer = Fix64.Zero;

	/// <summary>
	/// Set by Freeze, and counted down in the Frozen state until the unit returns to March.
	/// </summary>
	private Fix64 m_FrozenTimer = Fix64.Zero;

	protected UnitState m_State;

	protected bool m_IsPlacementIndicator;

	protected Unit m_Unit;

	[Tooltip("An Array of custom states this Unit can use")]
	public IUnitState[] m_CustomStates;

	protected IUnitState m_CurrentCustomState;

	protected FixedTransform m_FixedTransform;

	protected IFixedCollider m_Collider;

	private Animator m_Animator;

	[Header("Audio")]
	public ISound m_SpawnSound;

	public ISound m_ActivateSound;

	public ISound m_TakeDamageSound;

	public ISound m_DeathSound;

	public ISound m_RunSound;

	/// <summary>
	/// Handle returned when the run sound starts in BeginMarchState; EndMarchState stops playback
	/// through it.
	/// </summary>
	private SoundPlaybackContext m_RunSoundContext;

	[Header("Debugging"), Tooltip("Trigger breakpoint on this behavious SimUpdate call")]
	public bool m_BreakOnSimUpdate;

	public UnitState State
	{
		get
		{
			return m_State;
		}
	}

	public IFixedCollider FixedCollider
	{
		get
		{
			return m_Collider;
		}
	}

	public Fix64 CurrentMoveSpeed
	{
		get
		{
			return m_CurrentMoveSpeed;
		}
	}

	public GameObject CurrentAttackingTarget
	{
		get
		{
			return m_AttackingTarget;
		}
	}

	/// <summary>
	/// Picks the local or remote flash colour by comparing the owner with the local player id.
	/// </summary>
	private Color HurtColour
	{
		get
		{
			if (m_Unit.m_Owner == GameManager.s_LocalPlayerID)
			{
				return UnitControl.s_Instance.m_LocalPlayerHurtFlashColour;
			}
			return UnitControl.s_Instance.m_RemotePlayerHurtFlashColour;
		}
	}

	public void SetIsPlacementIndicator(bool isPlacement)
	{
		m_IsPlacementIndicator = isPlacement;
	}

	/// <summary>
	/// Because of the Conditional attribute, calls to this method, including evaluation of their
	/// arguments, are removed unless UNIT_AI_LOG_ENABLED is defined.
	/// </summary>
	[System.Diagnostics.Conditional("UNIT_AI_LOG_ENABLED")]
	public void UnitLog(string message)
	{
		m_UnitAILog = m_UnitAILog + Time.frameCount + ") ";
		m_UnitAILog += message;
		m_UnitAILog += Environment.NewLine;
	}

	/// <summary>
	/// Tints the mesh at once and arms a 0.15 second timer. A new hit restarts the timer, and
	/// UpdateHurtFlash restores m_BaseColour when it runs out.
	/// </summary>
	public void HurtFlash()
	{
		SetMeshColour(HurtColour);
		m_HurtFlashTimer = (Fix64)0.15f;
	}

	/// <summary>
	/// When a Unit is attached, positive health alone decides the result, whatever the state. The
	/// state check is used only when there is no Unit.
	/// </summary>
	public bool IsAlive()
	{
		if (m_Unit)
		{
			return m_Unit.m_Health > Fix64.Zero;
		}
		return m_State != UnitState.Death;
	}

	/// <summary>
	/// The order matters. Components and the original model scale must be set before
	/// ChangeState(Spawning), whose Begin hook immediately runs a spawning update that scales the
	/// model. The starting lane and row come from the board cell under the fixed position.
	/// </summary>
	void ISimulatedObject.SimOnAdded()
	{
		m_ActivateSound = GetSound(m_ActivateSound, UnitControl.s_Instance.m_DefaultActivateSound);
		m_TakeDamageSound = GetSound(m_TakeDamageSound, UnitControl.s_Instance.m_DefaultHurtSound);
		m_DeathSound = GetSound(m_DeathSound, UnitControl.s_Instance.m_DefaultDeathSound);
		m_RunSound = GetSound(m_RunSound, UnitControl.s_Instance.m_DefaultRunSound);
		m_FixedTransform = GetComponent<FixedTransform>();
		m_Collider = GetComponent<IFixedCollider>();
		m_Animator = GetComponentInChildren<Animator>();
		m_Unit = GetComponentInParent<Unit>();
		if (m_Animator != null)
		{
			m_Animator.SetTrigger("Idle");
		}
		if (m_ActivateSound != null)
		{
			m_ActivateSound.Play(AudioManager.Instance, base.transform.position);
		}
		m_Unit.AddHealthBar();
		SetRotationForPlayerId(m_Unit.m_Owner);
		m_OriginalModelScale = m_ModelGameObject.transform.localScale;
		if (m_RunningParticle != null)
		{
			// Replaces the prefab reference with a child instance. It is then stopped and cleared
			// so nothing shows until the unit marches.
			m_RunningParticle = UnityEngine.Object.Instantiate(m_RunningParticle, base.transform);
			m_RunningParticle.transform.localPosition = Vector3.zero;
			m_RunningParticle.Stop(withChildren: true, ParticleSystemStopBehavior.StopEmittingAndClear);
		}
		foreach (IUnitState obj in m_CustomStates)
		{
			obj.enabled = false;
		}
		GameBoard.CellCoord cellCoordForPosition = GameBoard.s_Instance.GetCellCoordForPosition(m_FixedTransform.m_Position);
		m_Unit.m_CurrentLane = cellCoordForPosition.m_CellX;
		m_Unit.m_CurrentRow = cellCoordForPosition.m_CellZ;
		ChangeState(UnitState.Spawning);
	}

	void ISimulatedObject.SimOnRemoved()
	{
	}

	/// <summary>
	/// Player 0's units face 0° and every other id faces 180°. Models tilt forward by the
	/// configured amount for the local player and backward for everyone else.
	/// </summary>
	public void SetRotationForPlayerId(int playerId)
	{
		float tiltAmount = UnitControl.s_Instance.m_TiltUnitsAmount;
		if (playerId == 0)
		{
			base.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
		}
		else
		{
			base.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		}
		if (playerId != GameManager.s_LocalPlayerID)
		{
			if (m_ModelGameObject != null)
			{
				m_ModelGameObject.transform.localRotation = Quaternion.Euler(0f - tiltAmount, 0f, 0f);
			}
		}
		else if (m_ModelGameObject != null)
		{
			m_ModelGameObject.transform.localRotation = Quaternion.Euler(tiltAmount, 0f, 0f);
		}
	}

	public Unit GetUnit()
	{
		return m_Unit;
	}

	string ISimulatedObject.Name()
	{
		return base.gameObject.name + "|UnitBehaviour";
	}

	/// <summary>
	/// With PauseUnits set, the whole update is skipped, including timers, decay and movement.
	/// </summary>
	void ISimulatedObject.SimUpdate(SimulationTick tick)
	{
		if (m_BreakOnSimUpdate)
		{
			Debug.Break();
		}
		if (!GlobalConfig.Debug.PauseUnits)
		{
			SimUpdateInternal(tick);
		}
	}

	private void SimUpdateInternal(SimulationTick simTick)
	{
		if (m_Unit != null)
		{
			// A positive Duration is a lifetime that counts down by the fixed delta; reaching zero
			// forces Death. A Duration of zero or less means no limit.
			if (m_Unit.m_Duration > Fix64.Zero)
			{
				m_Unit.m_Duration -= simTick.m_FixedDeltaTime;
				if (m_Unit.m_Duration <= Fix64.Zero)
				{
					ChangeState(UnitState.Death);
				}
			}
			UpdateHurtFlash(simTick);
			// The running particle plays only in March. StopEmitting lets particles already
			// emitted fade out instead of vanishing.
			if ((bool)m_RunningParticle)
			{
				bool isMarching = m_State == UnitState.March;
				if (isMarching != m_RunningParticle.isPlaying)
				{
					if (isMarching)
					{
						m_RunningParticle.Play();
					}
					else
					{
						m_RunningParticle.Stop(withChildren: true, ParticleSystemStopBehavior.StopEmitting);
					}
				}
			}
		}
		// Health decay pauses while spawning. Any drop to zero or below is caught by the death
		// check below.
		if (m_State != UnitState.Spawning && m_Unit.m_HealthDecayPerSecond != Fix64.Zero)
		{
			m_Unit.m_Health -= m_Unit.m_HealthDecayPerSecond * simTick.m_FixedDeltaTime;
		}
		// Iterates backwards so that RemoveAt does not shift entries that have not been visited
		// yet.
		for (int i = m_Blocks.Count - 1; i >= 0; i--)
		{
			if (m_Blocks[i] == null || !m_Blocks[i].isActiveAndEnabled)
			{
				m_Blocks.RemoveAt(i);
			}
		}
		for (int i = m_Enemies.Count - 1; i >= 0; i--)
		{
			Unit enemy = m_Enemies[i];
			if (enemy == null || (enemy.GetUnitBehaviour() != null && !enemy.GetUnitBehaviour().IsAlive()))
			{
				m_Enemies.RemoveAt(i);
			}
		}
		Block block;
		// The best block in attack range is added at most once. Pruning above drops it again once
		// it is destroyed or disabled.
		if (m_AttackingBehaviour != null)
		{
			block = m_AttackingBehaviour.GetBestBlock(m_Unit.m_AttackRange);
			if (block && !m_Blocks.Contains(block))
			{
				m_Blocks.Add(block);
			}
		}
		// Marching units re-pick every tick, so they can switch to combat before this tick's
		// movement.
		if (m_State == UnitState.March)
		{
			PickNewState(simTick);
		}
		// A unit in the attack phase of Combat is not sent to Death yet, which lets the swing
		// finish. The check runs again on later ticks.
		bool isMidAttack = m_AttackingBehaviour != null && m_State == UnitState.Combat && m_AttackingBehaviour.InAttackPhase;
		if (m_Unit.m_Health <= Fix64.Zero && !isMidAttack && m_State != UnitState.Death)
		{
			ChangeState(UnitState.Death);
		}
		// Score and Death return from the method, skipping area effects and movement. All other
		// states fall through to them.
		switch (m_State)
		{
		case UnitState.CustomState:
			if ((bool)m_CurrentCustomState)
			{
				m_CurrentCustomState.StateUpdate(this, simTick);
				if (m_CurrentCustomState.IsComplete())
				{
					PickNewState(simTick);
				}
			}
			else
			{
				PickNewState(simTick);
			}
			break;
		case UnitState.Frozen:
			UpdateFrozenState(simTick);
			break;
		case UnitState.Spawning:
			UpdateSpawningState(simTick);
			break;
		case UnitState.Queuing:
			// While queued, the unit re-checks every 0.3 seconds whether a friendly unit is still
			// close ahead.
			m_QueTimer -= simTick.m_FixedDeltaTime;
			if (m_QueTimer <= Fix64.Zero)
			{
				FixMath.NET.Fix64 friendlyDist;
				GameObject nearestFriendly = GetNearestFriendly(Fix64.One, out friendlyDist);
				if (!ShouldQueueBehind(nearestFriendly))
				{
					ChangeState(UnitState.March);
				}
				else
				{
					// While still blocked, an enemy in range sends the unit straight to Combat
					// without changing m_AttackingTarget.
					GameObject bestEnemy = m_AttackingBehaviour != null ? m_AttackingBehaviour.GetBestEnemy(m_Unit.m_AttackRange) : null;
					if ((bool)bestEnemy)
					{
						ChangeState(UnitState.Combat);
					}
					else
					{
						TriggerAnimation("Idle");
						m_QueTimer = (Fix64)0.3f;
					}
				}
			}
			break;
		case UnitState.March:
			UpdateMarchState();
			break;
		case UnitState.Combat:
		case UnitState.AttackBlock:
			UpdateAttack(simTick);
			break;
		case UnitState.Score:
			// BeginScoreState sets the timer to one second; the unit is destroyed when it runs
			// out.
			m_ScoreStateTimer -= simTick.m_FixedDeltaTime;
			if (m_ScoreStateTimer <= Fix64.Zero)
			{
				simTick.m_Simulation.Destroy(m_Unit.gameObject);
			}
			return;
		case UnitState.Death:
			// With a death-effect prefab, the effect spawns and the unit is destroyed on its first
			// Death tick. Otherwise the unit waits 1.5 seconds, then sinks one unit per second
			// until y < -2; from y = 0 that takes just over two seconds.
			if (UnitControl.s_Instance.m_DeathEffect != null)
			{
				GameManager.s_Instance.m_Simulation.Spawn(UnitControl.s_Instance.m_DeathEffect, m_FixedTransform.m_Position, Quaternion.identity);
				simTick.m_Simulation.Destroy(m_Unit.gameObject);
			}
			else
			{
				m_CurrentMoveSpeed = Fix64.Zero;
				m_DeathTimer -= simTick.m_FixedDeltaTime;
				if (m_DeathTimer <= Fix64.Zero)
				{
					m_Unit.m_TargetPosition = m_FixedTransform.m_Position;
					m_FixedTransform.m_Position.y -= Fix64.One * simTick.m_FixedDeltaTime;
					if (m_FixedTransform.m_Position.y < (Fix64)(-2L))
					{
						simTick.m_Simulation.Destroy(m_Unit.gameObject);
					}
				}
			}
			return;
		}
		// Area effects are collected fresh each tick from every cell the collider overlaps. An
		// effect that spans two of those cells is added only once.
		List<BoardCell> currentCells = m_Collider.CurrentCells;
		foreach (BoardCell cell in currentCells)
		{
			foreach (IFixedCollider fixedCollider in cell.m_Objects)
			{
				AreaDamagePerSecond damageArea = fixedCollider.GetComponent<AreaDamagePerSecond>();
				if ((bool)damageArea && !m_DamageBlocks.Contains(damageArea))
				{
					m_DamageBlocks.Add(damageArea);
				}
				AreaUnitSpeedModifier speedModifier = fixedCollider.GetComponent<AreaUnitSpeedModifier>();
				if ((bool)speedModifier && !m_SpeedModifiers.Contains(speedModifier))
				{
					m_SpeedModifiers.Add(speedModifier);
				}
			}
		}
		// Area damage scales with the tick length, e.g. 10 DPS over 0.05 s gives 0.5. If health
		// reaches zero the method returns before movement, and the death check on the next tick
		// takes over.
		foreach (AreaDamagePerSecond damageBlock in m_DamageBlocks)
		{
			Damage(damageBlock.gameObject, damageBlock.m_DamagePerSecond * simTick.m_FixedDeltaTime, damageBlock.m_DamageType, isDPS: true);
			if (m_Unit.m_Health <= Fix64.Zero)
			{
				return;
			}
		}
		m_DamageBlocks.Clear();
		Fix64 moveSpeed = Fix64.Zero;
		// Only marching, or a custom state that allows movement, uses the unit's speed. Modifiers
		// multiply together, so a speed of 2 under two 0.5 modifiers becomes 0.5.
		if (m_State == UnitState.March || (m_State == UnitState.CustomState && (bool)m_CurrentCustomState && m_CurrentCustomState.AllowMovement()))
		{
			moveSpeed = m_Unit.m_MoveSpeed;
			foreach (AreaUnitSpeedModifier speedModifier in m_SpeedModifiers)
			{
				moveSpeed *= speedModifier.m_SpeedModifier;
			}
		}
		m_CurrentMoveSpeed = moveSpeed;
		m_SpeedModifiers.Clear();
		// The step is speed times the tick length and MoveTowards does not overshoot, so a unit
		// with zero speed stays put.
		m_FixedTransform.m_Position = FixVector3.MoveTowards(m_FixedTransform.m_Position, m_Unit.m_TargetPosition, simTick.m_FixedDeltaTime * moveSpeed);
	}

	/// <summary>
	/// Adds the attacking behaviour's best enemy in range to m_Enemies, at most once, for the next
	/// tick's PickNewState.
	/// </summary>
	void ISimulatedObject.SimLateUpdate(SimulationTick tick)
	{
		if (!(m_AttackingBehaviour != null))
		{
			return;
		}
		GameObject bestEnemy = m_AttackingBehaviour.GetBestEnemy(m_Unit.m_AttackRange);
		if ((bool)bestEnemy)
		{
			Unit enemyUnit = bestEnemy.GetComponent<Unit>();
			if ((bool)enemyUnit && !m_Enemies.Contains(enemyUnit) && !m_Enemies.Contains(enemyUnit))
			{
				m_Enemies.Add(enemyUnit);
			}
		}
	}

	/// <summary>
	/// Writes x, z, health and the state as an int, in that order; y is not included.
	/// </summary>
	void ISimulatedObject.SerialiseState(IBinarySerialiser serialiser)
	{
		serialiser.Serialise(m_FixedTransform.m_Position.x);
		serialiser.Serialise(m_FixedTransform.m_Position.z);
		serialiser.Serialise(m_Unit.m_Health);
		serialiser.Serialise((int)m_State);
	}

	/// <summary>
	/// Counts down only while the timer is positive, and restores the base colour on the tick it
	/// reaches zero.
	/// </summary>
	private void UpdateHurtFlash(SimulationTick tick)
	{
		if (!(m_HurtFlashTimer <= Fix64.Zero))
		{
			m_HurtFlashTimer -= tick.m_FixedDeltaTime;
			if (m_HurtFlashTimer <= Fix64.Zero)
			{
				SetMeshColour(m_BaseColour);
			}
		}
	}

	public void OnGameEnd()
	{
		if (m_Animator != null)
		{
			m_Animator.enabled = false;
		}
	}

	/// <summary>
	/// Priorities: the first custom state willing to begin; else, unless already in Combat, the
	/// first listed enemy whose z-distance is between MinAttackRange and AttackRange and that still
	/// passes CheckTargetStillGood (e.g. with range 0 to 1.5, an enemy at 1.2 qualifies); else,
	/// unless already in AttackBlock, the first listed block; else March. If that first block fails
	/// its check, the method returns and the state is unchanged.
	/// </summary>
	private void PickNewState(SimulationTick simTick)
	{
		Block block = null;
		foreach (IUnitState unitState in m_CustomStates)
		{
			if (unitState.ShouldBegin(this, simTick))
			{
				m_CurrentCustomState = unitState;
				ChangeState(UnitState.CustomState);
				return;
			}
		}
		if (m_AttackingBehaviour != null && m_AttackingBehaviour.m_AttackMethod != null)
		{
			if (m_State != UnitState.Combat)
			{
				foreach (Unit enemy in m_Enemies)
				{
					FixMath.NET.Fix64 zDistance = Unit.GetZDistance(m_Unit, enemy);
					if (zDistance >= m_Unit.MinAttackRange && zDistance <= m_Unit.AttackRange && m_AttackingBehaviour.m_AttackMethod.CheckTargetStillGood(enemy.gameObject))
					{
						m_AttackingTarget = enemy.gameObject;
						ChangeState(UnitState.Combat);
						return;
					}
				}
			}
			if (m_State != UnitState.AttackBlock && m_Blocks.Count > 0)
			{
				block = m_Blocks[0];
				if (m_AttackingBehaviour.m_AttackMethod.CheckTargetStillGood(block.gameObject))
				{
					m_AttackingTarget = block.gameObject;
					ChangeState(UnitState.AttackBlock);
				}
				return;
			}
		}
		ChangeState(UnitState.March);
	}

	/// <summary>
	/// True only for a "Unit"-tagged object whose z offset is non-zero, at most 1, and in the
	/// direction of travel. With direction +1, an object 0.6 ahead queues the unit and one 0.6
	/// behind does not.
	/// </summary>
	private bool ShouldQueueBehind(GameObject other)
	{
		if (other == null || other.tag != "Unit")
		{
			return false;
		}
		FixMath.NET.Fix64 zOffset = other.GetComponent<FixedTransform>().m_Position.z - m_FixedTransform.m_Position.z;
		if (zOffset == FixMath.NET.Fix64.Zero)
		{
			return false;
		}
		if (FixMath.NET.Fix64.Abs(zOffset) > (FixMath.NET.Fix64)1f)
		{
			return false;
		}
		FixMath.NET.Fix64 direction = (FixMath.NET.Fix64)m_Unit.GetDirection();
		return FixMath.NET.Fix64.Sign(zOffset) == FixMath.NET.Fix64.Sign(direction);
	}

	/// <summary>
	/// Units with zero speed never advance. Otherwise the target is the next board cell, or the
	/// current position if the unit has to queue. Once the position lies inside the target cell, an
	/// enemy-owned end zone starts Score; any other cell advances the target one row.
	/// </summary>
	public virtual void UpdateMarchState()
	{
		if (m_Unit.m_MoveSpeed == Fix64.Zero)
		{
			return;
		}
		if (GameManager.s_Instance.m_MakeUnitsQueue && !m_Unit.m_IgnoreQueues)
		{
			FixMath.NET.Fix64 friendlyDist;
			GameObject nearestFriendly = GetNearestFriendly(FixMath.NET.Fix64.One, out friendlyDist);
			if (ShouldQueueBehind(nearestFriendly))
			{
				m_Unit.m_TargetPosition = m_FixedTransform.m_Position;
				ChangeState(UnitState.Queuing);
			}
			else
			{
				m_Unit.m_TargetPosition = m_Unit.GetTargetCell().m_FixedTransform.m_Position;
			}
		}
		else
		{
			m_Unit.m_TargetPosition = m_Unit.GetTargetCell().m_FixedTransform.m_Position;
		}
		BoardCell targetCell = m_Unit.GetTargetCell();
		if (!targetCell.Contains(m_FixedTransform.m_Position))
		{
			return;
		}
		if (targetCell.m_Type == BoardCell.Type.EndZone && targetCell.m_Owner != m_Unit.m_Owner)
		{
			ChangeState(UnitState.Score);
			return;
		}
		TargetNextCell();
		ChangeState(UnitState.March);
	}

	/// <summary>
	/// The attacking behaviour returns true when this attack has finished, and then a new state is
	/// picked.
	/// </summary>
	public virtual void UpdateAttack(SimulationTick simTick)
	{
		if (m_AttackingBehaviour.UpdateAttack(simTick))
		{
			PickNewState(simTick);
		}
	}

	/// <summary>
	/// Ice resistance scales the duration, so 2 seconds at a multiplier of 0.5 freezes for 1
	/// second. A result of zero or less does not freeze at all.
	/// </summary>
	public virtual void Freeze(UnitBehaviour attacker, FixMath.NET.Fix64 freezeTimeSeconds)
	{
		m_FrozenTimer = freezeTimeSeconds * m_Unit.m_DamageResistance.IceResistMultiplier;
		if (m_FrozenTimer > Fix64.Zero)
		{
			ChangeState(UnitState.Frozen);
		}
	}

	/// <summary>
	/// Ignored without a Unit, while spawning, or when the god-units debug flag is on. Any positive
	/// damage flashes the mesh, but only hits that are not per-second damage play the hurt sound.
	/// </summary>
	public virtual void Damage(GameObject attacker, FixMath.NET.Fix64 baseDamage, DamageUtils.Type damageType, bool isDPS = false)
	{
		if (!(m_Unit == null) && m_State != UnitState.Spawning && !GlobalConfig.Instance.m_DebugParams.m_GodUnits)
		{
			FixMath.NET.Fix64 damage = DamageUtils.AdjustDamageAmount(baseDamage, damageType, m_Unit.m_DamageResistance);
			m_Unit.m_Health -= damage;
			if (m_TakeDamageSound != null && !isDPS && damage > Fix64.Zero)
			{
				m_TakeDamageSound.Play(AudioManager.Instance, base.transform.position);
			}
			if (damage > Fix64.Zero)
			{
				HurtFlash();
			}
		}
	}

	/// <summary>
	/// Removes the health bar and starts the 1.5 second delay that the Death update waits out
	/// before the unit sinks.
	/// </summary>
	public virtual void BeginDeathState()
	{
		base.gameObject.layer = 0;
		m_Unit.RemoveHealthBar();
		m_DeathTimer = (Fix64)1.5f;
		TriggerAnimation("Death");
		if (m_DeathSound != null)
		{
			m_DeathSound.Play(AudioManager.Instance, base.transform.position);
		}
	}

	public virtual void BeginMarchState()
	{
		TriggerAnimation("Run");
		if (m_RunSound != null)
		{
			m_RunSoundContext = m_RunSound.Play(AudioManager.Instance, base.transform.position);
		}
	}

	public virtual void EndMarchState()
	{
		if (m_RunSoundContext != null)
		{
			m_RunSoundContext.StopPlayback();
		}
	}

	public virtual void BeginQueuingState()
	{
		TriggerAnimation("Idle");
		m_QueTimer = (Fix64)0.3f;
	}

	/// <summary>
	/// Wall damage is dealt once, on entering Score, in the unit's current lane. The visual effect
	/// is removed after three seconds of Unity time rather than simulation time.
	/// </summary>
	public virtual void BeginScoreState()
	{
		m_ScoreStateTimer = Fix64.One;
		bool isOwnScore = GetUnit().m_Owner == Player.GetLocalPlayer().PlayerID;
		GameObject scoreEffect = UnityEngine.Object.Instantiate(isOwnScore ? UnitControl.s_Instance.m_FriendlyUnitScoreEffect : UnitControl.s_Instance.m_EnemyUnitScoreEffect, GameManager.s_Instance.m_DynamicObjectsRoot);
		if (scoreEffect != null)
		{
			scoreEffect.transform.position = base.transform.position;
			scoreEffect.transform.localScale = Vector3.one * 0.5f;
			scoreEffect.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
			UnityEngine.Object.Destroy(scoreEffect, 3f);
		}
		TriggerAnimation("ScoreAttack");
		if (m_Unit.m_WallDamage > 0)
		{
			GameManager.s_Instance.TakeDamage(m_Unit.m_WallDamage, m_Unit.m_Owner, m_Unit.m_CurrentLane);
		}
		m_Unit.OnScored();
	}

	/// <summary>
	/// Pinning the target to the current position stops any further movement toward it.
	/// </summary>
	public virtual void BeginCombatState()
	{
		m_AttackingBehaviour.Begin();
		m_Unit.m_TargetPosition = m_FixedTransform.m_Position;
	}

	public virtual void BeginAttackBlockState()
	{
		m_AttackingBehaviour.Begin();
		GetUnit().m_TargetPosition = m_FixedTransform.m_Position;
	}

	/// <summary>
	/// Runs one spawning update with zero delta, so the timer stays full and progress is 0. This
	/// puts the model at the start of the fall curves right away.
	/// </summary>
	private void BeginSpawningState()
	{
		m_DropInTimer = m_SpawnAnimTime;
		TriggerAnimation("Idle");
		SimulationTick simulationTick = new SimulationTick();
		simulationTick.m_DeltaTime = 0f;
		simulationTick.m_FixedDeltaTime = Fix64.Zero;
		UpdateSpawningState(simulationTick);
		GameObject spawnEffect = UnityEngine.Object.Instantiate(UnitControl.s_Instance.m_UnitSpawnParticleEffect, GameManager.s_Instance.m_DynamicObjectsRoot);
		spawnEffect.transform.position = base.transform.position + new Vector3(0f, 0.1f, 0f);
		spawnEffect.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		UnityEngine.Object.Destroy(spawnEffect, 3f);
	}

	/// <summary>
	/// Reading Renderer.materials gives each renderer its own material instances, so tinting one
	/// unit leaves others that share the material untouched.
	/// </summary>
	private void SetMeshColour(UnityEngine.Color colour)
	{
		SkinnedMeshRenderer[] componentsInChildren = GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach (SkinnedMeshRenderer skinnedMeshRenderer in componentsInChildren)
		{
			UnityEngine.Material[] materials = skinnedMeshRenderer.materials;
			foreach (UnityEngine.Material material in materials)
			{
				material.color = colour;
			}
		}
	}

	protected void BeginFrozenState()
	{
		// The ice tint becomes the base colour, so a hurt flash during the freeze fades back to
		// it.
		m_BaseColour = new UnityEngine.Color(0.23f, 0.57f, 0.74f);
		SetMeshColour(m_BaseColour);
		if ((bool)m_Animator)
		{
			m_AnimSpeedBeforeFrozen = m_Animator.speed;
			m_Animator.speed = 0f;
		}
	}

	protected void UpdateFrozenState(SimulationTick simTick)
	{
		m_FrozenTimer -= simTick.m_FixedDeltaTime;
		if (m_FrozenTimer <= Fix64.Zero)
		{
			ChangeState(UnitState.March);
		}
	}

	protected void EndFrozenState()
	{
		m_BaseColour = UnityEngine.Color.white;
		SetMeshColour(m_BaseColour);
		if ((bool)m_Animator)
		{
			m_Animator.speed = m_AnimSpeedBeforeFrozen;
		}
	}

	/// <summary>
	/// When the timer reaches zero, PickNewState chooses the first real state.
	/// </summary>
	protected void UpdateSpawningState(SimulationTick simTick)
	{
		m_DropInTimer -= simTick.m_FixedDeltaTime;
		// progress runs from 0 to 1 as the timer drains. For example, 0.25 seconds left of 0.5
		// gives progress = 0.5, and the curve result sets the model height (scaled ×4) and the XZ
		// and Y scale.
		float progress = 1f - (float)MathFixed.Clamp01(m_DropInTimer / m_SpawnAnimTime);
		float height = UnitControl.s_Instance.m_UnitFallHeightCurve.Evaluate(progress) * 4f;
		float scaleXZ = UnitControl.s_Instance.m_UnitFallXZCurve.Evaluate(progress);
		float scaleY = UnitControl.s_Instance.m_UnitFallYCurve.Evaluate(progress);
		m_ModelGameObject.transform.localPosition = new Vector3(m_ModelGameObject.transform.localPosition.x, height, m_ModelGameObject.transform.localPosition.z);
		m_ModelGameObject.transform.localScale = new Vector3(m_OriginalModelScale.x * scaleXZ, m_OriginalModelScale.y * scaleY, m_OriginalModelScale.z * scaleXZ);
		if (m_DropInTimer <= Fix64.Zero)
		{
			PickNewState(simTick);
		}
	}

	/// <summary>
	/// The target becomes the current cell and the target row then moves one step in the unit's
	/// direction. With a target of lane 2, row 5 and direction -1, the current cell becomes (2,5)
	/// and the target (2,4).
	/// </summary>
	public void TargetNextCell()
	{
		Unit unit = GetUnit();
		unit.m_CurrentLane = unit.m_TargetLane;
		unit.m_CurrentRow = unit.m_TargetRow;
		unit.m_TargetLane = unit.m_CurrentLane;
		unit.m_TargetRow += unit.GetDirection();
	}

	public void TargetCell(BoardCell cell)
	{
		Unit unit = GetUnit();
		unit.m_TargetLane = cell.m_CellX;
		unit.m_TargetRow = cell.m_CellZ;
	}

	/// <summary>
	/// Swaps owner 1 to 0 and every other owner to 1. Targets are dropped and the unit stops where
	/// it is before a new state is picked.
	/// </summary>
	public void ApplyConfusion(SimulationTick simTick)
	{
		int newOwner = -1;
		if (m_Unit.m_Owner == 1)
		{
			newOwner = 0;
		}
		else
		{
			newOwner = 1;
		}
		m_Unit.ChangeOwner(newOwner);
		m_Blocks.Clear();
		m_Enemies.Clear();
		m_Unit.m_TargetRow = m_Unit.m_CurrentRow;
		m_Unit.m_TargetPosition = m_FixedTransform.m_Position;
		PickNewState(simTick);
	}

	/// <summary>
	/// Searches only the unit's own lane. If its current cell holds other objects, the first match
	/// there is returned with distance 0. Otherwise rows are scanned from the current row in the
	/// direction of travel, and the nearest match in the first row that has any is returned.
	/// </summary>
	public GameObject GetNearest(FixMath.NET.Fix64 rangeCells, string withTag, out FixMath.NET.Fix64 distanceOut, GetNearestFilter filter)
	{
		BoardCell cellForPosition = GameBoard.s_Instance.GetCellForPosition(m_FixedTransform.m_Position);
		if (cellForPosition.m_Objects.Count > 1)
		{
			foreach (IFixedCollider fixedCollider in cellForPosition.m_Objects)
			{
				GameObject other = fixedCollider.gameObject;
				if (!(other == base.gameObject) && (withTag == string.Empty || other.tag == withTag) && filter(other))
				{
					distanceOut = Fix64.Zero;
					return other;
				}
			}
		}
		int direction = m_Unit.GetDirection();
		int cellZ = cellForPosition.m_CellZ;
		// Scans ceil(range) + 2 rows, clamped to -1 through TotalRows. From row 3 with direction
		// +1 and range 1, rows 3, 4 and 5 are checked.
		int endRow = Mathf.Clamp(cellZ + direction * ((int)Fix64.Ceiling(rangeCells) + 2), -1, GameBoard.s_Instance.TotalRows);
		int row = cellZ;
		while (row != endRow)
		{
			GameObject result = null;
			Fix64 nearestDistance = Fix64.MaxValue;
			BoardCell cell = GameBoard.s_Instance.GetCell(cellForPosition.m_CellX, row);
			foreach (IFixedCollider fixedCollider in cell.m_Objects)
			{
				GameObject otherObject = fixedCollider.gameObject;
				if (otherObject == base.gameObject)
				{
					continue;
				}
				if (withTag == string.Empty || otherObject.tag == withTag)
				{
					if (!filter(otherObject))
					{
						continue;
					}
					Fix64 zDistance;
					// Units and blocks are compared by Unit.GetZDistance. Any other object uses
					// full 3D distance.
					if (otherObject.tag == "Unit")
					{
						Unit other = otherObject.GetComponent<Unit>();
						zDistance = Unit.GetZDistance(GetUnit(), other);
					}
					else if (otherObject.tag == "Block")
					{
						Block otherBlock = otherObject.GetComponent<Block>();
						zDistance = Unit.GetZDistance(GetUnit(), otherBlock);
					}
					else
					{
						FixedTransform otherTransform = otherObject.GetComponent<FixedTransform>();
						zDistance = FixVector3.Distance(otherTransform.m_Position, m_FixedTransform.m_Position);
					}
					if (zDistance < nearestDistance)
					{
						nearestDistance = zDistance;
						result = otherObject;
					}
				}
			}
			if ((bool)result)
			{
				distanceOut = nearestDistance;
				return result;
			}
			row += direction;
		}
		// When nothing matches, the distance is MaxValue and the result is null.
		distanceOut = Fix64.MaxValue;
		return null;
	}

	private GameObject GetNearestFriendly(Fix64 rangeCells, out Fix64 friendlyDist)
	{
		// Accepts only units with an enabled, living behaviour and the same owner as this unit.
		return GetNearest(rangeCells, "Unit", out friendlyDist, delegate(GameObject other)
		{
			Unit otherUnit = other.GetComponent<Unit>();
			if (otherUnit == null)
			{
				return false;
			}
			if (otherUnit.GetUnitBehaviour() == null || !otherUnit.GetUnitBehaviour().enabled)
			{
				return false;
			}
			if (!otherUnit.GetUnitBehaviour().IsAlive())
			{
				return false;
			}
			return otherUnit.m_Owner == m_Unit.m_Owner;
		});
	}

	public void TriggerAnimation(string trigger)
	{
		if (m_Animator != null)
		{
			m_Animator.SetTrigger(trigger);
		}
	}

	private void OnStateChanged(UnitState newState)
	{
		switch (newState)
		{
		}
	}

	/// <summary>
	/// Asking for the current state does nothing. Only March, Frozen and CustomState have End
	/// hooks.
	/// </summary>
	private void ChangeState(UnitState newState)
	{
		if (m_State == newState)
		{
			return;
		}
		switch (m_State)
		{
		case UnitState.March:
			EndMarchState();
			break;
		case UnitState.Frozen:
			EndFrozenState();
			break;
		case UnitState.CustomState:
			if (m_CurrentCustomState != null)
			{
				m_CurrentCustomState.OnEnd(this);
			}
			break;
		}
		switch (newState)
		{
		case UnitState.Spawning:
			BeginSpawningState();
			break;
		case UnitState.March:
			BeginMarchState();
			break;
		case UnitState.Combat:
			BeginCombatState();
			break;
		case UnitState.AttackBlock:
			BeginAttackBlockState();
			break;
		case UnitState.Score:
			BeginScoreState();
			break;
		case UnitState.Death:
			BeginDeathState();
			break;
		case UnitState.Queuing:
			BeginQueuingState();
			break;
		case UnitState.Frozen:
			BeginFrozenState();
			break;
		case UnitState.CustomState:
			if (m_CurrentCustomState != null)
			{
				m_CurrentCustomState.OnBegin(this);
			}
			break;
		}
		OnStateChanged(newState);
		// The state is stored after the hooks, so inside a Begin or End hook State still reports
		// the previous state.
		m_State = newState;
	}

	/// <summary>
	/// Returns the unit's own sound when it is set, otherwise the default.
	/// </summary>
	private static ISound GetSound(ISound a, ISound b)
	{
		return a != null ? a : b;
	}
}
