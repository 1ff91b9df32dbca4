using UnityEngine;

/// <summary>
///  Waits for the game to finish
/// </summary>
public class WaitForGameEnd : TutorialStep {

    public override void PerformStep() {
        // Subscribes through VsMatch.Instance, so a match must exist both here and in DestroyStep.
        VsMatch.Instance.OnGameComplete += DoNext;
    }

    public override void DestroyStep() {
        VsMatch.Instance.OnGameComplete -= DoNext;
    }

    private void DoNext() {
        SourceTutorial.Next();
    }
}
