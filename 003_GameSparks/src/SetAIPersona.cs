/*
 * Gives the AI player's controller the chosen persona, or logs an error and stops if there is no
 * AI player.
 */
using UnityEngine;

public class SetAIPersona : TutorialStep {

    public AI_Persona Persona;

    public override void PerformStep() {

        Player aiPlayer = Player.GetAIPlayer();

        if(aiPlayer == null) {
            Debug.LogError("No AI player");
            return;
        }
        aiPlayer.m_AI.SetPersona(Persona);
    }

}
