/*
 * Advances the tutorial once Target finishes its animate-in, signalled by OnAnimateInCompleted.
 */
using UnityEngine;

public class WaitForPopupTween : TutorialStep {
    public PopupBase Target;

    public override void PerformStep() {
        Target.OnAnimateInCompleted += OnTargetTweenComplete;
    }

    public override void DestroyStep() {
        Target.OnAnimateInCompleted -= OnTargetTweenComplete;
    }

    private void OnTargetTweenComplete() {
        SourceTutorial.Next();
    }
}
