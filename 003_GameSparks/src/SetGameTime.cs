/*
 * Sets the simulation's remaining game time to the fixed-point Time value.
 */
using UnityEngine;
using FixMath.NET;

public class SetGameTime : TutorialStep {

    public Fix64 Time;

    public override void PerformStep() {
        GameManager.s_Instance.m_Simulation.SetGameTimeRemaining(Time);
    }

}
