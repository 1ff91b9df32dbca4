/*
 * Advances the tutorial on any change to the local user's deck, deferred to the tutorial's next
 * Update.
 */
using UnityEngine;

public class WaitForCardSwapped : TutorialStep
{
    public override void PerformStep() {
        BrickWarsUser.GetLocalUser().OnDeckChanged += OnDeckChange;
    }

    public override void DestroyStep() {
        BrickWarsUser.GetLocalUser().OnDeckChanged -= OnDeckChange;
    }

    void OnDeckChange(BrickWarsUser user) {
        SourceTutorial.Next();
    }
}
