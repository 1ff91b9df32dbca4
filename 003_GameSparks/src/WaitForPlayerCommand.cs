/*
 * Advances the tutorial when a user command of Commandtype is added to the simulation; commands of
 * other types are ignored.
 */
using UnityEngine;
using System;

public class WaitForPlayerCommand : TutorialStep {
    public UserCommand.Type Commandtype;

    public override void PerformStep() {
        GameManager.s_Instance.m_Simulation.OnUserCommandAdded += OnComplete;
    }

    private void OnComplete(UserCommand cmd) {
        if(cmd.m_Type == Commandtype) {
            SourceTutorial.Next();
        }
    }

    public override void DestroyStep() {
        GameManager.s_Instance.m_Simulation.OnUserCommandAdded -= OnComplete;
    }
}
