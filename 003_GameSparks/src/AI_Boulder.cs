/*
 * Aims a Boulder at the first lane in ai.m_LaneThreat that has a nearest unit, valued at that
 * lane's weight. Returns null when no lane has one.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AI_Boulder", menuName = "AI/AI_Boulder")]
public class AI_Boulder : BaseAICardScript
{
  public override PlayerAI.Move GetBestDefensiveMove(PlayerAI ai, Deck.Card card)
    {
        foreach (var weight in ai.m_LaneThreat)
        {
            if (weight.m_NearestUnit == null)
            {
                continue;
            }

            PlayerAI.Move move = new PlayerAI.Move();
            move.m_Card = card;
            move.m_CellX = weight.m_Lane;
            // Two rows ahead of the unit along its direction: row 6 moving at -1 gives row 4.
            move.m_CellZ = weight.m_NearestUnit.m_CurrentRow + (weight.m_NearestUnit.GetDirection() * 2);
            move.m_Value = weight.m_Weight;
            return move;
        }

        return null;
    }
}
