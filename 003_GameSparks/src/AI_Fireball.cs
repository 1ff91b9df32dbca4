/*
 * Aims a Fireball at the first lane in ai.m_LaneThreat that holds a nearest unit, using the lane's
 * weight as the move's value. Returns null if there is none.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AI_Fireball", menuName = "AI/AI_Fireball")]
public class AI_Fireball : BaseAICardScript
{
  public override PlayerAI.Move GetBestDefensiveMove(PlayerAI ai, Deck.Card card)
    {
        foreach(var weight in ai.m_LaneThreat)
        {
            if(weight.m_NearestUnit == null)
            {
                continue;
            }

            PlayerAI.Move move = new PlayerAI.Move();
            move.m_Card = card;
            move.m_CellX = weight.m_Lane;
            // The target is two rows past the unit in the way it moves: row 3 moving at +1 gives
            // row 5.
            move.m_CellZ = weight.m_NearestUnit.m_CurrentRow + (weight.m_NearestUnit.GetDirection() * 2);
            move.m_Value = weight.m_Weight;
            return move;
        }

        return null;
    }
}
