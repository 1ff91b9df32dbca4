/*
 * Pauses or unpauses the AI player's controller, saving its earlier Paused value so DestroyStep
 * can restore it when ResetsOnStepEnd is set. If there is no AI player, both methods return
 * without doing anything.
 */
using UnityEngine;

public class ControlAIPlayer : TutorialStep {

    public bool EnableAIPlayer = false;
    public bool ResetsOnStepEnd = false;

    private bool m_oldState;
    private PlayerAI m_aiPlayer;

    public override void PerformStep() {
        if(Player.GetAIPlayer() == null) {
            return;
        }

        m_aiPlayer = Player.GetAIPlayer().m_AI;
        m_oldState = m_aiPlayer.Paused;
        m_aiPlayer.Paused = !EnableAIPlayer;

    }

    public override void DestroyStep() {
        if(m_aiPlayer == null) {
            return;
        }

        if(ResetsOnStepEnd) {
            m_aiPlayer.Paused = m_oldState;
        }
    }
}
