/*
 * Turns the game manager's simulation flag on or off for this step, saving the previous value and
 * restoring it at step end when ResetOnStepEnd is set.
 */
using UnityEngine;

public class ControlSimulation : TutorialStep {

    public bool EnableSim = false;
    public bool ResetOnStepEnd = false;

    private bool m_oldState;

    public override void PerformStep() {
        m_oldState = GameManager.s_Instance.m_Simulate;
        GameManager.s_Instance.m_Simulate = EnableSim;
    }

    public override void DestroyStep() {
        if(ResetOnStepEnd) {
            GameManager.s_Instance.m_Simulate = m_oldState;
        }
    }
}
