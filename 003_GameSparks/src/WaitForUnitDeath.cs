/*
 * Advances the tutorial when the simulation destroys an object of the chosen kind, checked by
 * runtime type: UnitBehaviour for Unit, Block for Block.
 */
using System;
using UnityEngine;

public class WaitForUnitDeath : TutorialStep {

    public enum ObjectType { Unit, Block }

    public ObjectType Type;

    public override void PerformStep() {
        GameManager.s_Instance.m_Simulation.OnObjectDestroyed += OnComplete;
    }

    public override void DestroyStep() {
        GameManager.s_Instance.m_Simulation.OnObjectDestroyed -= OnComplete;
    }

    void OnComplete(ISimulatedObject obj) {
        bool stepCompleted = false;
        switch(Type) {
            case ObjectType.Unit:
                stepCompleted = obj is UnitBehaviour;
                break;
            case ObjectType.Block:
                stepCompleted = obj is Block;
                break;
        }

        // Other destroyed objects are ignored; several matches before the tutorial's next Update
        // advance it only once.
        if(stepCompleted) {
            SourceTutorial.Next();
        }

    }
}
