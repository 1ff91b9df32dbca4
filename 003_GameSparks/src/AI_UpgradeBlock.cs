/*
 * Checks the first one to three lanes of ai.m_LaneThreat, with the count picked at random on each
 * call. In each lane it walks the rows in front of the nearest unit for a block of the WoodBlock
 * type. It returns a 0.5-valued move onto the first such block, or null.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AI_UpgradeBlock", menuName = "AI/AI_UpgradeBlock")]
public class AI_UpgradeBlock : BaseAICardScript
{
    int m_WoodBlockType = -1;
    public override PlayerAI.Move GetBestDefensiveMove(PlayerAI ai, Deck.Card card)
    {
        // Unity's integer Range excludes its max, so depth is 1, 2 or 3, and m_LaneThreat must
        // hold at least that many entries.
        int depth = UnityEngine.Random.Range(1, 4);
        for (int i = 0; i < depth; ++i)
        {
            PlayerAI.LaneWeight lane = ai.m_LaneThreat[i];
            if (lane.m_NearestUnit == null)
            {
                continue;
            }

            PlayerAI.Move bestMove = null;
            ai.ForEachRowInfrontOf(lane.m_NearestUnit, (int row) =>
            {
                // Returning from the callback only ends this row's call. Once a move exists, later
                // rows bail out at once and the first hit stands.
                if(bestMove != null)
                {
                    return;
                }

                GameBoard.CellOccupancy cell = GameBoard.s_Instance.GetCellOccupancy(lane.m_Lane, row);
                if(cell.m_Block == null)
                {
                    return;
                }

                if(cell.m_Block.m_Type == WoodBlockType)
                { 
                    // We have found an upgradeable block

                    bestMove = new PlayerAI.Move();
                    bestMove.m_Card = card;
                    bestMove.m_CellX = lane.m_Lane;
                    bestMove.m_CellZ = row;
                    bestMove.m_Value = 0.5f;
                }
            });

            if (bestMove != null)
            {
                return bestMove;
            }
        }

        return null;
    }

    /// <summary>
    /// Fetches the type id once and caches it; -1 means it has not been looked up yet.
    /// </summary>
    private int WoodBlockType
    {
        get
        {
            if(m_WoodBlockType == -1)
            {
                m_WoodBlockType = BlockControl.s_Instance.GetBlockType("WoodBlock");
            }
            return m_WoodBlockType;
        }
    }
}
