using UnityEngine;

using FixMath.NET;

/// <summary>
/// Replaces the block in its own cell with a random upgrade at the card level from its
/// CardDetailsComponent on its first simulated update, then disables itself.
/// </summary>
[RequireComponent(typeof(FixedTransform))]
[RequireComponent(typeof(CardDetailsComponent))]
[AddComponentMenu("Game Components/Upgrade Block")]
public class UpgradeBlock : MonoBehaviour, ISimulatedObject
{
	public string[] m_UpgradeTypes;

	// component
	private FixedTransform m_FixedTransform;
	protected FixedTransform FixedTransform 
	{
		get
		{
			if(m_FixedTransform == null)
			{
				m_FixedTransform = GetComponent<FixedTransform>();
			}

			return m_FixedTransform;
		}
	}

	public ISound m_UpgradeBlocksSound;

	// Interface
	string ISimulatedObject.Name()
	{
		return name + "|UpgradeBlock";
	}

	void ISimulatedObject.SerialiseState(IBinarySerialiser serialiser)
	{
	}

	void ISimulatedObject.SimLateUpdate(SimulationTick tick)
	{
	}

	void ISimulatedObject.SimOnAdded()
	{
	}

	void ISimulatedObject.SimOnRemoved()
	{
	}

	void ISimulatedObject.SimUpdate(SimulationTick tick)
	{
		// SimUpdate is called through the interface, not by Unity, so this flag is what stops a
		// second replacement.
		if(enabled == false)
		{
			return;
		}

		// We don't know exactly where this block is so we'll check the current cell for a block
		BoardCell cell = GameBoard.s_Instance.GetCellForPosition(FixedTransform.m_Position);

		// No cell at this position, so there is nothing to upgrade
		if(cell == null)
		{
			// Off the board there is nothing to replace, so it gives up for good.
			enabled = false;
			return;
		}
		else
		{
			// if there is a block, remove it
			if(cell.m_Block != null)
			{
				GameBoard.s_Instance.DestroyBlock(cell.m_Block, false, false);
			}

			if (m_UpgradeBlocksSound != null)
			{
				m_UpgradeBlocksSound.Play(AudioManager.Instance, transform.position);
			}


		}

		// replace the block with a random upgrade
		CardDetailsComponent details = GetComponent<CardDetailsComponent>();
		int randomBlockIndex = tick.m_Simulation.RandomRange(0, m_UpgradeTypes.Length);
		string randomBlockType = m_UpgradeTypes[randomBlockIndex];

		int blockType = BlockControl.s_Instance.GetBlockType(randomBlockType);
		int cardId = BlockControl.s_Instance.GetCardIdForBlockType(blockType);

		// The level comes from this block's card, unlike the trap, which always uses 1.
		Deck.Card card = new Deck.Card(null, GlobalConfig.Instance.GetCardDetails(cardId), details.CardLevel);

		// The new block keeps the cell's owner.
		GameBoard.s_Instance.SpawnBlock(card, blockType, cell.m_CellX, cell.m_CellZ, cell.m_Owner, false);

		// Disable this behaviour as it's done it's job
		enabled = false;
	}
}
