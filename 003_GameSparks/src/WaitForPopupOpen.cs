/*
 * Advances the tutorial when TargetPopup raises OnOpened while this step is active.
 */
using UnityEngine;

public class WaitForPopupOpen : TutorialStep {

    public PopupBase TargetPopup;

    public override void PerformStep() {
        TargetPopup.OnOpened += OnTargetOpened;
    }

    public override void DestroyStep() {
        TargetPopup.OnOpened -= OnTargetOpened;
    }

    void OnTargetOpened() {
        SourceTutorial.Next();
    }
}
