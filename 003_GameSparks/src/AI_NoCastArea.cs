/*
 * Looks for one of the AI's own units that DistanceToEnemyWall puts under 5 rows out and whose
 * rows ahead in its lane are all empty. It aims a No Cast zone just in front of that unit with a
 * fixed value of 0.5, or returns null when no unit qualifies.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AI_NoCastArea", menuName = "AI/AI_NoCastArea")]
public class AI_NoCastArea : BaseAICardScript
{
    public override PlayerAI.Move GetBestAttackingMove(PlayerAI ai, Deck.Card card)
    {
        foreach (Unit u in ai.m_AllUnits)
        {
            if (u.m_Owner != ai.PlayerID)
            {
                continue;
            }

            int rowsToEnd = ai.DistanceToEnemyWall(u);
            if (rowsToEnd < 5)
            {
                int cellContentCount = 0;
                // Counts blocks and units of any owner in each row ahead in the unit's lane; any
                // content at all rules the unit out.
                ai.ForEachRowInfrontOf(u, (int row) =>
                {
                    GameBoard.CellOccupancy occupancy = GameBoard.s_Instance.GetCellOccupancy(u.m_CurrentLane, row);
                    if(occupancy.m_Block != null)
                    {
                        ++cellContentCount;
                    }
                    cellContentCount += occupancy.m_Units.Count;
                });

                if(cellContentCount == 0)
                {
                    // The unit has enough room to make a run for it, so blast a No Cast zone

                    PlayerAI.Move move = new PlayerAI.Move();
                    move.m_Card = card;
                    move.m_CellX = u.m_CurrentLane;
                    if(Random.Range(0, 100) > 50)
                    {
                        // Unity's integer Random.Range excludes its max, so the lane shift is -1
                        // or 0. It is applied on 49 of 100 rolls (51 to 99).
                        move.m_CellX = u.m_CurrentLane + Random.Range(-1, 1);
                    }
                    // For the same reason this lands 1 or 2 rows ahead along the unit's direction.
                    move.m_CellZ = u.m_CurrentRow + (u.GetDirection() * Random.Range(1, 3));
                    move.m_Value = 0.5f;
                    return move;
                }
            }
        }

        return null;
    }
}
