/*
 * Makes a unit lay a single egg block on a no-man's-land cell. ShouldBegin succeeds and triggers
 * the LayEgg animation only while no egg has been laid and the unit's current cell is of type
 * NoMansLand with no block on it. StateUpdate counts down a two-second wait, then spawns an
 * EggBlock from the egg card at the unit's cell, using the unit's card level and owner. It then
 * marks the state complete and blocks any second egg.
 */
using FixMath.NET;
using UnityEngine;

[AddComponentMenu("Unit Behaviour/Custom States/Lay Egg")]
public class UnitState_LayEgg : IUnitState
{    
    bool m_HasLayedEgg = false;
    bool m_IsComplete = false;
    /// <summary>
    /// Starts at two seconds and is never reset, which matches this state laying only one egg.
    /// </summary>
    Fix64 m_Wait = (Fix64)2;

    FixedTransform m_FixedTransform;

    public override string GetDebugName()
    {
        return "LayEgg";
    }
    public override bool IsComplete()
    {
        return m_IsComplete;
    }

    public FixedTransform FixedTransform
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
    public override bool ShouldBegin(UnitBehaviour behaviour, SimulationTick simTick)
    {
        if (m_HasLayedEgg)
        {
            return false;
        }

        GameBoard.CellCoord cellCoord = GameBoard.s_Instance.GetCellCoordForPosition(FixedTransform.m_Position);
        BoardCell currentCell = GameBoard.s_Instance.GetCell(cellCoord.m_CellX, cellCoord.m_CellZ);

        if(currentCell && currentCell.m_Type == BoardCell.Type.NoMansLand && currentCell.m_Block == null)
        {
            behaviour.TriggerAnimation("LayEgg");
            return true;
        }

        return false;
    }
    public override void StateUpdate(UnitBehaviour behaviour, SimulationTick simTick)
    {
        m_Wait -= simTick.m_FixedDeltaTime;
        if(m_Wait <= Fix64.Zero)
        {
            int eggCardId = Constants.EggBlockId;
            // The card is built with a null first argument, details from the global egg card id,
            // and the laying unit's card level.
            Deck.Card card = new Deck.Card(null, GlobalConfig.Instance.GetCardDetails(eggCardId), behaviour.GetUnit().m_CardLevel);
            GameBoard.CellCoord cellCoord = GameBoard.s_Instance.GetCellCoordForPosition(FixedTransform.m_Position);
            GameBoard.s_Instance.SpawnBlock(card, BlockControl.s_Instance.GetBlockType("EggBlock"),
                                            cellCoord.m_CellX, cellCoord.m_CellZ, behaviour.GetUnit().m_Owner, false);
            m_IsComplete = true;
            m_HasLayedEgg = true;
        }
    }
}
