/*
 * Sets the current match's ArenaSelectOnExit flag to Active.
 */
using UnityEngine;

public class SetArenaSelectOnExit : TutorialStep {

    public bool Active = false;

    public override void PerformStep() {
        VsMatch.Instance.ArenaSelectOnExit = Active;
    }
}
