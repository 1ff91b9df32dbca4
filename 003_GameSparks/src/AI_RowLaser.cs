/*
 * Scores each enemy row by its blocks plus enemy units across all lanes, then aims the laser at
 * the top-scoring row from the middle lane. Returns null when every row scores zero.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AI_RowLaser", menuName = "AI/AI_RowLaser")]
public class AI_RowLaser : BaseAICardScript
{
    public override PlayerAI.Move GetBestAttackingMove(PlayerAI ai, Deck.Card card)
    {
        int mostTargets = 0;
        int mostTargetsRow = -1;

        int numLanes = GameBoard.s_Instance.NumLanes;
        ai.ForEachEnemyRow((int row) =>
        {
            int cellContentCount = 0;
            for (int i = 0; i < numLanes; i++)
            {
                GameBoard.CellOccupancy occupancy = GameBoard.s_Instance.GetCellOccupancy(i, row);
                if(occupancy.m_Block != null)
                {
                    ++cellContentCount;
                }
                foreach(Unit u in occupancy.m_Units)
                {
                    if(u.m_Owner != ai.PlayerID)
                    {
                        ++cellContentCount;     //Only count enemy units as "this will make them waste their attack"
                    }
                }
            }

            // The comparison is strictly greater, so on a tie the first row that ForEachEnemyRow
            // visits keeps the spot.
            if (cellContentCount > mostTargets)
            {
                mostTargets = cellContentCount;
                mostTargetsRow = row;
            }
        });

        if(mostTargetsRow != -1)
        {
            PlayerAI.Move move = new PlayerAI.Move();
            move.m_Card = card;
            // Middle lane by integer division: 5 lanes give lane 2, and 4 lanes also give lane 2.
            move.m_CellX = numLanes / 2;
            move.m_CellZ = mostTargetsRow;
            // Targets per lane, scaled down: 3 targets on 5 lanes give 0.6 * 0.05 = 0.03.
            move.m_Value = ((float)mostTargets / numLanes) * 0.05f;
            return move;
        }

        return null;

    }
}
