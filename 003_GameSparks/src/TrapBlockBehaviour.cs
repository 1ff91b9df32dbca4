using FixMath.NET;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The first time a qualifying unit stands on its cell, replaces the blocks in a width-by-depth
/// area around it with random upgrade blocks, then never fires again.
/// </summary>
public class TrapBlockBehaviour : MonoBehaviour, ISimulatedObject
{
	public string[] m_UpgradeTypes;
	public int m_WidthInCells = 3;
	public int m_DepthInCells = 3;

	// Component
	private int m_Owner = -1;
	private FixedTransform m_FixedTransform;

	private bool m_Triggered;

	public ISound m_TrapSound;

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

	/// <summary>
	/// Replaces the blocks surrounding the trap with random upgrade blocks
	/// </summary>
	/// <param name="simTick">The simulation tick object</param>
	private void SpringTrap(SimulationTick simTick)
	{
		// Integer halves: 3 gives radius 1 and a 3x3 area; 4 gives radius 2, so the area is 5
		// cells wide.
		int widthRadius = m_WidthInCells / 2;
		int depthRadius = m_DepthInCells / 2;
		GameBoard.CellCoord centerCell = GameBoard.s_Instance.GetCellCoordForPosition(FixedTransform.m_Position);

		for (int x = -widthRadius; x <= widthRadius; x++)
		{
			for (int z = -depthRadius; z <= depthRadius; z++)
			{
				if (x == 0 && z == 0)
				{
					continue; // ignore the center block
				}

				BoardCell cell = GameBoard.s_Instance.GetCell(centerCell.m_CellX + x, centerCell.m_CellZ + z);
				// Cells outside the board come back null and no-man's-land cells are left alone.
				if (cell != null && cell.m_Type != BoardCell.Type.NoMansLand)
				{
					if (cell.m_Block)
					{
						GameBoard.s_Instance.DestroyBlock(cell.m_Block, false, true);
					}

					// Spawn the new block
					int randomBlockIndex = simTick.m_Simulation.RandomRange(0, m_UpgradeTypes.Length);
					string randomBlockType = m_UpgradeTypes[randomBlockIndex];

					int blockType = BlockControl.s_Instance.GetBlockType(randomBlockType);
					int cardId = BlockControl.s_Instance.GetCardIdForBlockType(blockType);

					// Spawned upgrades are always level 1 here.
					Deck.Card card = new Deck.Card(null, GlobalConfig.Instance.GetCardDetails(cardId), 1);

					// The new block takes the cell's owner, not the trap's.
					GameBoard.s_Instance.SpawnBlock(card, blockType, cell.m_CellX, cell.m_CellZ, cell.m_Owner, false);
				}
			}
		}

		if (m_TrapSound != null)
		{
			m_TrapSound.Play(AudioManager.Instance, transform.position);
		}

		// Update the state
		m_Triggered = true;
	}

	// Interface
	string ISimulatedObject.Name()
	{
		return gameObject.name + "|TrapBlock";
	}

	void ISimulatedObject.SimUpdate(SimulationTick tick)
	{
		// If the block hasn't been triggered and there's a unit on it then spring said trap
		if (!m_Triggered)
		{
			GameBoard.CellCoord coord = GameBoard.s_Instance.GetCellCoordForPosition(this.FixedTransform.m_Position);
			GameBoard.CellOccupancy occupancy = GameBoard.s_Instance.GetCellOccupancy(coord.m_CellX, coord.m_CellZ);

			// if the trap has no owner, spring it for any unit, otherwise only spring it for enemy units
			if (m_Owner == -1)
			{
				if (occupancy.m_Units.Count > 0)
				{
					SpringTrap(tick);
				}
			}
			else
			{
				foreach (Unit unit in occupancy.m_Units)
				{
					if (unit.m_Owner != m_Owner)
					{
						SpringTrap(tick);
						// Stops after the first enemy so the trap springs only once per tick.
						break;
					}
				}
			}
		}
	}

	void ISimulatedObject.SimLateUpdate(SimulationTick tick)
	{
		// NO-OP
	}

	void ISimulatedObject.SimOnAdded()
	{
		Unit unit = GetComponent<Unit>();
		if(unit != null)
		{
			m_Owner = unit.m_Owner;
		}
	}

	void ISimulatedObject.SimOnRemoved()
	{
		// NO-OP
	}

	void ISimulatedObject.SerialiseState(IBinarySerialiser serialiser)
	{ 
		// Only the triggered flag is saved; the owner is read again from the Unit when the object
		// is added.
		serialiser.Serialise(m_Triggered);
	}
}
