/*
 * Advances the tutorial when GameManager reports a change to State; changes to any other state are
 * ignored while the step is active.
 */
using BrickWars.Databinding;
using UnityEngine;

public class WaitForGameState : TutorialStep {
    public GameManager.GameState State;

    public override void PerformStep() {
        GameManager.s_Instance.OnGameStateChanged += OnGameStateChanged;
    }

    public override void DestroyStep() {
        GameManager.s_Instance.OnGameStateChanged -= OnGameStateChanged;
    }

    private void OnGameStateChanged(GameManager.GameState state) {
        if (state==State) {
            SourceTutorial.Next();
        }
    }
}
